/*
 * Shows one candidate partner on the search selection screen. Refresh branches on whether live
 * character info exists. A known character gets its stand image, name, compatibility sliders,
 * friendship hearts and comment. An unknown one gets "？？？", zeroed sliders and hearts, and the
 * comment in unknown mode. A cid of 1 is handled apart from the others: its comment button is off,
 * its comment is stopped and hidden, and its decide label reads "ＧＯ". The tween methods switch
 * between the selected and idle layouts, and the UP-effect methods restart or hide per-parameter
 * gain effects. Reset wires the fields in the editor.
 */
using UnityEngine;
using System.Linq;

public class SearchPartnerDetail : BaseObject {
	[SerializeField]
	TextureController _texCtr; // あれば表示、なければ「？」
	[SerializeField]
	TextureController _texCtrShadow;
	[SerializeField]
	UILabel _labelName; // or「？」
	[SerializeField]
	UILabel _labelBtnGO;
	[SerializeField]
	UISlider _sliderAttacker;
	[SerializeField]
	UISlider _sliderRider;
	[SerializeField]
	UISlider _sliderShooter;
	[SerializeField]
	MapLiveCharaComment _charaMsg;
	[SerializeField]
	UISprite[] _spriteFriendshipArr; // ハート５こ
	[SerializeField]
	UITweener _twBG;
	[SerializeField]
	UITweener _twBtnDecide;
	[SerializeField]
	UITweener _twChara;
	[SerializeField]
	GameObject _goUPEfAttacker;
	[SerializeField]
	GameObject _goUPEfRider;
	[SerializeField]
	GameObject _goUPEfShooter;

	[SerializeField]
	UIWidget[] _widgetArr;

	/// <summary>
	/// The cid from the last Refresh; EnableBtnChara reads it, so it is only meaningful after
	/// Refresh.
	/// </summary>
	int _liveID;

	/// <summary>
	/// The selected layout plays all three tweens forward.
	/// </summary>
	public void TwPlayForSelectPartner() {
		// 選択後
		if (_twBG != null) {
			_twBG.PlayForward();
		}
		if (_twBtnDecide != null) {
			_twBtnDecide.PlayForward();
		}
		if (_twChara != null) {
			_twChara.PlayForward();
		}
	}
	/// <summary>
	/// The idle layout plays the character tween forward but reverses the background and decide
	/// button.
	/// </summary>
	public void TwPlayForIdle() {
		// 選択前
		if (_twChara != null) {
			_twChara.PlayForward();
		}
		if (_twBG != null) {
			_twBG.PlayReverse();
		}
		if (_twBtnDecide != null) {
			_twBtnDecide.PlayReverse();
		}
	}

	public void EnableBtnChara(bool b) {
		if (_charaMsg != null) {
			// The button turns on only when it is requested and the cid is not 1.
			if (b && _liveID != 1) {
				_charaMsg.EnableBtn(true);
			} else {
				// ヒーローとType.UnknownはOFF
				_charaMsg.EnableBtn(false);
			}
		}
	}

	/// <summary>
	/// Any gain of 1 or more restarts that effect, while 0 or less hides it.
	/// </summary>
	public void BringinUPEffect(int attackerUP, int riderUP, int shooterUP) {
		SetActiveUPEffect(_goUPEfAttacker, (attackerUP >= 1));
		SetActiveUPEffect(_goUPEfRider, (riderUP >= 1));
		SetActiveUPEffect(_goUPEfShooter, (shooterUP >= 1));
	}
	public void DismissUPEffect() {
		SetActiveUPEffect(_goUPEfAttacker, false);
		SetActiveUPEffect(_goUPEfRider, false);
		SetActiveUPEffect(_goUPEfShooter, false);
	}

	// GameObjectを表示＆Tweenを最初から再生。
	// 非表示にするなら第２引数にfalseを渡す。
	void SetActiveUPEffect(GameObject go, bool b) {
		if (go != null) {
			if (b) {
				go.SetActive(true);
				UITweener[] tws = go.GetComponentsInChildren<UITweener>();
				foreach (UITweener tw in tws) {
					if (tw != null) {
						// Resetting tweenFactor to 0 makes an already finished tween replay from
						// the start.
						tw.tweenFactor = 0f;
						tw.PlayForward();
					}
				}
			} else {
				go.SetActive(false);
			}
		}
	}

	/// <summary>
	/// A null _liveCharaInfo selects the unknown branch. Afterwards the comment button is set on
	/// for every cid except 1.
	/// </summary>
	public void Refresh(DispSearchSelectPartner diInfo) {
		_liveID = diInfo._cid;

		if (diInfo._liveCharaInfo != null) {
			RefreshChara(diInfo);
		} else {
			// Unknown
			RefrershUnknown(diInfo);
		}

		if (_charaMsg != null) {
			bool enableButton = (_liveID != 1); 
			_charaMsg.EnableBtn(enableButton);
		}

		if (_labelBtnGO != null) {
			_labelBtnGO.text = (_liveID == 1) ? "ＧＯ" : "誘う";
		}
	}

	void RefreshChara(DispSearchSelectPartner diInfo) {
		string texName = TextureManager.GetPartyCharaStandFileName(diInfo._cid);

		if (_texCtr != null) {
			WidgetUtil.SafeEnableWidget(_texCtr._uiTex, true);
			// 同期
			TextureManager.ApplyTo(_texCtr._uiTex, texName, /*isImmediate*/ true);
		}
		if (_texCtrShadow != null) {
			TextureManager.ApplyTo(_texCtrShadow._uiTex, texName,  false);
		}

		WidgetUtil.SafeSetLabel(_labelName, diInfo._name);

		CharaInfo ci = diInfo._liveCharaInfo;
		float f;

		// A parameter of 120 gives a slider value of 0.8.
		f = ((float)ci.attacker_param) / 150f;
		SetCompatibility(_sliderAttacker, f);
		f = ((float)ci.rider_param) / 150f;
		SetCompatibility(_sliderRider, f);
		f = ((float)ci.shooter_param) / 150f;
		SetCompatibility(_sliderShooter, f);

		SearchUtil.SetFriendship(_spriteFriendshipArr, ci.lv, ci.disp_exp, ci.next_exp, SearchUtil.OptionFriendship.Large);

		// キズナ限定は非表示に
		VisibleFriendAndNameAndCompatibility(diInfo._type != DispSearchSelectPartner.Type.KizunaLimited);
		if (diInfo._cid == 1) {
			// ヒーロはセリフでないので停止して隠さないと
			if (_charaMsg != null) {
				_charaMsg.StopAndHide();
			}
		} else {
			WidgetUtil.SafeSetActive(_charaMsg, true);
			// The comment is started only for Type.Chara. It receives the cid, friendship level
			// and discount_place as the invite place.
			if (diInfo._type == DispSearchSelectPartner.Type.Chara) {
				if (_charaMsg != null) {
					MapLiveCharaComment.InitDesc initDesc = new MapLiveCharaComment.InitDesc();
					initDesc._mode = MapLiveCharaComment.Mode.SearchUnknown;
					initDesc._cid = diInfo._cid;
					initDesc._friendshipLV = ci.lv;
					// CharaInfoのdiscount_placeをそのまま使う
					initDesc._invitePlaceID = ci.discount_place;

					initDesc._mode = MapLiveCharaComment.Mode.SearchChara;
					_charaMsg.Init(initDesc);
					_charaMsg.Play();
				}
			} else {
			}
		}
	}

	void RefrershUnknown(DispSearchSelectPartner diInfo) {
		string texName = TextureManager.GetPartyCharaStandFileName(diInfo._cid);

		if (_texCtr != null) {
			// In the unknown state the main texture widget is disabled, so only the shadow
			// controller receives the stand image.
			WidgetUtil.SafeEnableWidget(_texCtr._uiTex, false);
		}
		if (_texCtrShadow != null) {
			TextureManager.ApplyTo(_texCtrShadow._uiTex, texName, false);
		}

		WidgetUtil.SafeSetLabel(_labelName, "？？？");

		SetCompatibility(_sliderAttacker, 0f);
		SetCompatibility(_sliderRider, 0f);
		SetCompatibility(_sliderShooter, 0f);

		// All-zero values clear every heart.
		SearchUtil.SetFriendship(_spriteFriendshipArr, 0, 0, 0, SearchUtil.OptionFriendship.Large);

		// The groups are always shown for the unknown state, undoing any earlier KizunaLimited
		// hiding.
		VisibleFriendAndNameAndCompatibility(true);

		// シリアライズデータはプレハブで設定
		MapLiveCharaComment.InitDesc initDesc = new MapLiveCharaComment.InitDesc();
		initDesc._mode = MapLiveCharaComment.Mode.SearchUnknown;
		initDesc._cid = diInfo._cid;

		_charaMsg.Init(initDesc);
		_charaMsg.Play();
	}

	void SetCompatibility(UISlider slider, float f) {
		if (slider != null) {
			slider.value = f;
		}
	}

	void VisibleFriendAndNameAndCompatibility(bool b) {
		if (_widgetArr != null) {
			// Each group is either fully shown (alpha 1) or fully hidden (alpha 0).
			float alpha = b ? 1.0f : 0f;
			foreach (UIWidget w in _widgetArr) {
				WidgetUtil.SafeSetAlphaWidget(w, alpha);
			}
		}
	}

	// エディタ専用
	void Reset() {
		// Unity editor callback that fills the serialized fields from fixed child paths.
		_texCtr = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "null/Texture");
		_texCtrShadow = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "null/Texture_shadow");
		_labelName = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null/null_name/LabelName");
		_labelBtnGO = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_btnDecide/btnDecide/Label_GO");
		_sliderAttacker = WidgetUtil.FindChildByPath<UISlider>(cachedTransform, "null/null_compatibility/com_attacker");
		_sliderRider = WidgetUtil.FindChildByPath<UISlider>(cachedTransform, "null/null_compatibility/com_rider");
		_sliderShooter = WidgetUtil.FindChildByPath<UISlider>(cachedTransform, "null/null_compatibility/com_shooter");
		_charaMsg = WidgetUtil.GetComponentInChildrenWarn<MapLiveCharaComment>(this);


		// IDは固定のため、WidgetUtil.FindTransform()だとシーン遷移なしで再度通過したときに
		// 不正な値を拾ってしまう(非表示GameObjectからGetComponentsInChildren()が取れない
		// と予想される
		Transform trFriends = WidgetUtil.FindTransform(cachedTransform, "null/null_friendship");
		if (trFriends != null) {
			_spriteFriendshipArr = trFriends.gameObject.GetComponentsInChildren<UISprite>();
			// Only sprites named "SpriteFriendship_01" are kept as the hearts.
			_spriteFriendshipArr = _spriteFriendshipArr.Where(p => p.name == "SpriteFriendship_01").ToArray();
		}

		_twBG = WidgetUtil.FindChildByPath<UITweener>(cachedTransform, "null_TextureBG");
		_twBtnDecide = WidgetUtil.FindChildByPath<UITweener>(cachedTransform, "null_btnDecide");
		_twChara = WidgetUtil.FindChildByPath<UITweener>(cachedTransform, "null");
		_goUPEfAttacker = WidgetUtil.FindChildGameObject(cachedGameObject, "eff_attacker");
		_goUPEfRider = WidgetUtil.FindChildGameObject(cachedGameObject, "eff_rider");
		_goUPEfShooter = WidgetUtil.FindChildGameObject(cachedGameObject, "eff_shooter");

		GameObject goBtnChara = WidgetUtil.FindChildGameObject(cachedGameObject, "btnChara");
		// A click on btnChara is forwarded to the comment component's OnClickAny.
		RegisterEventTrigger.ClearAndSetClick(goBtnChara, new EventDelegate(_charaMsg.OnClickAny));

		_widgetArr = new UIWidget[3];
		// comAttackerやLabelが非GameObject化していないとSetAlpha()で消える
		_widgetArr[0] = WidgetUtil.FindChildByPath<UIWidget>(cachedTransform, "null/null_friendship");
		_widgetArr[1] = WidgetUtil.FindChildByPath<UIWidget>(cachedTransform, "null/null_name");
		_widgetArr[2] = WidgetUtil.FindChildByPath<UIWidget>(cachedTransform, "null/null_compatibility");
	}
}
