/*
 * Shows a popup in which a character either gains or levels up an ability, or receives an item
 * reward. A RefreshAndPlay overload checks its input, fills the name label, the character texture
 * and the skill or reward widgets, then starts one sequence coroutine. Each sequence plays an
 * intro clip and holds a loop clip until the screen is tapped, then plays an out clip and sets
 * _state to Done, which callers poll through IsEnd. OnClickScreen sets the _onClickScreen flag,
 * which CoAnimAndWaitTap reads both to skip an intro and to advance past a loop. CoLiveComment
 * types the level-up comment into the comment label, character by character over time, and is run
 * by SearchAnimSignalReceiver.
 */
using UnityEngine;

using System.Collections;


public class MapEffectNewAbility : BaseObject
{
	public const string kResPath = "2D_WC/Prefab/Map/Search/Panel_Map_Get_Ability";


	private const string kAnimNewPsvSkillIn = "rew_get_ability_in";
	private const string kAnimNewPsvSkillLoop = "rew_get_ability_loop";
	private const string kAnimNewPsvSkillOut = "rew_get_ability_out";
	private const string kAnimLVUPIn = "rew_lvup_ability_in";
	private const string kAnimLVUPLoop = "rew_lvup_ability_loop";
	private const string kAnimLVUPOut = "rew_lvup_ability_out";
	private const string kAnimItemInAfterNewSkill = "rew_get_item_in_01";
	private const string kAnimItemInAfterLVUP = "rew_get_item_in_02";
	private const string kAnimItemIn = "rew_get_item_in";
	private const string kAnimItemLoop = "rew_get_item_loop";
	private const string kAnimItemOut = "rew_get_item_out";

	/// <summary>
	/// _state starts as Anim, the default value, becomes WaitTap while a loop waits for a tap, and
	/// becomes Done once the out clip has finished.
	/// </summary>
	private enum State
	{
		Anim,
		WaitTap,
		Done,
	}
	/// <summary>
	/// The order of these values matters because (int)Mode picks the row of s_animNameTable.
	/// </summary>
	private enum Mode
	{
		NewPsvSkill,
		LVUP,
		Item,
	}
	/// <summary>
	/// The order of these values matters because (int)AnimType picks the column of s_animNameTable.
	/// </summary>
	private enum AnimType
	{
		In,
		Loop,
		Out,
	}
	/// <summary>
	/// Indexed as [mode, animType]; for example [(int)Mode.LVUP, (int)AnimType.Out] is [1, 2],
	/// which gives kAnimLVUPOut.
	/// </summary>
	private static readonly string[,] s_animNameTable = new string[,]
	{
		{ kAnimNewPsvSkillIn, kAnimNewPsvSkillLoop, kAnimNewPsvSkillOut },
		{ kAnimLVUPIn, kAnimLVUPLoop, kAnimLVUPOut },
		{ kAnimItemIn, kAnimItemLoop, kAnimItemOut },
	};

	private const float kDefaultMsgScrollDuration = 1.5f;

	[SerializeField]
	private TextureController _texCtr = null;
	[SerializeField]
	private TextureController _texCtrShadow = null;

	[SerializeField]
	private Animation _animCtr = null;

	[SerializeField]
	private SearchEffectGetPsvSkillDetail _psvSkillDetail4New = null;
	[SerializeField]
	private SearchEffectGetPsvSkillDetail _psvSkillDetail4LVUP = null;

	[SerializeField]
	private UILabel _labelName = null;
	[SerializeField]
	private UILabel _labelComment = null;

	[SerializeField]
	private UISprite _spriteReward = null;
	[SerializeField]
	private UILabel _labelRewardVal = null;
	[SerializeField]
	private UILabel _labelToPresentBox = null;
	[SerializeField]
	private UISprite _spriteToPresentBox = null;


	private CharaInfo _charaInfo;

	/// <summary>
	/// Set by OnClickScreen and cleared by CoAnimAndWaitTap at the start of each intro and each tap
	/// wait, so a tap counts only for the phase in which it happened.
	/// </summary>
	private bool _onClickScreen;
	private State _state;


	public bool IsEnd()
	{
		return _state == State.Done;
	}

	/// <summary>
	/// Returns false and starts nothing when the character, its ability_lv array or its live
	/// parameter is missing, when abilityIdx is outside that array, or when no ability id is found
	/// (-1). _charaInfo is assigned before the live-parameter check, so a false result can still
	/// leave it updated.
	/// </summary>
	public bool RefreshAndPlay(CharaInfo charaInfo, int abilityIdx)
	{
		if (charaInfo==null){
			return false;

		}

		int[] aryLvOfAbility = charaInfo.ability_lv;
		if (aryLvOfAbility==null){
			return false;

		}
		if (abilityIdx<0 || aryLvOfAbility.Length<=abilityIdx){
			return false;

		}

		//	キャラありき.
		_charaInfo = charaInfo;

		//	かなり使いそう.
		liveCharaParameter liveParam = DataManager.live.get(charaInfo.ID);
		if (liveParam==null){
			return false;

		}

		int cur_lv = aryLvOfAbility[abilityIdx];
		int ablID = DataManager.liveAbility.GetAbilityId(charaInfo.ID, abilityIdx, cur_lv);
		if( ablID == -1)
		{
			return false;

		}
		
		// A level of 1 or lower means the ability was just gained; for example level 1 gives
		// NewPsvSkill and level 3 gives LVUP.
		Mode e = (cur_lv<=1) ? Mode.NewPsvSkill : Mode.LVUP;

		abilityParameter ability = DataManager.ability.GetAbility(ablID);
		SetPsvSkill(ability, cur_lv, e);
		SetCharaTex(charaInfo.ID);
		SetLVUPComment(liveParam, charaInfo);
		StartCoroutine(CoMainOnlySkill(e));

		return true;
	}
	/// <summary>
	/// Once the character and the item are non-null, this overload always returns true. A missing
	/// live parameter only makes SetLVUPComment do nothing.
	/// </summary>
	public bool RefreshAndPlay(CharaInfo charaInfo, ItemDetail item)
	{
		if (charaInfo==null){
			return false;

		}
		if (item==null){
			return false;

		}

		//	キャラありき.
		_charaInfo = charaInfo;

		SetCharaTex(charaInfo.ID);
		WidgetUtil.SafeSetSpriteName(_spriteReward, ItemDetailParam.GetCategoryIconName(item, ItemDetailParam.IconType.Large) );
		// An item value of 5, for example, shows as "[i]×5[/i]".
		WidgetUtil.SafeSetLabel(_labelRewardVal,  string.Format("[i]×{0}[/i]", item.val));

		//	かなり使いそう.
		liveCharaParameter liveParam = DataManager.live.get(charaInfo.ID);
		SetLVUPComment(liveParam, charaInfo);

		WidgetUtil.SafeEnableWidget(_labelToPresentBox, false);
		WidgetUtil.SafeEnableWidget(_spriteToPresentBox, false);

		StartCoroutine(CoMainOnlyReward());

		return true;
	}

	/// <summary>
	/// Does nothing if either argument is null. The comment label is emptied here so that
	/// CoLiveComment can type into it later.
	/// </summary>
	private void SetLVUPComment(liveCharaParameter charaParam, CharaInfo charaInfo)
	{


		if (charaParam==null || charaInfo==null) return;

		int cid = charaParam.cid;

		if (_labelName!=null){
			string name = null;
			if (cid==1){
				//	主人公のみ、プレイヤーの名前.
				name = DataManager.user.player.heroName;

			} else {
				//	普通は live.txtの名前.
				name = charaParam.name;
			}
			_labelName.text = name;

		}

		if (_labelComment!=null){
			WidgetUtil.SafeSetLabel(_labelComment, null);
		}
	}

	/// <summary>
	/// Looks up the comment by character ID and level, then plays its voice. Each frame it passes
	/// the elapsed time to the message modifier and shows the partial text that comes back. Once
	/// the modifier ends, the full parsed text is written, so the label always finishes on the
	/// complete message.
	/// </summary>
	public IEnumerator CoLiveComment()
	{
		if (_charaInfo==null) yield break;

		DispLiveComment diLiveComment =
			DataManager.liveComment.GetLVUP(_charaInfo.ID, _charaInfo.lv);

		string szOrgMsg = MapUtil.ParseDramaStr(diLiveComment._msg);

		Sound.Voice.PlayVoice(diLiveComment._voiceFile);

		CommonMessageModifier cmnMsgModifier = new CommonMessageModifier();
		cmnMsgModifier.PlayMessage(szOrgMsg);

		while( !cmnMsgModifier.IsEnd() )
		{
			string msg = cmnMsgModifier.UpdateOutside(Time.deltaTime);

			WidgetUtil.SafeSetLabel(_labelComment, msg);
			yield return null;

		}

		WidgetUtil.SafeSetLabel(_labelComment, szOrgMsg);
	}

	/// <summary>
	/// Loads the stand texture once and sets the same file on both the character texture and its
	/// shadow. Nothing happens unless both controllers are assigned.
	/// </summary>
	private void SetCharaTex(int cid)
	{
		if (_texCtr!=null && _texCtrShadow!=null){

			string texFileName =
				TextureManager.GetPartyCharaStandFileName( cid );

			TextureManager.LoadPartyCharaStand(texFileName);

			_texCtr.LoadWaitAndSet(texFileName, null);
			_texCtrShadow.LoadWaitAndSet(texFileName, null);
		}
	}

	/// <summary>
	/// Only one detail panel is filled: the new-skill panel for NewPsvSkill and the level-up panel
	/// for any other mode.
	/// </summary>
	private void SetPsvSkill(abilityParameter param, int lv, Mode e)
	{
		if (param==null) return;

		if (e == Mode.NewPsvSkill){

			if (_psvSkillDetail4New!=null){
				_psvSkillDetail4New.Refresh(param, lv);		//	Level 1で初回入手.
			}
		} else {
			if (_psvSkillDetail4LVUP!=null){
				_psvSkillDetail4LVUP.Refresh(param, lv);	//	Level 2からアビリティレベルアップ.
			}
		}
	}

	/// <summary>
	/// Plays the jingle and runs two tap phases, first the skill and then the item intro that fits
	/// the mode. It then plays the out clip for the mode.
	/// </summary>
	private IEnumerator CoMain(Mode mode)
	{
		Sound.SE.PlaySE("JINGLE_CHARA_LEVEL_UP");

		//	新しいアビリティ入手時/同じアビリティのレベルアップ時.
		if (mode==Mode.NewPsvSkill){
			yield return StartCoroutine( CoAnimAndWaitTap(kAnimNewPsvSkillIn,kAnimNewPsvSkillLoop) );
			yield return StartCoroutine( CoAnimAndWaitTap(kAnimItemInAfterNewSkill, kAnimItemLoop) );

		} else if (mode==Mode.LVUP){
			yield return StartCoroutine( CoAnimAndWaitTap(kAnimLVUPIn,kAnimLVUPLoop) );
			yield return StartCoroutine( CoAnimAndWaitTap(kAnimItemInAfterLVUP, kAnimItemLoop) );
		}


		//	Out.
		string animName = s_animNameTable[(int)mode, (int)AnimType.Out];
		if (_animCtr!=null){
			if (_animCtr.GetClip(animName)!=null){
				_animCtr.Play(animName);
			}
			while( _animCtr.isPlaying ){
				yield return null;
			}
		}


		//	終了.
		_state = State.Done;
	}

	/// <summary>
	/// Same as CoMain but without the jingle and without the item phase.
	/// </summary>
	private IEnumerator CoMainOnlySkill(Mode mode)
	{
		//	新しいアビリティ入手時/同じアビリティのレベルアップ時.
		if (mode==Mode.NewPsvSkill){
			yield return StartCoroutine( CoAnimAndWaitTap(kAnimNewPsvSkillIn,kAnimNewPsvSkillLoop) );

		} else if (mode==Mode.LVUP){
			yield return StartCoroutine( CoAnimAndWaitTap(kAnimLVUPIn,kAnimLVUPLoop) );
		}

		//	Out.
		string animName = s_animNameTable[(int)mode, (int)AnimType.Out];
		if (_animCtr!=null){
			if (_animCtr.GetClip(animName)!=null){
				_animCtr.Play(animName);
			}
			while( _animCtr.isPlaying ){
				yield return null;
			}
		}


		//	終了.
		_state = State.Done;
	}

	/// <summary>
	/// Runs the plain item intro and loop, plays the item out clip, then sets Done.
	/// </summary>
	private IEnumerator CoMainOnlyReward()
	{
		//	報酬.
		yield return StartCoroutine( CoAnimAndWaitTap(kAnimItemIn, kAnimItemLoop) );

		string animName = kAnimItemOut;
		if (_animCtr!=null){
			if (_animCtr.GetClip(animName)!=null){
				_animCtr.Play(animName);
			}
			while( _animCtr.isPlaying ){
				yield return null;
			}
		}


		//	終了.
		_state = State.Done;
	}



	//
	//	クリックしてスキップされうるAnimation.
	//
	private IEnumerator CoAnimAndWaitTap(string animNameIn, string animNameLoop)
	{

		//	Opening.
		if (_animCtr!=null && _animCtr.GetClip(animNameIn)!=null ){


			_animCtr.Play(animNameIn);
			// Cleared so that only a tap made during this intro skips it.
			_onClickScreen = false;
			while( _animCtr.isPlaying ){

				// The flag stays set, so every frame re-seeks to the end until the intro stops.
				if (_onClickScreen){
					//	Open中にcontinueしたら、最後の再生位置にして留まる.
					_animCtr.SeekNormalized(1); //	 To time last.
				}

				yield return null;
			}
		}


		//	Loop.
		if (_animCtr!=null && _animCtr.GetClip(animNameLoop)!=null ){
			// The loop clip keeps playing during the tap wait until the caller plays an out clip,
			// which replaces it.
			_animCtr.Play(animNameLoop);
		}

		//	Tapで次へ遷移.
		_state = State.WaitTap;
		// Cleared again so that a tap used to skip the intro does not also advance; a second tap
		// is needed.
		_onClickScreen = false;
		while( !_onClickScreen ){
			yield return null;
		}
		//	Sequenceタッチをかわすためちょっとだけ待つ.
		yield return null;


	}

	/// <summary>
	/// Plays the touch sound on every tap, even when no phase is waiting.
	/// </summary>
	public void OnClickScreen()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		_onClickScreen = true;
	}
	
	/// <summary>
	/// Fills the serialized references by fixed child paths under the prefab root; renaming a child
	/// in the prefab leaves the matching field null.
	/// </summary>
	private void Reset()
	{
		//	Anim.
		_animCtr = WidgetUtil.FindChildByPath<Animation>(
					cachedTransform, "Panel_Map_Get_Ability/GameObject");

		//	新しく取得した技能の表示.
		_psvSkillDetail4New = WidgetUtil.FindChildByPath<SearchEffectGetPsvSkillDetail>(
					cachedTransform,
					"Panel_Map_Get_Ability/GameObject/Panel_SkillGet"
				);
		
		//	技能をレベルアップしたときの表示.
		_psvSkillDetail4LVUP = WidgetUtil.FindChildByPath<SearchEffectGetPsvSkillDetail>(
					cachedTransform,
					"Panel_Map_Get_Ability/GameObject/Panel_SkillLvup"
				);

		//	Chara pic Texture.
		_texCtr = WidgetUtil.FindChildByPath<TextureController>(
					cachedTransform,
					"Panel_Map_Get_Ability/GameObject/Null_GetItem/Null_ChaPic/Texture_Icon_ch_01"
				);
		_texCtrShadow = WidgetUtil.FindChildByPath<TextureController>(
					cachedTransform,
					"Panel_Map_Get_Ability/GameObject/Null_GetItem/Null_ChaPic/Texture_Icon_ch_01_shadow"
				);

		//	Get Item.
		_spriteReward = WidgetUtil.FindChildByPath<UISprite>(
					cachedTransform,
					"Panel_Map_Get_Ability/GameObject/Panel_GetItem/Sprite_ItemIcon"
				);
		_labelRewardVal = WidgetUtil.FindChildByPath<UILabel>(
					cachedTransform,
					"Panel_Map_Get_Ability/GameObject/Panel_GetItem/Label"
				);


		//	Lvup Comment.
		_labelName = WidgetUtil.FindChildByPath<UILabel>(
					cachedTransform,
					"Panel_Map_Get_Ability/GameObject/Null_comment/Label_Name"
				);
		_labelComment = WidgetUtil.FindChildByPath<UILabel>(
					cachedTransform,
					"Panel_Map_Get_Ability/GameObject/Null_comment/Label_Message"
				);


		_labelToPresentBox = WidgetUtil.FindChildByPath<UILabel>(
					cachedTransform,
					"Panel_Map_Get_Ability/GameObject/Panel_GetItem/Label_Message"
				);
		_spriteToPresentBox = WidgetUtil.FindChildByPath<UISprite>(
					cachedTransform,
					"Panel_Map_Get_Ability/GameObject/Panel_GetItem/Sprite_MessageBg"
				);
	}
}
