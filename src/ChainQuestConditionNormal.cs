/*
 * Shows a chain quest's unlock conditions in one of two layouts. A raid panel with banner and name
 * is used when any condition is raid type. Otherwise condition elements are created under slot
 * objects, and the slot set is chosen by how many conditions there are. The close, go-to-raid and
 * condition-tap handlers take no action themselves; they only set flags and store IDs, which the
 * owner polls through the IsClicked and Get methods. Nothing in this class clears those flags once
 * they are set.
 */
using UnityEngine;

/// <summary>
/// チェーンストーリー画面で、解放条件を表示するコンポーネント
/// 通常版
/// </summary>
public class ChainQuestConditionNormal : BaseObject
{
	public const string kResPath = "2D_WC/Prefab/Map/ChainStory/ChainQuestConditionNormal";

	[SerializeField] GameObject _goNullNormal;
	[SerializeField] GameObject _goNullRaid;

	//通常の条件詳細
	[SerializeField] GameObject [] _goNullArr3;
	[SerializeField] GameObject [] _goNullArr2;
	[SerializeField] GameObject [] _goNullSingle;

	//襲来の条件詳細
	[SerializeField] TextureController _texCtrRaidBanner;
	[SerializeField] UILabel _labelConditioinRaid;


	/// <summary>
	/// Set from the raid condition's id in Refersh; stays 0 when no raid condition has been found.
	/// </summary>
	int _raidID;
	/// <summary>
	/// Id of the last condition tapped in any created element, set by OnClickCondition.
	/// </summary>
	int _heroID;
	bool _onClickClose = false;
	bool _onClickGoRaid = false;
	bool _onClickCondition = false;

	public bool IsClickedClose()
	{
		return _onClickClose;
	}

	public bool IsClickedGoRaid()
	{
		return _onClickGoRaid;
	}

	public int GetRaidID()
	{
		return _raidID;
	}

	public bool IsClickedCondition()
	{
		return _onClickCondition;
	}

	public int GetHeroID()
	{
		return _heroID;
	}

	/// <summary>
	/// A null or empty array returns without touching the display. The first raid condition takes
	/// priority over all others. Otherwise the slot set is picked by count, and 3 or more uses the
	/// three-slot set, so with 5 conditions only the first 3 are shown.
	/// </summary>
	public void Refersh(QDCondition[] conditionArr, bool [] clearArr)
	{
		if ( conditionArr == null ) return;
		if (conditionArr.Length <= 0 ) return;

		QDCondition raid_cond = FindRaidCondition(conditionArr);
		if (raid_cond != null)
		{
			_raidID = raid_cond.id;
			RefreshRaid(raid_cond);
		}
		else
		{
			GameObject[] arr_parentArr = null;
			if ( conditionArr.Length >= 3 )
			{
				arr_parentArr = _goNullArr3;
			}
			else if ( conditionArr.Length == 2 )
			{
				arr_parentArr = _goNullArr2;
			}
			else if ( conditionArr.Length == 1 )
			{
				arr_parentArr = _goNullSingle;
			}

			RefreshNormal(arr_parentArr, conditionArr, clearArr);
		}
	}

	/// <summary>
	/// Returns the first non-null raid-type condition in array order, skipping null entries, or
	/// null when there is none.
	/// </summary>
	QDCondition FindRaidCondition(QDCondition [] conditionArr)
	{
		if ( conditionArr == null ) return null;;
		foreach (QDCondition cond in conditionArr)
		{
			if ( cond == null ) continue;
			if (cond.type == QDCondition.Type.raid)
			{
				return cond;;
			}
		}

		return null;;
	}

	/// <summary>
	/// Loops over the slots, not the conditions, so conditionArr and clearArr must be at least as
	/// long as parentArr; the count-based choice in Refersh keeps this true for 1 to 3 entries. A
	/// new element is created under each slot on every call.
	/// </summary>
	void RefreshNormal(GameObject[] parentArr, QDCondition [] conditionArr, bool [] clearArr)
	{
		WidgetUtil.SafeSetActive(_goNullNormal, true);
		WidgetUtil.SafeSetActive(_goNullRaid, false);

		for ( int n=0; n<parentArr.Length; ++n )
		{
			GameObject parentObj = parentArr[n];

			QDCondition condition = conditionArr[n];
			bool bCleard = clearArr[n];

			ChainQuestConditionElem condElem = WidgetUtil.Create<ChainQuestConditionElem>(ChainQuestConditionElem.kResPath, parentObj);
			condElem.Refresh(condition, bCleard, OnClickCondition);
		}
	}

	void RefreshRaid(QDCondition cond)
	{
		WidgetUtil.SafeSetActive(_goNullNormal, false);
		WidgetUtil.SafeSetActive(_goNullRaid, true);

		//バナー
		if (_texCtrRaidBanner != null)
		{
			int raid_id = cond.id;

			// D4 pads the id to four digits, so raid 12 gives bnr_raid_0012_home.
			string file_name = string.Format("bnr_raid_{0:D4}_home", raid_id);

			// The banner load is requested before the controller is told to show that file.
			TextureManager.LoadBanner(file_name);
			_texCtrRaidBanner.LoadWaitAndSet(file_name);
		}

		//名前
		int raidId = cond.id;
		RaidSettingSimple settingRaid = DataManager.raid.FindRaidSettingSimple(raidId);
		// Fallback text used when no raid setting is found for the id or its name is null.
		string raid_name = "不明なイベント";
		if ( settingRaid != null && settingRaid.name != null )
		{
			raid_name = settingRaid.name;
		}

		string cap_condition_raid_text = string.Format("襲来「{0}」をクリア", raid_name);
		WidgetUtil.SafeSetLabel(_labelConditioinRaid, cap_condition_raid_text);
	}

	void OnClickClose()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		_onClickClose = true;
	}

	void OnClickRaid()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		_onClickGoRaid = true;
	}

	/// <summary>
	/// Receives the condition from an element's tap and keeps its id as the hero id returned by
	/// GetHeroID.
	/// </summary>
	void OnClickCondition( QDCondition cond )
	{
		_onClickCondition = true;
		_heroID = cond.id;
	}

	/// <summary>
	/// Binds the OK buttons of both panels to OnClickClose and the raid panel's button to
	/// OnClickRaid. It then looks up the two panels and builds fixed slot arrays of sizes 3, 2 and
	/// 1 from child names.
	/// </summary>
	void Reset()
	{
		Transform tfBtn = null;
		tfBtn = WidgetUtil.FindTransform(cachedTransform, "null/Null_pattern_00/btnOK");
		RegisterEventTrigger.ClearAndSetClick(tfBtn.gameObject, new EventDelegate(OnClickClose));

		tfBtn = WidgetUtil.FindTransform(cachedTransform, "null/Null_pattern_01/btnOK");
		RegisterEventTrigger.ClearAndSetClick(tfBtn.gameObject, new EventDelegate(OnClickClose));

		tfBtn = WidgetUtil.FindTransform(cachedTransform, "null/Null_pattern_01/btnRaid");
		RegisterEventTrigger.ClearAndSetClick(tfBtn.gameObject, new EventDelegate(OnClickRaid));

		_goNullNormal = WidgetUtil.FindChildGameObject(cachedGameObject, "Null_pattern_00");
		_goNullRaid = WidgetUtil.FindChildGameObject(cachedGameObject, "Null_pattern_01");

		_goNullArr3 = new GameObject[3];
		_goNullArr3[0] = WidgetUtil.FindChildGameObject(cachedGameObject, "null_cond3_0");
		_goNullArr3[1] = WidgetUtil.FindChildGameObject(cachedGameObject, "null_cond3_1");
		_goNullArr3[2] = WidgetUtil.FindChildGameObject(cachedGameObject, "null_cond3_2");

		_goNullArr2 = new GameObject[2];
		_goNullArr2[0] = WidgetUtil.FindChildGameObject(cachedGameObject, "null_cond2_0");
		_goNullArr2[1] = WidgetUtil.FindChildGameObject(cachedGameObject, "null_cond2_1");

		_goNullSingle = new GameObject[1];
		_goNullSingle[0] = WidgetUtil.FindChildGameObject(cachedGameObject, "null_cond1_0");

		GameObject go_raid = WidgetUtil.FindChildGameObject(cachedGameObject, "null_condition");
		_texCtrRaidBanner = WidgetUtil.FindChildByPath<TextureController>(go_raid.transform, "Texture");
		_labelConditioinRaid = WidgetUtil.FindChildByPath<UILabel>(go_raid.transform, "Label_condition");
	}
}
