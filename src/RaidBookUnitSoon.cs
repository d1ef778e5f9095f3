/*
 * Works like the beginner unit but with full-size banners. AddBanner instantiates and initializes
 * each banner in the grid, GridReposition lays them out, and SetDate fills the date label.
 */
using System.Collections.Generic;
using UnityEngine;

public class RaidBookUnitSoon : BaseObject
{
	private const string kPanelBannerPath				= "2D_WC/Prefab/Map/RaidBook/Panel_RaidBook_Banner";

	// Serializable
	[SerializeField]
	private UIGrid _grid;

	[SerializeField]
	private UILabel _labelDate;

	// 生成したバナーへの参照リスト
	private List<GameObject> _bannerObjects;

	private void Awake()
	{
		_bannerObjects = new List<GameObject>();
	}

	public void AddBanner(string name, DispRaidBookBannerInfo info)
	{
		var prefab = LoadUtil.ResourcesLoad(kPanelBannerPath) as GameObject;
		var panel = GameObjectExtensions.InstantiateChild(_grid.gameObject, prefab, name);
		var banner = panel.GetComponent<RaidBookBanner>();
		banner.Initialize(info, RaidBookBanner.Type.FullSize);

		_bannerObjects.Add(panel);
	}

	public void GridReposition()
	{
		_grid.Reposition();
	}

	public void SetDate(int day, int month)
	{
		// The month comes first: SetDate(5, 12) shows 12月5日.
		_labelDate.text = month.ToString() + "月" + day.ToString() + "日";
	}
}
