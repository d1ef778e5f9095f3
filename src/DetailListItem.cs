/*
 * Shows the voice actor and illustrator credits for either a hero card or a live character, and
 * plays a random voice line when tapped. SetCardInfo and SetCharaInfo each clear the loaded flag
 * and pick the voice table that the click handler will use. VoiceLoadDone must therefore be set
 * true after each of those calls before a tap makes any sound.
 */
using System;
using UnityEngine;

public class DetailListItem : MonoBehaviour
{
	private const string kResPath = "2D_WC/Prefab/Party/DetailListItem";

	public UILabel _cvTxt;

	public UILabel _illustTxt;

	public UILabel _btnTxt;

	public BoxCollider _collider;

	public UIEventTrigger _evTriggerVoice;

	private int _id;

	private bool _bChara;

	private bool _bVoiceLoadDone;

	/// <summary>
	/// These are the voice type keys drawn at random for hero cards.
	/// </summary>
	private static readonly string[] _heroVoiceTypeTbl = new string[4] { "gacha", "btl_skill", "btl_shout1", "btl_shout2" };

	private static readonly string[] _charaOtherVoiceTypeTbl = new string[5] { "character_1", "character_2", "character_3", "character_4", "character_5" };

	public bool VoiceLoadDone
	{
		set
		{
			_bVoiceLoadDone = value;
		}
	}

	public static DetailListItem Create(GameObject objParent)
	{
		GameObject gameObject = NGUITools.AddChild(objParent, LoadUtil.ResourcesLoad(kResPath) as GameObject);
		return gameObject.GetComponent<DetailListItem>();
	}

	private void Awake()
	{
		_evTriggerVoice.onClick.Add(new EventDelegate(EventClickVoice));
	}

	public void SetCardInfo(int cardId, bool bOwned)
	{
		// Dropping the previous load state keeps a tap on the new card silent until VoiceLoadDone
		// is set again.
		_bVoiceLoadDone = false;
		_id = cardId;
		_bChara = false;
		_cvTxt.text = string.Empty;
		_illustTxt.text = string.Empty;
		// An unowned card gets a disabled collider and gray button text, so its voice trigger
		// cannot fire.
		_collider.enabled = bOwned;
		_btnTxt.color = ((!bOwned) ? PartyConstants.kColorGray50 : PartyConstants.kColorWhite);
		heroCharaParameter heroCharaParameter = DataManager.hero.get(cardId);
		// If no hero parameter is found, both labels stay empty.
		if (heroCharaParameter != null)
		{
			_cvTxt.text += heroCharaParameter.voice_actor;
			_illustTxt.text += heroCharaParameter.illustrator;
		}
	}

	public void SetCharaInfo(int charaId)
	{
		_bVoiceLoadDone = false;
		_id = charaId;
		_bChara = true;
		_cvTxt.text = string.Empty;
		_illustTxt.text = string.Empty;
		liveCharaParameter liveCharaParameter = DataManager.live.get(charaId);
		if (liveCharaParameter != null)
		{
			_cvTxt.text += liveCharaParameter.voice_actor;
			_illustTxt.text += liveCharaParameter.illustrator;
		}
	}

	private void EventClickVoice()
	{
		if (_bVoiceLoadDone)
		{
			// Stopping the current voice first keeps repeated taps from overlapping.
			Sound.Voice.Stop();
			if (_bChara)
			{
				// Next with the table length returns 0 to 4 here, which is always a valid index.
				int num = new System.Random().Next(_charaOtherVoiceTypeTbl.Length);
				Sound.Voice.PlayVoice(_id, _charaOtherVoiceTypeTbl[num]);
			}
			else
			{
				int num2 = new System.Random().Next(_heroVoiceTypeTbl.Length);
				Sound.Voice.PlayVoice(_id, _heroVoiceTypeTbl[num2]);
			}
		}
	}
}
