/*
 * Shows the result screen after a search drama and plays its reveal sequence. RefreshAndPlay first
 * fills every widget from the old character state: quest name, character name, friendship hearts,
 * stand image and three compatibility sliders. It then starts two independent coroutines.
 * CoLiveComment types out the character's comment and may play a voice. CoMain plays the root "in"
 * animation, a friendship effect, and one gauge effect per raised parameter, in that order. It
 * then waits for a screen tap, which reaches it through OnClickScreen, plays the "out" animation
 * and sets the flag that IsDone reports. Callers invoke RefreshAndPlay once and poll IsDone to
 * learn when the screen has finished.
 */
using System.Collections;
using UnityEngine;
using System.Linq;

public class SearchEffectDramaResult : BaseObject {
	public const string kResPath = "2D_WC/Prefab/Map/Search/SearchEfDramaResult";
	/// <summary>
	/// Heart effect prefab that CoMain instantiates under the parent of the heart sprite for the
	/// old level.
	/// </summary>
	const string kResPathEfLVUP = "2D_WC/Prefab/Map/Search/SearchEffectHeartGauge";
	/// <summary>
	/// Gauge effect prefab that CoMain instantiates under each compatibility slider whose value
	/// rose.
	/// </summary>
	const string kResPathEfGauge = "2D_WC/Prefab/Map/Search/SearchEffectJobGauge";

	/// <summary>
	/// Root clips play in, then loop, then out. The heart-gauge in/loop/out clips are for a
	/// level-up, and the single kAnimFriendshipUP clip is for an exp gain without a level-up.
	/// </summary>
	const string kAnimRootIn = "map_search_result_in";
	const string kAnimRootLoop = "map_search_result_loop";
	const string kAnimRootOut = "map_search_result_out";
	const string kAnimFriendshipLVUPIn = "map_effect_heartgauge_in_01";
	const string kAnimFriendshipLVUPLoop = "map_effect_heartgauge_loop_01";
	const string kAnimFriendshipLVUPOut = "map_effect_heartgauge_out_01";
	const string kAnimFriendshipUP = "map_effect_heartgauge";
	/// <summary>
	/// Seconds CoLiveComment waits before it starts typing the comment.
	/// </summary>
	const float kDefaultMsgScrollDuration = 1.5f;
	// 今は、この結果表示用でしか利用してないコンポーネントなので特定できるが
	// ほかにも利用される可能性があるなら、専用コンポーネントにすること
	[SerializeField]
	UILabel _labelQuestName;

	[SerializeField]
	UILabel _labelName;
	[SerializeField]
	UILabel _labelComment;
	[SerializeField]
	UISprite[] _spriteFriendshipLVArr;

	[SerializeField]
	TextureController _texCtrStand;
	[SerializeField]
	TextureController _texCtrStandShadow;
	[SerializeField]
	SearchCompabilitySlider _sliderAttacker;
	[SerializeField]
	SearchCompabilitySlider _sliderRider;
	[SerializeField]
	SearchCompabilitySlider _sliderShooter;

	[SerializeField]
	Animation _animCtrRoot;

	[SerializeField]
	UISprite _spriteUPFriendship;
	[SerializeField]
	UISprite _spriteUPAttacker;
	[SerializeField]
	UISprite _spriteUPRider;
	[SerializeField]
	UISprite _spriteUPShooter;

	/// <summary>
	/// Set by the screen tap. CoMain clears it just before waiting, so taps made during the effects
	/// do not skip the wait.
	/// </summary>
	bool _onClickScreen = false;
	/// <summary>
	/// Becomes true only after the "out" animation has finished.
	/// </summary>
	bool _onDone = false;

	public bool IsDone() { return _onDone; }

	/// <summary>
	/// Hearts and sliders are set from oldCharaInfo here so the effects in CoMain can show the
	/// change to the new values. The comment and main coroutines run side by side and do not wait
	/// for each other.
	/// </summary>
	public void RefreshAndPlay(CharaInfo charaInfo, liveCharaParameter liveCharaParam, CharaInfo oldCharaInfo,
		string questName) {

		WidgetUtil.SafeSetLabel(_labelQuestName, questName);

		string name = null;
		// A cid of 1 shows the player's hero name from user data instead of the parameter's name.
		if (liveCharaParam.cid == 1) {
			name = DataManager.user.player.heroName;
		} else {
			name = liveCharaParam.name;
		}

		WidgetUtil.SafeSetLabel(_labelName, name);

		//コメント
		DispLiveComment commentDesc = DataManager.liveComment.GetResult(charaInfo.ID);
		StartCoroutine(CoLiveComment(charaInfo.ID, commentDesc));

		SearchUtil.SetFriendship(_spriteFriendshipLVArr, oldCharaInfo.lv, oldCharaInfo.disp_exp,
			oldCharaInfo.next_exp, SearchUtil.OptionFriendship.Large);

		SetTexStand(charaInfo.ID);
		SetCompabilityParam(_sliderAttacker, oldCharaInfo.attacker_param, charaInfo.attacker_param);
		SetCompabilityParam(_sliderRider, oldCharaInfo.rider_param, charaInfo.rider_param);
		SetCompabilityParam(_sliderShooter, oldCharaInfo.shooter_param, charaInfo.shooter_param);

		StartCoroutine(CoMain(charaInfo, liveCharaParam, oldCharaInfo));
	}

	/// <summary>
	/// Clears the label, waits, then parses the comment. It plays the voice only if that
	/// character's voice has finished loading, stopping other voices first. Each frame it advances
	/// the message by deltaTime and shows the partial text until the modifier reports its end.
	/// </summary>
	IEnumerator CoLiveComment(int cid, DispLiveComment diCommentInfo) {
		WidgetUtil.SafeSetLabel(_labelComment, null);
		WaitForSeconds coWait = new WaitForSeconds(kDefaultMsgScrollDuration);
		yield return coWait;

		CommonMessageModifier cmnMsgModifier = new CommonMessageModifier();
		string szOrgMsg = MapUtil.ParseDramaStr(diCommentInfo._msg);
		
		cmnMsgModifier.PlayMessage(szOrgMsg);
		if (Sound.Voice.IsFinishLoadVoice(cid)) {
			Sound.Voice.StopAll();
			Sound.Voice.PlayVoice(diCommentInfo._voiceFile);
		}
		while (!cmnMsgModifier.IsEnd()) {
			string msg = cmnMsgModifier.UpdateOutside(Time.deltaTime);
			WidgetUtil.SafeSetLabel(_labelComment, msg);
			yield return null;
		}

		// Leaves the full parsed text in the label after the typing loop ends.
		WidgetUtil.SafeSetLabel(_labelComment, szOrgMsg);
	}

	/// <summary>
	/// Loads the same stand texture into both the main and shadow controllers, skipping either one
	/// if it is unassigned.
	/// </summary>
	void SetTexStand(int cid) {
		string texName = TextureManager.GetPartyCharaStandFileName(cid);

		if (_texCtrStand != null) {
			TextureManager.LoadPartyCharaStand(texName);
			_texCtrStand.LoadWaitAndSet(texName);
		}

		if (_texCtrStandShadow != null) {
			TextureManager.LoadPartyCharaStand(texName);
			_texCtrStandShadow.LoadWaitAndSet(texName);
		}
	}

	/// <summary>
	/// Maps a parameter in 0..150 to a slider fraction. On a rise, both values are passed so the
	/// slider can show the gain: for example, old 60 and new 90 give Refresh(0.4, 0.6). An equal or
	/// lower value passes only new/150.
	/// </summary>
	void SetCompabilityParam(SearchCompabilitySlider uiSlider, int oldValue, int newValue) {
		if (uiSlider != null) {
			if (newValue > oldValue) {
				float oldF = (float)oldValue / 150f;
				float newF = (float)newValue / 150f;
				uiSlider.Refresh(oldF, newF);
			} else {
				float f = (float)newValue / 150f;
				uiSlider.Refresh(f);
			}
		}
	}

	IEnumerator CoMain(CharaInfo charaInfo, liveCharaParameter liveCharaParam, CharaInfo oldCharaInfo) {
		// Touch stays off until every gain effect has finished playing.
		MapCommonInterface.DisableTouch();

		// in
		if (_animCtrRoot != null) {
			_animCtrRoot.Play(kAnimRootIn, PlayMode.StopAll);
			// Waits for the "in" clip to end before starting the loop clip.
			while (_animCtrRoot.isPlaying) {
				yield return null;
			}
			_animCtrRoot.Play(kAnimRootLoop, PlayMode.StopAll);
		}

		MapCommonEffect efFriendship = null;
		// The heart effect is created only on an exp gain, parented beside the heart for the old
		// level; an old level of 3 uses index 2.
		if (charaInfo.exp > oldCharaInfo.exp) {
			// 変化する部分のハートアイコンを使い、エフェクトを作る
			int heartIdx = oldCharaInfo.lv - 1;
			UISprite spriteHeart = _spriteFriendshipLVArr[heartIdx];
			Transform trHeartParent = spriteHeart.cachedTransform.parent;

			// エフェクト
			efFriendship = WidgetUtil.Create<MapCommonEffect>(kResPathEfLVUP, trHeartParent.gameObject);

			// UP表記ON
			WidgetUtil.SafeSetActive(_spriteUPFriendship.cachedGameObject, true);
			Sound.SE.PlaySE("SE_FRIENDSHIP_UP");
		}
		// Hearts switch to the new values after the effect has been placed.
		SearchUtil.SetFriendship(_spriteFriendshipLVArr, charaInfo.lv, charaInfo.disp_exp,
			charaInfo.next_exp, SearchUtil.OptionFriendship.Large);

		// On a level-up, the "in" clip plays and then the loop clip, which keeps running until the
		// tap. An exp-only gain plays one clip and waits for it to end.
		if (charaInfo.lv > oldCharaInfo.lv) {
			Sound.SE.PlaySE("SE_FRIENDSHIP_LEVEL_UP");
			efFriendship.PlayAnim(kAnimFriendshipLVUPIn);
			while (!efFriendship.IsDone()) {
				yield return null;
			}

			efFriendship.PlayAnim(kAnimFriendshipLVUPLoop);
		} else if (charaInfo.exp > oldCharaInfo.exp) {
			// ループはない
			efFriendship.PlayAnim(kAnimFriendshipUP);
			while (!efFriendship.IsDone()) {
				yield return null;
			}
		}

		// Attacker, rider and shooter gains each show an UP sprite, a sound and a gauge effect.
		// Each effect is awaited before the next begins, so they never overlap.
		if (charaInfo.attacker_param > oldCharaInfo.attacker_param) {
			WidgetUtil.SafeSetActive(_spriteUPAttacker.cachedGameObject, true);
			Sound.SE.PlaySE("SE_FRIENDSHIP_UP");

			MapCommonEffect efGauge = WidgetUtil.Create<MapCommonEffect>(kResPathEfGauge, _sliderAttacker.gameObject);
			while (!efGauge.IsDone()) {
				yield return null;
			}
		}

		if (charaInfo.rider_param > oldCharaInfo.rider_param) {
			WidgetUtil.SafeSetActive(_spriteUPRider.cachedGameObject, true);
			Sound.SE.PlaySE("SE_FRIENDSHIP_UP");

			MapCommonEffect efGauge = WidgetUtil.Create<MapCommonEffect>(kResPathEfGauge, _sliderRider.gameObject);
			while (!efGauge.IsDone()) {
				yield return null;
			}
		}

		if (charaInfo.shooter_param > oldCharaInfo.shooter_param) {
			WidgetUtil.SafeSetActive(_spriteUPShooter.cachedGameObject, true);
			Sound.SE.PlaySE("SE_FRIENDSHIP_UP");

			MapCommonEffect efGauge = WidgetUtil.Create<MapCommonEffect>(kResPathEfGauge, _sliderShooter.gameObject);
			while (!efGauge.IsDone()) {
				yield return null;
			}
		}

		// Touch is re-enabled and the flag reset, then the sequence waits for a tap on the screen
		// button.
		MapCommonInterface.EnableTouch();
		_onClickScreen = false;
		while (!_onClickScreen) {
			yield return null;
		}

		// The loop clip ends only in the level-up case, which is the only case where it started.
		if (efFriendship != null && charaInfo.lv > oldCharaInfo.lv) {
			efFriendship.PlayAnim(kAnimFriendshipLVUPOut);
		}

		// out
		if (_animCtrRoot != null) {
			_animCtrRoot.Play(kAnimRootOut, PlayMode.StopAll);
			while (_animCtrRoot.isPlaying) {
				yield return null;
			}
		}

		// Set last, so IsDone turns true only once the out clip has stopped.
		_onDone = true;
	}

	/// <summary>
	/// Click handler that Reset registers on the btnScreen child.
	/// </summary>
	void OnClickScreen() {
		_onClickScreen = true;
	}

	// エディタ専用
	void Reset() {
		// Unity calls Reset in the editor; it fills the serialized fields from fixed child paths
		// and registers the tap handler.
		_labelQuestName = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_quest_title/LabelQuestName");
		_labelName = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_comment/Label_Name");
		_labelComment = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_comment/Label_Message");

		// IDは固定のため、WidgetUtil.FindTransform()だとシーン遷移なしで再度通過したときに
		// 不正な値を拾ってしまう(非表示GameObjectからGetComponentsInChildren()が取れない
		// と予想される
		Transform trFriends = WidgetUtil.FindTransform(cachedTransform, "null_friendship");
		if (trFriends != null) {
			_spriteFriendshipLVArr = trFriends.gameObject.GetComponentsInChildren<UISprite>();
			// Keeps only the "GaugeHeart_" sprites, in hierarchy order, which is the order CoMain
			// relies on when it indexes by level.
			_spriteFriendshipLVArr = _spriteFriendshipLVArr.Where(p => p.name.StartsWith("GaugeHeart_")).ToArray();
		}

		_texCtrStand = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "TextureStand");
		_texCtrStandShadow = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "TextureStand_shadow");
		_sliderAttacker = WidgetUtil.FindChildByPath<SearchCompabilitySlider>(cachedTransform, "null_compatibility/null_attacker");
		_sliderRider = WidgetUtil.FindChildByPath<SearchCompabilitySlider>(cachedTransform, "null_compatibility/null_rider");
		_sliderShooter = WidgetUtil.FindChildByPath<SearchCompabilitySlider>(cachedTransform, "null_compatibility/null_shooter");

		GameObject goScreen = WidgetUtil.FindChildGameObject(cachedGameObject, "btnScreen");
		RegisterEventTrigger.ClearAndSetClick(goScreen, new EventDelegate(OnClickScreen));

		// The root Animation is taken from this same object.
		_animCtrRoot = WidgetUtil.GetComponentWarn<Animation>(this);

		_spriteUPFriendship = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "null_upicon/Sprite_friendshipUp");
		_spriteUPAttacker = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "null_upicon/Sprite_attackerUp");
		_spriteUPRider = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "null_upicon/Sprite_riderUp");
		_spriteUPShooter = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "null_upicon/Sprite_shooterUp");
	}
}
