/*
 * A checkbox group for the job filter. Initialize labels each button, gives it the matching icon
 * sprite and makes this GameObject its owner. DirectSelect then sets each value on or off by
 * whether it is in the given list, and clicks toggle values through ProcessOnClickElementBtn.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RaidBookSortUnitFilterJob : RaidBookSortUnitBase<PanelSortRaidBook.FilterJob, RaidBookFilterJobBtn>, IRaidBookSortMessageTarget
{
	private static readonly string[] labels = new string[] { "アタッカー", "ライダー", "シューター" };
	/// <summary>
	/// This is indexed like labels: entry i is the icon sprite for button i.
	/// </summary>
	private static readonly string[] spriteNames = new string[] { "com_icon_job_00_00", "com_icon_job_01_00", "com_icon_job_02_00" }; // job 00 01 02

	public void Initialize(System.Collections.Generic.List<PanelSortRaidBook.FilterJob> initialParams)
	{
		base.Initialize(UnitType.CheckBox);

		for (int i = 0; i < (int)PanelSortRaidBook.FilterJob.Max; i++)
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
	public void DirectSelect(System.Collections.Generic.List<PanelSortRaidBook.FilterJob> selects)
	{
		for (int i = 0; i < (int)PanelSortRaidBook.FilterJob.Max; i++)
		{
			var attr = (PanelSortRaidBook.FilterJob)i;
			var flag = (selects.IndexOf(attr) >= 0);

			DirectSelectCheckBox(attr, flag);
		}
	}

	// RaidBookSortBtnBase
	public void ProcessOnClickElementBtn(int index)
	{
		Select((PanelSortRaidBook.FilterJob)index);
	}
}
