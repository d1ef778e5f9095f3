/*
 * Shows one hero in the bond quest list with a name, icon, new badge and progress row, and reports
 * clicks through the callback given in Init.
 */
using UnityEngine;


public class TDBondQuestElem : BaseObject {
	public const string kResPath = "2D_WC/Prefab/Map/TimeDrive/TDBondQuestElem";

	[SerializeField]			private UILabel				_labelName;
	[SerializeField]			private TextureController	_texCtr;

	[SerializeField]			private UISprite			_spriteNew;
	[SerializeField]			private GameObject[]		_goProgressArr;		// このクラス専用の形　
	/// <summary>
	/// Built in Awake: entry i holds the i+1 on-sprites of progress group i.
	/// </summary>
	private  					UISprite[][]				_spriteProgressOnArr;


	public struct InitDesc {
		public System.Action<DispTDBondQuestInfo>			_onClickElem;
	}
	TDBondQuestElem.InitDesc		_initdesc;
	DispTDBondQuestInfo				_diinfo;

	public void		Init( TDBondQuestElem.InitDesc desc )			{
		_initdesc = desc;
	}


	// 通常のRefresh
	public void		Refresh( DispTDBondQuestInfo diInfo )			{
		_diinfo			= diInfo;
		heroCharaParameter	heroParam	= diInfo._heroParam;


		SetName( heroParam.name );
		SetTexture( heroParam.cid );

		// A negative current progress marks the quest as new.
		EnableNewIcon( diInfo._curProgress < 0 );
		SetProgress( diInfo._curProgress, diInfo._maxProgress );
	}



	void		SetName( string sz )							{
		if ( _labelName != null ) {
			_labelName.text		= sz;
		}
	}

	void		SetTexture( int cid )							{
		if ( _texCtr != null ) {
			string	path = TextureManager.GetHeroIconFileName( cid );
			TextureManager.LoadHeroIconTexture( path );
			_texCtr.SetMainTexture( null );
			_texCtr.LoadWaitAndSet( path );
		}
	}

	void		EnableNewIcon( bool b )							{
		if ( _spriteNew != null ) {
			_spriteNew.enabled = b;
		}
	}

	// プログレス管理はこのクラス内だけで使っている 
	void		SetProgress( int cur, int max )					{
		if ( _spriteProgressOnArr == null ) {
			return;
		}
		if ( _goProgressArr == null ) {
			return;
		}

		// max picks the group. Example: max 3 activates only group 2; with cur 2, its sprites 00
		// and 01 are on and 02 is off. A negative cur, as for new entries, turns them all off.
		int	showIndex	= max - 1;

		for ( int i = 0; i < _goProgressArr.Length; i++ ) {
			GameObject	goProgres	= _goProgressArr[i];
			goProgres.SetActive( i == showIndex );
		}
		

		UISprite[]	spOnArr			= _spriteProgressOnArr[showIndex];
		for ( int i = 0; i < spOnArr.Length; i++ ) {
			UISprite spriteOn	= spOnArr[i];
			spriteOn.enabled	= ( i < cur );
		}
	}


	void	Awake()													{

		//--------------------------------
		// 絆クエの進捗はスクリプトで持っているので、独自で作って個数固定できる 
		//--------------------------------
		if ( _goProgressArr == null ) {
			return;
		}

		// Four fixed groups, holding one to four sprites named Sprite_on_00 upward; _goProgressArr
		// needs at least four entries.
		int	num	= 4;
		_spriteProgressOnArr	= new UISprite[num][];

		for ( int i = 0; i < num; i++ ) {
			GameObject	goTop	= _goProgressArr[i];
			Transform	tfTop	= goTop.transform;

			int	currentNum		= i + 1;
			UISprite[]	spArr	= new UISprite[currentNum];

			for ( int j = 0; j < currentNum; j++ ) {
				Transform	tfOn	= tfTop.FindChild( string.Format( "Sprite_on_{0:D2}", j ) );
				spArr[j]			= tfOn.GetComponent<UISprite>();
			}

			_spriteProgressOnArr[i]	= spArr;
		}
	}


	// ボタンクリック 
	public void		OnClickElem()									{
		// Without a callback from Init, the click plays no sound and does nothing.
		if ( _initdesc._onClickElem != null ) {
			Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );
			_initdesc._onClickElem( _diinfo );
		}
	}
}
