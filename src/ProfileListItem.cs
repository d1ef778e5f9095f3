/*
 * Fills one list row with the profile text of a card, a live character or a weapon. SetCardInfo
 * picks the data source by card type, masks unowned cards and rewraps the text to the label width.
 * The other two setters show the name row and the raw profile.
 */
using UnityEngine;

public class ProfileListItem : MonoBehaviour {
	const string kResPath = "2D_WC/Prefab/Party/ProfileListItem";
	public UILabel _profileTxt;
	public UILabel _fullNameTxt;
	public UISprite _mask;
	public GameObject _objName;

	/// <summary>
	/// Captured once in Awake so each SetCardInfo call offsets from the prefab position rather than
	/// from the last offset.
	/// </summary>
	private Vector3 _profilePos;

	public static ProfileListItem Create(GameObject objParent) {
		GameObject obj = NGUITools.AddChild(objParent, LoadUtil.ResourcesLoad(kResPath) as GameObject);
		return obj.GetComponent<ProfileListItem>();
	}

	void Awake() {
		_profilePos = _profileTxt.transform.localPosition;
	}

	public void SetCardInfo(CardType type, int cardId, bool bOwned) {
		_profileTxt.text = string.Empty;
		// The label moves 50 units up and gets a fixed height of 190 while the name row is hidden.
		_profileTxt.transform.SetLocalPositionY(_profilePos.y + 50);
		_profileTxt.height = 190;
		_objName.SetActive(false);
		_mask.enabled = !bOwned;
		string strProfile = string.Empty;
		string strTitle = string.Empty;
		// Cleared only when a base card is not owned, so the placeholder message is not
		// overwritten by the wrapping step.
		bool flag = true;
		switch ( type ) {
			case CardType.Chara:// レブナント
			{
				heroCharaParameter heroParam = DataManager.hero.get(cardId);
				if ( heroParam != null ) {
					if (!bOwned) {
						flag = false;
						_profileTxt.text = "\n\n               レブナントを入手すると\n           プロフィールが解放されます。";
					}
					else {
						strProfile = heroParam.profile;
						strTitle = string.Format("[ffff00]{0}/{1}[-]\n", heroParam.name, heroParam.name_kana);
					}
				}
			} break;
			case CardType.CharaReinforce:// 強化レブナント
			{
				heroCharaReinParam heroParam = DataManager.hero.getReinforce(cardId);
				if ( heroParam != null ) {
					strProfile = heroParam.profile;
					strTitle = string.Format("[ffff00]{0}[-]\n", heroParam.name);
				}
			} break;
			case CardType.CharaLimitBreak:// LBレブナント
			{
				heroCharaLBParam heroLBParam = DataManager.hero.getLimitBreak(cardId);
				if ( heroLBParam != null ) {
					strProfile = heroLBParam.profile;
					strTitle = string.Format("[ffff00]{0}[-]\n", heroLBParam.name);
				}
			} break;
		}
		if ( flag == true ) {
			_profileTxt.text = strTitle + strProfile;
			int fontSize = _profileTxt.finalFontSize;
			// Characters per line come from label width over font size, for example width 400 at
			// size 20 gives 20.
			int maxCharPerLine = (int)(_profileTxt.width / fontSize);
			_profileTxt.fontSize = fontSize;
			_profileTxt.text = strTitle + StringExtensions.InsertNewline(strProfile, maxCharPerLine);
			string s = _profileTxt.processedText;
			s = StringExtensions.ReProcessText(s);
			// If reprocessing changed the laid-out text, the label is widened by one font size
			// before the result is shown.
			if ( _profileTxt.text != s ) {
				_profileTxt.width = (_profileTxt.width + _profileTxt.finalFontSize);
				_profileTxt.text = s;
			}
		}
	}

	public void SetCharaInfo(int charaId) {
		_profileTxt.text = string.Empty;
		_objName.SetActive(true);
		_mask.enabled = false;
		liveCharaParameter liveParam = DataManager.live.get(charaId);
		if ( liveParam != null ) {
			_profileTxt.text = liveParam.profile;
			// The run of ※ characters in the real name is replaced by the player's hero name.
			_fullNameTxt.text = liveParam.name_real.Replace("※※※※※※※", DataManager.user.player.heroName);
		}
	}

	public void SetWeaponInfo(int weaponId) {
		_profileTxt.text = string.Empty;
		_objName.SetActive(true);
		_mask.enabled = false;
		weaponParameter weaponParam = DataManager.weapon.get(weaponId);
		if ( weaponParam != null ) {
			_profileTxt.text = weaponParam.profile;
			_fullNameTxt.text = weaponParam.name_kana;
		}
	}
}
