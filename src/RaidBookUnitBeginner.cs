/*
 * Fills a grid with raid-book content. AddPicture adds one tutorial image and resizes the grid
 * cells to it, and AddBanner instantiates and initializes a short-size banner prefab.
 * GridReposition arranges the children after they are added, and SetTitle writes the heading
 * label.
 */
using System.Collections.Generic;
using UnityEngine;

public class RaidBookUnitBeginner : BaseObject
{
	private enum Type{
		Banner,
		Tutorial
	}
	private const string kPanelBannerPath				= "2D_WC/Prefab/Map/RaidBook/Panel_RaidBook_Banner";

	// Serializable
	[SerializeField]
	private UIGrid _grid;

	[SerializeField]
	private UILabel _labelDate;

	[SerializeField]
	private GameObject _prefabTutorialPicture;

	// 生成したバナーへの参照リスト
	private List<GameObject> _bannerObjects;

	private void Awake()
	{
		_bannerObjects = new List<GameObject>();
	}

	public void AddPicture()
	{
		// 作る
		var picture = GameObjectExtensions.InstantiateChild(_grid.gameObject, _prefabTutorialPicture, "00");

		var tex = picture.GetComponent<UITexture>();

		// その場合、参考絵のサイズを他に反映
		var trans = _grid.transform;
		// The grid switches to one item per line, with cells sized to the picture's texture, so
		// AddPicture should come before GridReposition.
		trans.localPosition = new Vector3(398f, -360f, 0);
		_grid.maxPerLine = 1;
		_grid.cellHeight = tex.height;
		_grid.cellWidth = tex.width;

		// Loading starts through TextureManager, then the controller waits for the texture and
		// sets it on the picture.
		var imgName = "pic_raid";
		TextureManager.LoadRaidBookTexture(imgName);

		var tc = picture.GetComponent<TextureController>();
		tc.LoadWaitAndSet(imgName);
	}

	public void AddBanner(string name, DispRaidBookBannerInfo info)
	{
		var prefab = LoadUtil.ResourcesLoad(kPanelBannerPath) as GameObject;
		var panel = GameObjectExtensions.InstantiateChild(_grid.gameObject, prefab, name);
		var banner = panel.GetComponent<RaidBookBanner>();
		// 初期化は自動でしてくれない様子
		banner.Initialize(info, RaidBookBanner.Type.ShortSize);

		_bannerObjects.Add(panel);
	}

	public void GridReposition()
	{
		// あとはリポジション
		_grid.Reposition();
	}

	public void SetTitle(string title)
	{
		_labelDate.text = title;
	}
}
