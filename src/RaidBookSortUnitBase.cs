/*
 * Tracks which enum values are selected in a button group, where each value's integer is its index
 * into _nullButton. Subclasses call Initialize to choose radio or checkbox behaviour. Select then
 * replaces or toggles the selection and updates the matching buttons' sprites.
 * DirectSelectCheckBox forces one value's state, and GetSelects returns a copy sorted by integer
 * value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RaidBookSortUnitBase<T,V> : BaseObject where T : struct where V : RaidBookSortBtnBase
{
	private List<T> _selects = new List<T>();
	[SerializeField]
	protected V[] _nullButton;

	public enum UnitType
	{
		Radio,
		CheckBox,
	}
	// あくまでもタイプ分けと初期化
	private UnitType _unitType;
	public virtual void Initialize(UnitType unitType)
	{
		_unitType = unitType;
	}

	public void Select(T elem)
	{
		switch (_unitType)
		{
			case UnitType.Radio:
				SelectRadio(elem);
				break;
			case UnitType.CheckBox:
				SelectCheckBox(elem);
				break;
		}
	}

	// 1個だけ選択可能なパターン(並び順など)
	private void SelectRadio(T elem)
	{
		var index = _selects.IndexOf(elem);

		// Selecting the value already chosen does nothing, so clicking cannot empty a radio group;
		// with 1 selected, Select(0) turns button 0 on and 1 off and leaves [0].
		if (index < 0)
		{
			// Unboxing to int works only when T's underlying type is int; any other struct throws
			// InvalidCastException.
			var intElem = (int)(object)elem;
			for (int i = 0; i < _nullButton.Length; i++)
			{
				if (i == intElem)
				{
					_nullButton[i].ChangeSelected(true);
				}
				else
				{
					_nullButton[i].ChangeSelected(false);
				}
			}

			_selects.Clear();
			_selects.Add(elem);
		}
	}

	// チェックボックスを選択するのに伴って
	// 配列Aにあったらremove、無かったらaddAddすることで
	// 配列Aに含まれるものをすべてチェック状態にする
	private void SelectCheckBox(T elem)
	{
		var index = _selects.IndexOf(elem);

		if (index < 0)
		{
			var intElem = (int)(object)elem;
			// The enum value indexes _nullButton directly, so a value at or above the array length
			// throws.
			_nullButton[intElem].ChangeSelected(true);
			_selects.Add(elem);
		}
		else
		{
			var intValElem = (int)(object)_selects[index];
			_nullButton[intValElem].ChangeSelected(false);
			_selects.RemoveAt(index);
		}
	}

	// チェックボックス以外に指定された状態に変更
	public void DirectSelectCheckBox(T elem, bool flag)
	{
		var intElem = (int)(object)elem;
		_nullButton[intElem].ChangeSelected(flag);
		if(flag)
		{
			var index = _selects.IndexOf(elem);
			if (index < 0)
			{
				_selects.Add(elem);
			}
		}
		else
		{
			var index = _selects.IndexOf(elem);
			if (index >= 0)
			{
				_selects.RemoveAt(index);
			}
		}
	}


	// idx順に並べて返す
	public List<T> GetSelects()
	{
		List<T> ret = new List<T>();
		ret.AddRange(_selects);

		// T型ソート
		ret.Sort(
			(x, y) =>
			{
				var intX = (int)(object)x;
				var intY = (int)(object)y;
				// This sorts ascending, so [2, 0] becomes [0, 2].
				return intX - intY;
			}
		);

		return ret;
	}
}
