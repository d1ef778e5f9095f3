/*
 * A checkbox group for the acquisition filter. Initialize labels each button, making this
 * GameObject its owner, then DirectSelect turns each value on or off to match the given list.
 * Button clicks come back through ProcessOnClickElementBtn and toggle that value in the base
 * selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RaidBookSortUnitFilterAcquisition : RaidBookSortUnitBase<PanelSortRaidBook.FilterAcquisition, RaidBookFilterAcquisitionBtn>, IRaidBookSortMessageTarget
{
	private static readonly string[] labels = new string[] { "未入手", "未COMPLETE", "COMPLETE"};

	public void Initialize(System.Collections.Generic.List<PanelSortRaidBook.FilterAcquisition> initialParams)
	{
		base.Initialize(UnitType.CheckBox);

		for (int i = 0; i < (int)PanelSortRaidBook.FilterAcquisition.Max; i++)
		{
			// Indices beyond either the label table or the serialized buttons are skipped, so this
			// loop's bound from Max cannot overrun either array.
			if ((i < labels.Length) && (i < _nullButton.Length))
			{
				_nullButton[i].SetInfo(cachedGameObject, i, labels[i], false);
			}
		}

		DirectSelect(initialParams);
	}

	// 外部指示
	public void DirectSelect(System.Collections.Generic.List<PanelSortRaidBook.FilterAcquisition> selects)
	{
		for (int i = 0; i < (int) PanelSortRaidBook.FilterAcquisition.Max; i++)
		{
			var attr = (PanelSortRaidBook.FilterAcquisition) i;
			var flag = (selects.IndexOf(attr) >= 0);

			DirectSelectCheckBox(attr, flag);
		}
	}

	// RaidBookSortBtnBase
	public void ProcessOnClickElementBtn(int index)
	{
		Select((PanelSortRaidBook.FilterAcquisition) index);
	}
}
