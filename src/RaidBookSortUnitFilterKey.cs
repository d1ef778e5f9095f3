/*
 * A checkbox group for the key filter. Each button is labelled, given a large item icon, then set
 * on or off from the initial list, and clicks toggle values through ProcessOnClickElementBtn.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RaidBookSortUnitFilterKey : RaidBookSortUnitBase<PanelSortRaidBook.FilterKey, RaidBookFilterKeyBtn>, IRaidBookSortMessageTarget
{
	private static readonly string[] labels = new string[] { "究極", "SSR", "SR" };
	/// <summary>
	/// These are built once by the static initializer, so ItemDetailParam must be usable when this
	/// class is first touched. The item codes run in reverse order: index 0 takes RAID_KEY_03 and
	/// index 2 takes RAID_KEY_01, matching the labels at the same positions.
	/// </summary>
	private static readonly string[] spriteNames =	new string[] { 
														ItemDetailParam.GetCategoryIconName(TreasureKind.item, ItemCode.RAID_KEY_03, ItemDetailParam.IconType.Large),
														ItemDetailParam.GetCategoryIconName(TreasureKind.item, ItemCode.RAID_KEY_02, ItemDetailParam.IconType.Large),
														ItemDetailParam.GetCategoryIconName(TreasureKind.item, ItemCode.RAID_KEY_01, ItemDetailParam.IconType.Large)
													};

	public void Initialize(System.Collections.Generic.List<PanelSortRaidBook.FilterKey> initialParams)
	{
		base.Initialize(UnitType.CheckBox);

		for (int i = 0; i < (int)PanelSortRaidBook.FilterKey.Max; i++)
		{
			if ((i < labels.Length) && (i < _nullButton.Length))
			{
				_nullButton[i].SetInfo(cachedGameObject, i, labels[i], false);
				_nullButton[i].SetIcon(spriteNames[i]);
			}
		}

		DirectSelect(initialParams);
	}

	// 外部指示
	public void DirectSelect(System.Collections.Generic.List<PanelSortRaidBook.FilterKey> selects)
	{
		for (int i = 0; i < (int)PanelSortRaidBook.FilterKey.Max; i++)
		{
			var attr = (PanelSortRaidBook.FilterKey)i;
			var flag = (selects.IndexOf(attr) >= 0);

			DirectSelectCheckBox(attr, flag);
		}
	}

	// RaidBookSortBtnBase
	public void ProcessOnClickElementBtn(int index)
	{
		Select((PanelSortRaidBook.FilterKey)index);
	}
}
