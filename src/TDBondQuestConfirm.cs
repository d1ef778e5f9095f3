/*
 * Shows the confirmation panel for one bond quest. Refresh fills the title, stamina cost, score
 * for the current chapter, chapter progress pips, reward box, hero name and stand image from a
 * hero parameter and a quest progress record. The buttons only play a sound and latch a flag that
 * the owner polls through the IsClick methods. Reset, which Unity calls in the editor, finds the
 * widgets by child path and wires the four buttons.
 */
using System.Linq;
using UnityEngine;


public class TDBondQuestConfirm : BaseObject {
	public const string kResPath = "2D_WC/Prefab/Map/TimeDrive/TDBondQuestConfirm";

	[SerializeField]			private UILabel			_labelTitle;
	[SerializeField]			private UILabel			_labelAP;
	[SerializeField]			private UILabel			_labelLV;
	[SerializeField]			private UILabel			_labelName;
	[SerializeField]			private TextureController	_texCtrFace;

	[SerializeField]			private MapQuestRewardBox	_rewardBox;
	[SerializeField]			private UISprite[]		_spriteProgressOffArr;
	[SerializeField]			private UISprite[]		_spriteProgressOnArr;
	

	/// <summary>
	/// Set by the click callbacks; this class never clears them once set.
	/// </summary>
	bool		_onClickYes;
	bool		_onClickNo;
	bool		_onClickDetail;


	//----------------------------------------------------------------
	// API 
	// このシーケンスで登場する全てのボタンのIsClickの名称を合わせておく。(遷移先が違ってもわかりやすいように)
	//----------------------------------------------------------------
	public bool		IsClickYes()								{
		return _onClickYes;
	}
	public bool		IsClickNo()									{
		return _onClickNo;
	}
	/// <summary>
	/// The No and Exit buttons both set _onClickNo, so this and IsClickNo always return the same
	/// value.
	/// </summary>
	public bool		IsClickExit()								{
		// ボタン配置が異なる場合の「キャンセル」ボタンの対応 
		return _onClickNo;
	}
	public bool		IsClickDetail()								{
		return _onClickDetail;
	}







	public void		Refresh( heroCharaParameter heroParam, QuestProgressInfo qpi )		{
		// A null hero or progress record leaves the panel showing whatever it showed before.
		if ( heroParam == null ) {
			return;
		}
		if ( qpi == null ) {
			return;
		}

		WidgetUtil.SafeSetLabel( _labelTitle, qpi._qd.name );

		int	apValue	= qpi._qd.stamina;
		WidgetUtil.SafeSetLabel( _labelAP, apValue.ToString() );

		// The LV label shows the quest's score for the current chapter rather than a hero level.
		int	score	= qpi._qd.GetScore( qpi._qc.current_chapter );
		WidgetUtil.SafeSetLabel( _labelLV, score.ToString() );

		// チャプター数とか 
		SetProgress( qpi._qc.stepNow, qpi._qd.chapter_cnt );


		//-------------------------
		// 報酬ボックス 
		//-------------------------
		SetTreasureBoxIcon( qpi._qd.reward_data, qpi._qd.append_skill, false );


		//-------------------------
		// キャラクター 
		//-------------------------
		WidgetUtil.SafeSetLabel( _labelName, heroParam.name );

		SetTexture( heroParam.cid );
	}

	/// <summary>
	/// Clears the old texture before starting the stand image load, so the previous image is
	/// dropped before the new one is set.
	/// </summary>
	void	SetTexture( int cid )						{
		if ( _texCtrFace != null ) {
			string	path = TextureManager.GetPartyCharaStandFileName( cid );
			TextureManager.LoadPartyCharaStand( path );
			_texCtrFace.SetMainTexture( null );
			_texCtrFace.LoadWaitAndSet( path );
		}
	}

	/// <summary>
	/// Both sprite arrays must be the same length, otherwise nothing changes. Each slot shows one
	/// sprite: on below cur, off from cur up to max, and neither past max. Example: cur 2 and max 3
	/// with five slots gives slots 0 and 1 on, slot 2 off, and slots 3 and 4 hidden.
	/// </summary>
	void	SetProgress( int cur, int max ) 			{
		if ( _spriteProgressOffArr == null ) {
			return;
		}
		if ( _spriteProgressOnArr == null ) {
			return;
		}
		if ( _spriteProgressOffArr.Length != _spriteProgressOnArr.Length ) {
			return;
		}


		// 敵の数の分だけオンをつける 
		for ( int i = 0; i < _spriteProgressOffArr.Length; i++ ) {
			UISprite spOff = _spriteProgressOffArr[i];
			if ( spOff == null ) {
				continue;
			}
			UISprite spOn = _spriteProgressOnArr[i];
			if ( spOn == null ) {
				continue;
			}

			spOff.enabled	= false;
			spOn.enabled	= false;

			if ( i < max ) {
				if ( i < cur ) {
					spOn.enabled	= true;									// 現在の手数までの敵(=オン)
				} else {
					spOff.enabled	= true;									// これからのこっす(=オフ)
				}
			}
		}
	}

	void	SetTreasureBoxIcon( RewardBoxData data, QDAppendSkill appendSkill, bool isOpen ) {
		if ( _rewardBox != null ) {
			_rewardBox.Refresh( data, appendSkill, isOpen );
		}
	}

	//========================================================================
	// ボタンコールバック 
	//========================================================================
	void		OnClickYes()									{
		Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );
		_onClickYes	= true;
	}

	void		OnClickNo()										{
		Sound.SE.PlaySE( "SE_CANCEL" );
		_onClickNo	= true;
	}

	void		OnClickExit()									{
		Sound.SE.PlaySE( "SE_CANCEL" );
		_onClickNo	= true;
	}

	void		OnClickDetail()									{
		Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );
		_onClickDetail	= true;
	}

	//========================================================================
	// Editor 
	//========================================================================
	void		Reset()												{
		// Unity calls Reset in the editor; these paths must match the prefab layout.
		_labelTitle			= WidgetUtil.FindChildByPath<UILabel>( cachedTransform, "Panel_node/LabelTitle" );
		_labelAP			= WidgetUtil.FindChildByPath<UILabel>( cachedTransform, "Panel_node/null_misc/null_ap/LabelAPValue" );
		_labelLV			= WidgetUtil.FindChildByPath<UILabel>( cachedTransform, "Panel_node/null_lv/LabelLV" );
		_labelName			= WidgetUtil.FindChildByPath<UILabel>( cachedTransform, "Panel_node/Panel_HeroName/LabelName" );
		_texCtrFace			= WidgetUtil.FindChildByPath<TextureController>( cachedTransform, "Panel_node/Panel_hero/Texture" );
		_rewardBox			= WidgetUtil.FindChildByPath<MapQuestRewardBox>( cachedTransform, "Panel_node/null_misc/null_rewardBox" );

		GameObject	goProgress	= WidgetUtil.FindChildGameObject( cachedGameObject, "null_progress" );
		// Progress sprites are split by the name prefixes Sprite_off and Sprite_on, in the order
		// GetComponentsInChildren returns them, so the i-th off and on sprites form one slot.
		_spriteProgressOffArr	= goProgress.GetComponentsInChildren<UISprite>();
		_spriteProgressOffArr	= _spriteProgressOffArr.Where( p => p.name.StartsWith( "Sprite_off" ) ).ToArray();
		_spriteProgressOnArr	= goProgress.GetComponentsInChildren<UISprite>();
		_spriteProgressOnArr	= _spriteProgressOnArr.Where( p => p.name.StartsWith( "Sprite_on" ) ).ToArray();


		GameObject	goYes		= WidgetUtil.FindChildGameObject( cachedGameObject, "btnYes" );
		RegisterEventTrigger.ClearAndSetClick( goYes, new EventDelegate( this.OnClickYes ) );
		GameObject	goNo		= WidgetUtil.FindChildGameObject( cachedGameObject, "btnNo" );
		RegisterEventTrigger.ClearAndSetClick( goNo, new EventDelegate( this.OnClickNo ) );
		GameObject	goExit		= WidgetUtil.FindChildGameObject( cachedGameObject, "btnExit" );			// キャンセル 
		RegisterEventTrigger.ClearAndSetClick( goExit, new EventDelegate( this.OnClickExit ) );
		GameObject	goDetail	= WidgetUtil.FindChildGameObject( cachedGameObject, "info_btn" );
		RegisterEventTrigger.ClearAndSetClick( goDetail, new EventDelegate( this.OnClickDetail ) );
	}
}
