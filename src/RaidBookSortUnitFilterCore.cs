/*
 * A checkbox group for the core filter, set up like the other filter units: labelled buttons owned
 * by this GameObject, then on or off from the initial list. It adds a LoadIconTexture step that
 * loads a core texture for each labelled button and sets it as that button's icon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class RaidBookSortUnitFilterCore : RaidBookSortUnitBase<PanelSortRaidBook.FilterCore, RaidBookFilterCoreBtn>, IRaidBookSortMessageTarget
{
	private static readonly string[] labels = new string[] { "戦士", "騎馬", "弓砲","襲来","祝祭","喚起","輝石", "英雄" };
	/// <summary>
	/// This runs parallel to labels: entry i is the core id used to build button i's texture file
	/// name.
	/// </summary>
	private static readonly int[] coreIds = new int[] { 10, 20, 30, 40, 50, 60, 70, 9999 };

	public void Initialize(List<PanelSortRaidBook.FilterCore> initialParams)
	{
		base.Initialize(UnitType.CheckBox);

		for (int i = 0; i < (int)PanelSortRaidBook.FilterCore.Max; i++)
		{
			if ((i < labels.Length) && (i < _nullButton.Length))
			{
				_nullButton[i].SetInfo(cachedGameObject, i, labels[i], false);
			}
		}

		DirectSelect(initialParams);
	}

	// 外部指示
	public void DirectSelect(List<PanelSortRaidBook.FilterCore> selects)
	{
		for (int i = 0; i < (int)PanelSortRaidBook.FilterCore.Max; i++)
		{
			var attr = (PanelSortRaidBook.FilterCore)i;
			var flag = (selects.IndexOf(attr) >= 0);

			DirectSelectCheckBox(attr, flag);
		}
	}

	public void LoadIconTexture()
	{
		for (int i = 0; i < (int)PanelSortRaidBook.FilterCore.Max; i++)
		{
			if ((i < labels.Length) && (i < _nullButton.Length))
			{
				var fileName = string.Empty;
				// The last serialized button takes the small-size file name and the rest take the
				// regular one; with eight buttons, index 7 maps id 9999 through
				// GetCoreSmallFileName.
				if (i == (_nullButton.Length - 1))
				{
					fileName = TextureManager.GetCoreSmallFileName(coreIds[i]);
				}
				else
				{
					fileName = TextureManager.GetCoreFileName(coreIds[i]);
				}
				TextureManager.LoadCoreTexture(fileName);
				_nullButton[i].SetIcon(fileName);
			}
		}
	}

	// RaidBookSortBtnBase
	public void ProcessOnClickElementBtn(int index)
	{
		Select((PanelSortRaidBook.FilterCore) index);
	}
}
