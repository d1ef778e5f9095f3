/*
 * Shows one map place as exactly one of several prepared icon variants, chosen by the landmark
 * type of its display data. Reset fills the variant array by child name and collects every
 * collider, including colliders on inactive children. Init passes the shared settings to each
 * variant and records the parent's world position. RefreshAndPlay stores the data, activates only
 * the variant whose array slot matches the type, and refreshes that variant. The boss helpers
 * reach the boss variant through the same type-to-slot lookup.
 */
using UnityEngine;

/*
   null_XXX     XXX＝以下のいずれかによって見た目をかえています（いらないものは SetActive(false)で消しておきます)
                main          次に進む場所の表示
                free          プレイ済み場所の表示
                boss          ボスバトルのある場所
                lock          未プレイ場所の表示
*/
public class PastPlaceIcon : BaseObject
{
	public const string kResPath = "2D_WC/Prefab/Map/Past/PastPlace";
	public struct InitDesc
	{
		public UIAtlas _atlasLandmark;
		public int _areaID; //大陸番号 ... アイコンのスプライト名の構築に使います;
		public int _index;
		public System.Action<int> _onClickCallback;
	}

	//暫定で全部作りますが、やはりどうしたって幅取っちゃいます
	//使われているかいないかでOFFにしてください
	[SerializeField]
	_BasePastPlaceIcon[] _placeIconArr;
	[SerializeField]
	Collider[] _colArr;

	DispPastPlaceLandmarkInfo _diInfo;

	/// <summary>
	/// Set once in Init from the parent's world position at that time; later moves of the parent do
	/// not update it.
	/// </summary>
	public Vector3 _oriNullWorldPos { get; private set; }
	public void HideBossBtlPinAndCircle()
	{
		//ボスバトルがある場合、円は非表示にしておく
		PastPlaceIconBoss icon = GetPlaceIcon<PastPlaceIconBoss>(DispPastPlaceLandmarkInfo.Type.Boss);
		if( icon != null )
		{
			icon.VisibleBossBtlPinAndCircle(false);
		}
	}
	/// <summary>
	/// The boss variant is made the only active one before its pin and circle are shown and its
	/// appear animation is played.
	/// </summary>
	public void PlayAnimAppearBossBtl( DispPastPlaceLandmarkInfo diInfo )
	{
		SetActiveSpecificIcon( DispPastPlaceLandmarkInfo.Type.Boss );
		PastPlaceIconBoss icon = GetPlaceIcon<PastPlaceIconBoss>(DispPastPlaceLandmarkInfo.Type.Boss);
		if( icon != null )
		{
			icon.VisibleBossBtlPinAndCircle(true);
			icon.PlayAnimAppearBossBtl(diInfo);
		}
	}
	/// <summary>
	/// Reports done when there is no boss variant, so a caller polling this cannot stall.
	/// </summary>
	public bool IsDoneAnimAppearBossBtl()
	{
		PastPlaceIconBoss icon = GetPlaceIcon<PastPlaceIconBoss>(DispPastPlaceLandmarkInfo.Type.Boss);
		if( icon != null )
		{
			return icon.IsDoneAnimApeearBossBtl();
		}
		return true;
	}
	/// <summary>
	/// Turns every collected collider on or off, including colliders on variants that are inactive.
	/// </summary>
	public void EnableBtn( bool b )
	{
		if( _colArr != null )
		{
			foreach( var val in _colArr )
			{
				if( val != null )
				{
					val.enabled = b;
				}
			}
		}
	}
	/// <summary>
	/// Returns 0 when no data is held, for example after DestroyIcon.
	/// </summary>
	public int GetPlaceID()
	{
		if( _diInfo != null )
		{
			return _diInfo._placeID;
		}
		return 0;
	}
	/// <summary>
	/// Every variant is given the same settings, including variants that are inactive, so a later
	/// switch of type needs no new Init.
	/// </summary>
	public void Init( PastPlaceIcon.InitDesc initdesc )
	{
		_oriNullWorldPos = cachedTransform.parent.position;

		if( _placeIconArr != null )
		{
			foreach( var val in _placeIconArr )
			{
				if( val == null ){ continue; }
				val.Init( initdesc );
			}
		}
	}
	/// <summary>
	/// Only the stored data is dropped; the variants and their active state stay as they are.
	/// </summary>
	public void DestroyIcon()
	{
		_diInfo = null;
	}
	public void RefreshAndPlay()
	{
		RefreshAndPlay( _diInfo );
	}
	public void RefreshAndPlay( DispPastPlaceLandmarkInfo diInfo )
	{
		_diInfo = diInfo;
		SetActiveSpecificIcon( diInfo._type );

		//アクティブになったやつに対して、データをリフレッシュする
		var icon = GetPlaceIcon<_BasePastPlaceIcon>( diInfo._type );
		if( icon != null )
		{
			icon.Refresh( diInfo );
		}
	}
	/// <summary>
	/// The enum value is used as an array slot, so the array order must match the enum order. With
	/// the order set by Reset, a value of 2 keeps only null_boss active and deactivates the other
	/// three.
	/// </summary>
	void SetActiveSpecificIcon( DispPastPlaceLandmarkInfo.Type e )
	{
		int specificIdx = (int)(e);
		if( _placeIconArr == null ){ return; }

		for( int i = 0; i < _placeIconArr.Length; ++i )
		{
			_BasePastPlaceIcon placeIcon = _placeIconArr[i];
			if( placeIcon == null ){ continue; }

			placeIcon.cachedGameObject.SetActive( i == specificIdx );
		}
	}
	/// <summary>
	/// Returns null when the slot is out of range, or when the variant in that slot is not of type
	/// T.
	/// </summary>
	T GetPlaceIcon<T>( DispPastPlaceLandmarkInfo.Type e ) where T : _BasePastPlaceIcon
	{
		int specificIdx = (int)(e);
		if( _placeIconArr == null ){ return null; }

		if( specificIdx < 0 || _placeIconArr.Length <= specificIdx ){ return null; }
		var val = _placeIconArr[specificIdx];
		return val as T;
	}
	/// <summary>
	/// Unity calls this when the component is reset in the editor; slots 0 to 3 are filled from
	/// null_main, null_free, null_boss and null_lock, in that order.
	/// </summary>
	void Reset()
	{
		_placeIconArr = new _BasePastPlaceIcon[4];
		_placeIconArr[0] = WidgetUtil.FindChildByPath<_BasePastPlaceIcon>(cachedTransform, "null_main");
		_placeIconArr[1] = WidgetUtil.FindChildByPath<_BasePastPlaceIcon>(cachedTransform, "null_free");
		_placeIconArr[2] = WidgetUtil.FindChildByPath<_BasePastPlaceIcon>(cachedTransform, "null_boss");
		_placeIconArr[3] = WidgetUtil.FindChildByPath<_BasePastPlaceIcon>(cachedTransform, "null_lock");

		_colArr = gameObject.GetComponentsInChildren<Collider>(true);
	}
}
