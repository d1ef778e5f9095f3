/*
 * One row of the present list. Awake finds the child labels, sprites and texture, and wires the
 * background and the green button triggers to click handlers. The owning list calls Init once with
 * its callbacks, then calls Refresh each time the row is bound to an entry. Refresh sets the text,
 * the icon and the check state. Each click plays a touch sound and reports the data index stored
 * by the latest Refresh.
 */
using System;
using UnityEngine;

public class PresentInfoItem : BaseObject
{
	/// <summary>
	/// PresentInfoList.Awake instantiates each pooled row from this resource path.
	/// </summary>
	public const string kResPath = "2D_WC/Prefab/Present/PresentElem";

	/// <summary>
	/// Callbacks supplied by the owning list; both receive the data index from the latest Refresh,
	/// not the row's slot in the pool.
	/// </summary>
	public struct InitDesc
	{
		//!< 受け取るを押した時の、コールバック
		public Action<int> _onClickPlate;

		//!< アイテムを選択した時のコールバック
		public Action<int, PresentInfoItem> _onClickItem;
	}

	private UILabel _labelName = null;
	private UILabel _labelGetPlace = null;
	private UISprite _spriteIcon = null;
	private UISprite _spriteCheck = null;
	private UISprite _spriteBlack = null;
	private UITexture _texIcon = null;
	private TextureController _texCtr = null;

	//!< 一括受取ボタンが非アクティブの色に変わる
	private UIButtonColor _btnGreenAllWithoutReve = null;
	//!< バグ対策で、モーダルが出てる限り受け取りを押せなくする
	private Collider _colGreenAllWithoutReve = null;

	private GameObject _objRecvBtn = null;

	// 受取ボタンを有効にするか
	private bool _enablePlateButton = true;

	/// <summary>
	/// Set in Init; until then both delegates are null and clicks only play the sound.
	/// </summary>
	private InitDesc _initdesc;

	/// <summary>
	/// Changes every time the grid rebinds this row, so it must be read at click time rather than
	/// cached by callers.
	/// </summary>
	private int _index = 0;
	public int Index { get { return _index; } }
	
	// 一括受取ボタンの有効・無効を切り替え
	public void EnablePlateButton( bool b ) {
		// Stored before the null check so OnClickRecieve honours the flag even when the button
		// widgets were not found.
		_enablePlateButton = b;

		if( _btnGreenAllWithoutReve == null ) { return; }
		
		UIButtonColor.State state = b ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled;
		_btnGreenAllWithoutReve.SetState( state, true );
		// Disabling the collider as well as setting the colour state stops touches from reaching
		// the trigger at all.
		_colGreenAllWithoutReve.enabled = b;
	}
	
	public void Init( InitDesc desc ) {
		_initdesc = desc;
	}

	/// <summary>
	/// The check state comes from the entry, so a recycled row does not keep the tick of the entry
	/// it showed before.
	/// </summary>
	public void Refresh( int idx, PresentInfoList.ElemInfo info ) {
		_index = idx;

		SetPresent( info );

		// チェック状態
		EnableCheck( info._isChecked );
	}
	
	private void SetPresent( PresentInfoList.ElemInfo elemInfo ) {
		PresentInfo present = elemInfo._presentInfo;

		SetGetPlace( present.text );
		
		SetName( elemInfo._showName );

		// Both icon widgets are hidden first so that only the one chosen below is shown, whichever
		// branch runs.
		_texIcon.enabled = false;
		_spriteIcon.enabled = false;
		// アイコン
		if( ItemDetailParam.IsExistAssetbundleTexture( present.data ) ) {
			_texIcon.enabled = true;

			// The load is requested first; the controller then waits for the texture by bundle
			// name and assigns it.
			TextureManager.LoadTexture( elemInfo._assetbundlePath, elemInfo._assetbundleName );
			_texCtr.LoadWaitAndSet( elemInfo._assetbundleName );
		}
		else {
			_spriteIcon.enabled = true;

			_spriteIcon.spriteName = elemInfo._categoryIconLarge;
		}
	}
	
	private void SetName( string sz ) {
		if( _labelName != null ) {
			_labelName.text = sz;
		}
	}

	private void SetGetPlace( string sz ) {
		if( _labelGetPlace != null ) {
			_labelGetPlace.text = sz;
		}
	}

	private void SetIcon( string sz ) {
		if( _spriteIcon != null ) {
			_spriteIcon.spriteName = sz;
		}
	}
	
	/// <summary>
	/// The check mark and the darkening overlay always switch together.
	/// </summary>
	public void EnableCheck( bool b ) {
		if( _spriteCheck != null ) {
			_spriteCheck.enabled = b;
		}

		if( _spriteBlack != null ) {
			_spriteBlack.enabled = b;
		}
	}

	private void Awake() {
		// テキスト
		_labelName = WidgetUtil.FindChildByPath<UILabel>( cachedTransform, "LabelName" );
		_labelGetPlace = WidgetUtil.FindChildByPath<UILabel>( cachedTransform, "LabelGetPlace" );

		// アイコン
		_spriteIcon = WidgetUtil.FindChildByPath<UISprite>( cachedTransform, "null_icon/SpriteIcon" );

		_spriteCheck = WidgetUtil.FindChildByPath<UISprite>( cachedTransform, "null_icon/SpriteCheck" );

		// The overlay starts hidden so an unbound row does not appear selected.
		_spriteBlack = WidgetUtil.FindChildByPath<UISprite>( cachedTransform, "null_icon/SpriteIcon_Check_active" );
		if( _spriteBlack != null ) {
			_spriteBlack.enabled = false;
		}

		_texIcon = WidgetUtil.FindChildByPath<UITexture>( cachedTransform, "null_icon/Texture" );
		_texCtr = _texIcon.GetComponent<TextureController>();

		// The variable is reused; after the second lookup it holds the btn_green trigger, whose
		// colour and collider components EnablePlateButton drives.
		UIEventTrigger uiTrigger = null;
		uiTrigger = WidgetUtil.FindChildByPath<UIEventTrigger>( cachedTransform, "SpriteBg" );
		if( uiTrigger != null ) {
			uiTrigger.onClick.Add( new EventDelegate( OnClickItem ) );
		}

		uiTrigger = WidgetUtil.FindChildByPath<UIEventTrigger>( cachedTransform, "btn_green" );
		if( uiTrigger != null ) {
			uiTrigger.onClick.Add( new EventDelegate( OnClickRecieve ) );
		}

		_btnGreenAllWithoutReve = uiTrigger.GetComponent<UIButtonColor>();
		_colGreenAllWithoutReve = uiTrigger.GetComponent<Collider>();

		_objRecvBtn = GameObject.Find( "btn_green" );
	}

	private void OnClickRecieve() {
		// While disabled the click is swallowed, with no sound and no callback.
		if( !_enablePlateButton ) { return; }

		Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );

		if( _initdesc._onClickPlate != null ) {
			_initdesc._onClickPlate( _index );
		}
	}

	/// <summary>
	/// Item selection is not gated by _enablePlateButton, only receiving is.
	/// </summary>
	private void OnClickItem() {
		Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );

		if( _initdesc._onClickItem != null ) {
			_initdesc._onClickItem( _index, this );
		}
	}
}
