/*
 * Fills one row of the special effect list from a battleSpecialEffect: an effect label chosen from
 * ability, ATK rate or HP rate, an event label, and ability text when there is an ability. The
 * background height follows whether that text is shown.
 */
using UnityEngine;

public class SpEffectListItem : MonoBehaviour
{
	public UILabel _eventName;
	public UILabel _effectType;
	public UILabel _effectInst;
	public UISprite _bg;
	public GameObject _objExplanation;		// 詳しい解説の表示コンテナ

	//==============================================================//
	// Public
	//==============================================================//

	/// Set
	public void SetInfo(battleSpecialEffect spEffect)
	{
		// A null effect leaves an empty, collapsed row; the effect label color is not changed.
		if (spEffect == null)
		{
			_effectType.text = string.Empty;
			_effectInst.text = string.Empty;
			_eventName.text = string.Empty;
			HideExplanation(true);
			return;
		}

		string type = string.Empty;
		// Only the first matching case is used: an ability id wins over the rates, and ATK over
		// HP; e.g. atk_rate 1.5 gives "ＡＴＫ1.5倍".
		if (spEffect.ability_id > 0)
		{
			var abiParam = DataManager.ability.GetAbility(spEffect.ability_id);
			type = abiParam.name;
			_effectInst.text = abiParam.text;
			HideExplanation(false);

		}
		else if (spEffect.atk_rate > 1f)
		{
			type = "ＡＴＫ" + spEffect.atk_rate.ToString() + "倍";
			HideExplanation(true);

		}
		else if (spEffect.hp_rate > 1f)
		{
			type = "ＨＰ" + spEffect.hp_rate.ToString() + "倍";
			HideExplanation(true);

		}
		else
		{
			// No ability and neither rate above 1 leaves the effect label empty.
			HideExplanation(true);
		}
		_effectType.text = type;
		_effectType.color = GetColor(spEffect.rarity);
		// Subjugation and daily battle give an empty event name, so the label then starts with the
		// separator.
		_eventName.text = GetEventTypeName(spEffect) + "／" + spEffect.name;
	}

	/// Hide
	private void HideExplanation(bool flag)
	{
		// 説明を隠すとき、背景テクスチャを短く
		_objExplanation.SetActive(!flag);

		int width = 646;	// 縮小時と拡大時は同じ値
		// 60 with the explanation hidden, 144 with it shown.
		int height = flag ? 60 : 144;
		_bg.SetDimensions(width, height);
	}

	/// イベント種類名の取得
	private string GetEventTypeName(battleSpecialEffect spEffect)
	{
		switch (spEffect.event_type)
		{
			case DispTDEventInfo.EventType.Raid: return "襲来";
			case DispTDEventInfo.EventType.Subjugation: return "";
			case DispTDEventInfo.EventType.DailyBattle: return "";
			case DispTDEventInfo.EventType.GreatBattle: return "大決戦";
			case DispTDEventInfo.EventType.ChainStory:
			{
				// Chain stories take their label from the master record: Battle category gives the
				// battle label of that quest type, any other category the story label.
				MstChainStoryInfo srtCahinStoryInfo = DataManager.chainStory.FindMstData(spEffect.event_id);
				if ( srtCahinStoryInfo != null )
				{
					switch( srtCahinStoryInfo.type ) {
					case QuestType.Chain:
						if( srtCahinStoryInfo.category ==  MstChainStoryInfo.Category.Battle ) {
							return "チェインバトル";
						}
						return "チェインストーリー";
					case QuestType.ChainCollabo:
						if( srtCahinStoryInfo.category ==  MstChainStoryInfo.Category.Battle ) {
							return "コラボバトル";
						}
						return "コラボストーリー";
					case QuestType.ChainEvent:
						if( srtCahinStoryInfo.category ==  MstChainStoryInfo.Category.Battle ) {
							return "イベントバトル";
						}
						return "イベントストーリー";
					default: break;
					}
				}
				// A missing record or another quest type falls back to the plain chain story
				// label.
				return "チェインストーリー";
			}
			default: return string.Empty;
		}
	}

	/// レア度による文字色の取得
	private Color GetColor(int rarity)
	{
		switch (rarity)
		{
			case 1: return new Color(1f, 1f, 1f);
			// Rarity 1 is white; every other value, including 0, gives a light red (255, 93, 93).
			default: return new Color(1f, 93f / 255f, 93f / 255f);
		}
	}
}
