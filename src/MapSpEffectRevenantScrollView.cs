/*
 * Builds the scrollable list for a set of special effects. Each entry gets a row instantiated from
 * the plain or the ability prefab, which is parented under the table, named by its index and
 * filled; the table is then laid out and the view scrolled back to the start.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapSpEffectRevenantScrollView : BaseObject
{
	[SerializeField]
	private UIScrollView _scrollview;

	[SerializeField]
	private UITable _table;

	[SerializeField]
	private Transform _trTable;

	private List<battleSpecialEffect> _diList;

	private List<MapSpEffectRevenantElem> _elemList = new List<MapSpEffectRevenantElem>();

	public void Create(List<battleSpecialEffect> diList)
	{
		_diList = diList;
		Object prefabNormal = WidgetUtil.ResLoad("2D_WC/Prefab/Common/SpEffectListItem");
		Object prefabAbility = WidgetUtil.ResLoad("2D_WC/Prefab/Common/SpEffectListItem02");
		_elemList.Clear();
		for (int i = 0; i < diList.Count; i++)
		{
			battleSpecialEffect spEffect = diList[i];
			Object prefab = spEffect.IsActiveAbility() ? prefabAbility : prefabNormal;
			GameObject gameObject = (GameObject)Object.Instantiate(prefab);
			// The scale is saved before parenting and restored afterwards, so the row keeps its
			// prefab scale under the table.
			Vector3 localScale = gameObject.transform.localScale;
			MapSpEffectRevenantElem component = gameObject.GetComponent<MapSpEffectRevenantElem>();
			WidgetUtil.Parent(component.GetComponent<Transform>(), _trTable);
			component.transform.localScale = localScale;
			// Zero-padded names such as 002 keep the rows in list order if the table sorts its
			// children by name.
			component.name = $"{i:D3}";
			MapSpEffectRevenantElem.InitDesc initdesc = default(MapSpEffectRevenantElem.InitDesc);
			initdesc._index = i;
			component.Init(initdesc);
			component.Refresh(spEffect);
			_elemList.Add(component);
		}
		// Reposition lays out the new rows before ResetPosition, so the view is reset against the
		// final content bounds.
		_table.Reposition();
		_scrollview.ResetPosition();
	}

	private void Reset()
	{
		_scrollview = GetComponent<UIScrollView>();
		_table = GetComponentInChildren<UITable>();
		_trTable = cachedTransform.FindChild("Table");
	}
}
