/*
 * Shows one entry in a quest replay list: a title, the quest name, an optional place line and a
 * replay button. Initialize picks the layout by quest type, and clicking replay sends a message to
 * the owning object.
 */
using System.Collections;
using UnityEngine;

public class QuestReplayListItem : MonoBehaviour {
	public UITexture[] _icon;
	public GameObject _objPlace;
	public GameObject _objIcons;
	public GameObject _objBtnReplay;
	public GameObject _objGauge;
	public UILabel _titleTxt;
	public UILabel _questTxt;
	public UILabel _infoTxt;
	public UILabel _placeTxt;
	public UISprite _gaugeSpr;
	public UIEventTrigger _evTriggerReplay;

	private GameObject _owner;
	/// <summary>
	/// Supplies quest_id, name, and area_id and place_id for the place lookup.
	/// </summary>
	private QuestDigest _digest;
	private QuestType _type;
	private string[] _iconName;
	private bool _bClear;
	private int _questId;
	private int _chapter;

	public int QuestId { get { return _questId; } }
	public int Chapter { get { return _chapter; } }

	void Awake() {
		_evTriggerReplay.onClick.Add( new EventDelegate( new EventDelegate.Callback(EventClickReplay) ) );
		// One name slot per icon, so LoadRequestIcon can match an index in _icon with an index in
		// _iconName.
		_iconName = new string[_icon.Length];
	}
	public void Initialize(GameObject owner, QuestDigest digest, int chapter, QuestType type, bool isFirst, int charaId) {
		_owner = owner;
		_digest = digest;
		_type = type;
		_questId = _digest.quest_id;
		// A quest counts as clear if it was finished or if it is the first quest for the given
		// character; only clear quests show the replay button.
		_bClear = PartyQuestUtil.IsCleared(_questId) || digest.IsFirstQuest(charaId);
		_chapter = chapter;
		_objGauge.SetActive(false);
		_objBtnReplay.SetActive(_bClear);
		_infoTxt.text = string.Empty;
		switch ( _type ) {
			// The place line shows only for LiveChara quests, and only when isFirst is set.
			case QuestType.LiveChara: SetCharaBondsInfo(); _objPlace.SetActive(isFirst); break;
			case QuestType.HeroChara: SetHeroBondsInfo(); _objPlace.SetActive(false); break;
			case QuestType.Chain: SetChainInfo(); _objPlace.SetActive(false); break;
		}
	}

	void SetCharaBondsInfo() {
		_titleTxt.text = "絆クエスト";
		_questTxt.text = _digest.name;
		daPlaceInfo placeInfo = DataManager.map.FindPlaceInfo(_digest.area_id, _digest.place_id);
		_placeTxt.text = placeInfo.name;
		_objIcons.SetActive(false);
	}

	void SetHeroBondsInfo() {
		_titleTxt.text = "列伝ストーリー";
		_questTxt.text = _digest.name;
		_objIcons.SetActive(false);
	}

	void SetChainInfo() {
	}

	void LoadRequestIcon(int index) {
		TextureManager.LoadLiveIconTexture(_iconName[index]);
		// The index is passed to the coroutine so it can poll its own icon slot.
		StartCoroutine( "LoadIcon", index );
	}
	/// <summary>
	/// Retries the texture each frame until it applies, then makes the icon visible.
	/// </summary>
	IEnumerator LoadIcon(int index) {
		bool exists = false;
		while ( exists == false ) {
			exists = PartyTextureUtil.ApplyTo(_icon[index], _iconName[index]);
			yield return null;
		}
		_icon[index].gameObject.SetActive(true);
		yield return null;
	}
	void StopCoroutines() {
		StopCoroutine( "LoadIcon" );
	}

	void EventClickReplay() {
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04", null);
		if ( _owner != null ) {
			// The owner receives this item and can read QuestId and Chapter to start the replay.
			_owner.SendMessage("RecvMsgClickReplay", this);
		}
	}
}
