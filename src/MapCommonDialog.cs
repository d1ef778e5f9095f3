/*
 * Shows one of three ECube confirmation windows under this object, hides the others, and hands the
 * before and after values and the result callback to the window shown.
 */
using System;
using UnityEngine;

public class MapCommonDialog : BaseObject
{
	private enum Type
	{
		UseECube,
		BuyECube,
		ShortECube
	}

	public const string kResPath = "2D_WC/Prefab/Map/MapCommonDialog";

	/// <summary>
	/// Window roots indexed by Type, so PostWindow01 to PostWindow03 match UseECube, BuyECube and
	/// ShortECube in that order.
	/// </summary>
	[SerializeField]
	private GameObject[] _goNullArr;

	[SerializeField]
	private LotteryDialogLackOf _dialogUseECube;

	[SerializeField]
	private LotteryDialogLackOf _dialogBuyECube;

	[SerializeField]
	private LotteryDialogLackOf _dialogShortECube;

	public void ShowUseECube(int before, int after, Action<bool> onClick)
	{
		SetActiveOnly(Type.UseECube);
		// The bool cast uses Unity's object check, so a missing or destroyed window is skipped.
		if ((bool)_dialogUseECube)
		{
			_dialogUseECube.RefreshAndPlay(before, after, onClick);
		}
	}

	public void ShowBuyECube(int before, int after, Action<bool> onClick)
	{
		// Activates and plays the ShortECube window, PostWindow03.
		SetActiveOnly(Type.ShortECube);
		if ((bool)_dialogShortECube)
		{
			_dialogShortECube.RefreshAndPlay(before, after, onClick);
		}
	}

	private void SetActiveOnly(Type e)
	{
		int num = (int)e;
		for (int i = 0; i < _goNullArr.Length; i++)
		{
			WidgetUtil.SafeSetActive(_goNullArr[i], i == num);
		}
	}

	private void Reset()
	{
		_goNullArr = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			// D2 pads to two digits, so i = 0 gives "PostWindow01".
			string n = string.Format("PostWindow{0:D2}", i + 1);
			_goNullArr[i] = WidgetUtil.FindChildGameObject(base.cachedGameObject, n);
		}
		_dialogUseECube = WidgetUtil.FindChildByPath<LotteryDialogLackOf>(base.cachedTransform, "PostWindow01");
		_dialogBuyECube = WidgetUtil.FindChildByPath<LotteryDialogLackOf>(base.cachedTransform, "PostWindow02");
		_dialogShortECube = WidgetUtil.FindChildByPath<LotteryDialogLackOf>(base.cachedTransform, "PostWindow03");
	}
}
