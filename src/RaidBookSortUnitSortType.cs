/*
 * A radio group that chooses the sort key. Initialize creates the buttons unselected and then
 * selects the initial value, and clicks switch the single selection through the base radio logic.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RaidBookSortUnitSortType : RaidBookSortUnitBase<PanelSortRaidBook.SortType, RaidBookSortTypeBtn>, IRaidBookSortMessageTarget
{
	private static readonly string[] labels = new string[] { "新着順", "開催日時順", "入手数順" };

	public void Initialize(PanelSortRaidBook.SortType initialParam)
	{
		base.Initialize(UnitType.Radio);

		for (int i = 0; i < (int)PanelSortRaidBook.SortType.Max; i++)
		{
			if ((i < labels.Length) && (i < _nullButton.Length))
			{
				_nullButton[i].SetInfo(cachedGameObject, i, labels[i], false);
			}
		}

		DirectSelect(initialParam);
	}

	// 外部指示
	public void DirectSelect(PanelSortRaidBook.SortType select)
	{
		// A value that is already selected leaves every button as it is, because SelectRadio acts
		// only on new values.
		Select(select);
	}

	// RaidBookSortBtnBase
	public void ProcessOnClickElementBtn(int index)
	{
		Select((PanelSortRaidBook.SortType) index);
	}
}
