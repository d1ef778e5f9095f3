/*
 * A radio group that chooses ascending or descending order. Initialize sets up both buttons
 * unselected, then selects the initial value, and later clicks replace the selection through
 * Select.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RaidBookSortUnitSortOrder : RaidBookSortUnitBase<PanelSortRaidBook.SortOrder, RaidBookSortOrderBtn>, IRaidBookSortMessageTarget
{
	private static readonly string[] labels = new string[] { "昇順", "降順" };

	public void Initialize(PanelSortRaidBook.SortOrder initialParam)
	{
		base.Initialize(UnitType.Radio);

		for (int i = 0; i < (int)PanelSortRaidBook.SortOrder.Max; i++)
		{
			if ((i < labels.Length) && (i < _nullButton.Length))
			{
				_nullButton[i].SetInfo(cachedGameObject, i, labels[i], false);
			}
		}

		DirectSelect(initialParam);
	}

	// 外部指示
	public void DirectSelect(PanelSortRaidBook.SortOrder select)
	{
		// The base radio logic ignores a value that is already selected, so calling this again
		// with the current order changes nothing.
		Select(select);
	}

	// RaidBookSortBtnBase
	public void ProcessOnClickElementBtn(int index)
	{
		Select((PanelSortRaidBook.SortOrder) index);
	}
}
