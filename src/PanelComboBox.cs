/*
 * A drop-down selector whose current choice lives only in the label text. Initialize rebuilds one
 * ComboBoxItem per name under the grid and shows the first name. Items call OnSelect, which copies
 * their text into the label and toggles the list closed. GetSelect maps the label text back to its
 * index in the names list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelComboBox : MonoBehaviour
{
	public UIGrid _grid;
	public UILabel _label;
	public GameObject _nullCategory;
	public GameObject _block;
	private List<string> _names;
	private List<ComboBoxItem> _items = new List<ComboBoxItem>();

	private void Awake()
	{
	}

	/// <summary>
	/// DestroyImmediate removes the old items within this frame, so Reposition lays out only the
	/// new ones. names must hold at least one entry because names[0] is read.
	/// </summary>
	public void Initialize(List<string> names)
	{
		foreach (ComboBoxItem current in _items)
		{
			UnityEngine.Object.DestroyImmediate(current.gameObject);
		}
		_items.Clear();
		foreach (string current2 in names)
		{
			GameObject gameObject = NGUITools.AddChild(_grid.gameObject, Resources.Load("2D_WC/Prefab/Common/ComboBoxItem") as GameObject);
			ComboBoxItem component = gameObject.GetComponent<ComboBoxItem>();
			component.Initialize(this, current2);
			_items.Add(component);
		}
		_label.text = names[0];
		_names = names;
		_grid.Reposition();
	}

	/// <summary>
	/// Linear search that returns the first match when names repeat. Text that is not found also
	/// returns 0, which is the same as the first item.
	/// </summary>
	public int GetSelect()
	{
		int num = 0;
		foreach (string current in _names)
		{
			if (_label.text == current)
			{
				return num;
			}
			num++;
		}
		return 0;
	}

	public void SetSelect(int index)
	{
		_label.text = _names[index];
	}

	/// <summary>
	/// Does not check the text against _names; unmatched text makes GetSelect return 0.
	/// </summary>
	public void SetSelect(string text)
	{
		_label.text = text;
	}

	/// <summary>
	/// The list and its input blocker are toggled together from the list's current active state.
	/// </summary>
	private void OnShowList()
	{
		bool flag = !_nullCategory.activeSelf;
		_nullCategory.SetActive(flag);
		_block.SetActive(flag);
	}

	/// <summary>
	/// Called by an item: it shows that item's text and closes the list.
	/// </summary>
	public void OnSelect(ComboBoxItem item)
	{
		_label.text = item._label.text;
		OnShowList();
	}

	private void OnDismiss()
	{
		OnShowList();
	}
}
