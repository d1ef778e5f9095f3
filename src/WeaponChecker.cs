/*
 * Weapon preview screen that shows card textures and a model, and lets a finger drag spin the
 * model. A drag that starts on the collider named WeaponModel sets a spin speed and direction, and
 * Update applies that spin with decay until it falls below a threshold. WaitLoadResources waits
 * until AssetBundleManager has no pending requests before applying textures. CancelCurrentLoad
 * stops coroutines and cancels requests, after which Update waits for the request count to reach
 * zero, releases the bundles and calls SetWeaponData again. Drag handlers are attached in OnEnable
 * and detached in OnDisable.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 武器確認
/// </summary>
public class WeaponChecker : MonoBehaviour
{
	public	 Camera                 _cam2d;
	public	 UIInput                _inputID;
	public	 Transform              _transModel;
	public	 Transform              _nullModel;
	public	 UITexture              _cardTex;
	public	 UITexture              _cardIcon;
	public	 UITexture              _cardTanz;
	public	 UILabel                _weaponName;
	public	 UILabel[]              _paraVal;
	public	 UILabel                _spSkill;
	public	 Transform[]            _paraGage;

	private  GameObject             _modelObj;
	private  string                 _texNameCard;
	private  string                 _texNameIcon;
	private  string                 _texNameTanz;
	private  bool                   _rotateModel;
	private	 float	                _rotAngle;
	private	 int	                _rotDirection;
	/// <summary>
	/// Set from CancelCurrentLoad until Update finds the bundle manager idle. While it is set,
	/// Update skips the model rotation.
	/// </summary>
	private	 bool	                _isCancelingLoad;

	/// <summary>
	/// Initialization.
	/// </summary>
	void Start()
	{
		_modelObj = null;
		_texNameCard = string.Empty;
		_texNameIcon = string.Empty;
		_texNameTanz = string.Empty;

		_rotateModel = false;
		_rotAngle = 0.0f;
		_rotDirection = 1;

		_isCancelingLoad = false;

		InitWeaponData();
    }



    /// <summary>
    /// Raises the enable event.
    /// </summary>
    void OnEnable()
	{
		// Handlers are added here and removed in OnDisable, so the static events stop calling this
		// component while it is disabled.
		FingerGestures.OnFingerDragBegin += CharaChecker_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove += CharaChecker_OnFingerDragMove;
    }



	/// <summary>
	/// Raises the disable event.
	/// </summary>
	void OnDisable()
	{
		FingerGestures.OnFingerDragBegin -= CharaChecker_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove -= CharaChecker_OnFingerDragMove;


		// Disabling also sets the bundle manager's download error handling to QueryRetry.
		AssetBundleManager.Instance.SetDownloadErrorHandle( AssetBundleManager.ErrorHandleMode.QueryRetry );
    }



	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
		if ( _isCancelingLoad )
		{
			AssetBundleManager bundleMgr = AssetBundleManager.Instance;

			// Bundles are released and data reloaded only once every cancelled request has
			// drained. Until then, Update returns each frame with the progress icon shown.
			if ( bundleMgr.GetLoadRequestNum() == 0 )
			{
				SequenceManager.ShowProgressIcon( false );
				bundleMgr.ReleaseAll( false );

				_isCancelingLoad = false;

				SetWeaponData();
			}
			return;
		}

		if (_modelObj == null)
			return;

		// The spin decays by 10% each frame. An angle of 0.5 per frame drops below 0.004 after
		// about 46 frames and is then set to zero.
		if (_rotAngle > 0.004f)
		{
			float val = _rotAngle * _rotDirection;
			_transModel.Rotate(Vector3.forward, val);

			_rotAngle *= 0.90f;

			if (_rotAngle < 0.004f)
				_rotAngle = 0.0f;
		}
	}



	/// <summary>
	/// ウエポンのデータの初期化
	/// </summary>
	void InitWeaponData()
	{
    }



	/// <summary>
	/// ウエポンのデータの反映
	/// </summary>
	void SetWeaponData()
	{
    }



	/// <summary>
	/// リソース読み込み待ち
	/// </summary>
	/// <returns></returns>
	private IEnumerator WaitLoadResources()
	{
		AssetBundleManager bundleManager = AssetBundleManager.Instance;

		// Starting at 1 makes the loop run at least once, so a frame always passes before
		// SetWeaponResources.
		int loadRequestNum = 1;

		while ( loadRequestNum > 0 )
		{
			loadRequestNum = bundleManager.GetLoadRequestNum();
			yield return null;
		}

		SetWeaponResources() ;

		yield return null;
    }



	/// <summary>
	/// 武器リソースの反映
	/// </summary>
	private void SetWeaponResources()
	{
		AssetBundleManager bundleManager = AssetBundleManager.Instance;

		Texture2D uiTex = null;
		// Textures are looked up by the names in the _texName fields. The as cast leaves the
		// texture null if the object found isn't a Texture2D.
		uiTex = bundleManager.GetObject( typeof( Texture2D ), _texNameCard, null ) as Texture2D;
		_cardTex.mainTexture = uiTex;
		_cardTex.MarkAsChanged();

		uiTex = bundleManager.GetObject( typeof( Texture2D ), _texNameIcon, null ) as Texture2D;
		_cardIcon.mainTexture = uiTex;
		_cardIcon.MarkAsChanged();

		uiTex = bundleManager.GetObject( typeof( Texture2D ), _texNameTanz, null ) as Texture2D;
		_cardTanz.mainTexture = uiTex;
		_cardTanz.MarkAsChanged();

		SetWeaponModel();
    }



	/// <summary>
	/// 武器モデルの読み込み
	/// </summary>
	void SetWeaponModel()
	{
	}



	/// <summary>
	/// レイヤー設定
	/// </summary>
	/// <param name="obj"></param>
	/// <param name="layer"></param>
	private void SetLayerRecursively(GameObject obj, int layer)
	{
		// Sets the layer on obj and each child, recursing into any child that has children of its
		// own, so the whole hierarchy ends on one layer.
		obj.layer = layer;
		Transform tr = obj.transform;
		Transform trChild = null;
		int childNum = tr.childCount;

		for (int i = 0; i < childNum; i++)
		{
			trChild = tr.GetChild(i);
			trChild.gameObject.layer = layer;

			if (trChild.childCount > 0)
				SetLayerRecursively(trChild.gameObject, layer);
		}
	}



	/// <summary>
	/// 矢印ボタン
	/// </summary>
	void SelectArrow(GameObject obj)
	{

    }



	/// <summary>
	/// 決定ボタン
	/// </summary>
	void SelectInput(string input)
	{
	}



	/// <summary>
	/// ロード中止
	/// </summary>
	private void CancelCurrentLoad()
	{
		// Coroutines are stopped first, so WaitLoadResources cannot apply the resources of the
		// cancelled load.
		StopAllCoroutines();
		AssetBundleManager.Instance.CancelRequestAll();

		// Update takes over from here and finishes the cancel once the request count is zero.
		_isCancelingLoad = true;

		SequenceManager.ShowProgressIcon( true );
	}



	/// <summary>
	/// オプション画面へ戻る
	/// </summary>
	private void SelectBack()
	{
		SequenceManager.ChangeSequence( "Option" );
	}

	private void CharaChecker_OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
	{
		if (_cam2d == null || _modelObj == null)
			return;

		Ray ray = _cam2d.ScreenPointToRay(fingerPos);
		RaycastHit hitInfo;

		if (Physics.Raycast(ray, out hitInfo))
		{
			// Only a drag that starts on a collider named WeaponModel arms the spin. Other hits
			// and misses leave _rotateModel false.
			if (hitInfo.collider.name == "WeaponModel")
			{
				_rotateModel = true;
			}
		}
    }



	private void CharaChecker_OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
	{
		if (_cam2d == null || _modelObj == null || _rotateModel == false)
			return;

		// Speed scales with the drag delta, so a delta of length 100 gives 1.0 per frame.
		_rotAngle = delta.magnitude * 0.01f;

		// Dragging right spins with direction -1, and any other drag spins with +1, about the
		// model's local forward axis.
		if (delta.x > 0.0f)
			_rotDirection = -1;
		else
			_rotDirection = 1;

		// Clearing the flag means each drag sets the spin only once, from its first move. Later
		// moves are ignored until a new drag begins on the model.
		_rotateModel = false;
	}
}
