/*
 * A checkbox group for the weapon filter. Initialize labels the buttons, makes this GameObject
 * their owner and applies the initial list through DirectSelect, and clicks toggle values through
 * ProcessOnClickElementBtn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class RaidBookSortUnitFilterWeapon : RaidBookSortUnitBase<PanelSortRaidBook.FilterWeapon, RaidBookFilterWeaponBtn>, IRaidBookSortMessageTarget
{
	private static readonly string[] labels = new string[] { "刀剣", "斧鎚", "槍", "薙刀", "弓", "砲" };

	public void Initialize(System.Collections.Generic.List<PanelSortRaidBook.FilterWeapon> initialParams)
	{
		base.Initialize(UnitType.CheckBox);

		for (int i = 0; i < (int)PanelSortRaidBook.FilterWeapon.Max; i++)
		{
			// Only indices covered by both the six labels and the serialized buttons are set up,
			// and each of those buttons reports its clicks back to this GameObject.
			if ((i < labels.Length) && (i < _nullButton.Length))
			{
				_nullButton[i].SetInfo(cachedGameObject, i, labels[i], false);
			}
		}

		DirectSelect(initialParams);
	}

	// 外部指示
	public void DirectSelect(System.Collections.Generic.List<PanelSortRaidBook.FilterWeapon> selects)
	{
		for (int i = 0; i < (int)PanelSortRaidBook.FilterWeapon.Max; i++)
		{
			var attr = (PanelSortRaidBook.FilterWeapon)i;
			var flag = (selects.IndexOf(attr) >= 0);

			DirectSelectCheckBox(attr, flag);
		}
	}

	// RaidBookSortBtnBase
	public void ProcessOnClickElementBtn(int index)
	{
		Select((PanelSortRaidBook.FilterWeapon) index);
	}
}
