/// <summary>
/// Shows a weapon list in an endless grid that recycles a fixed pool of element widgets. Awake
/// builds the pool and hooks the grid's item callback. Refresh stores the list and sets the item
/// count. The grid then calls back with a pool slot and a list index, and that element is filled
/// from the list.
/// </summary>
public class OptionWeaponScrollView : BaseObject
{
	[UnityEngine.SerializeField] private UIScrollView _scrollview = null;
	[UnityEngine.SerializeField] private UIEndlessGrid _uiGrid = null;

	System.Collections.Generic.List<DispOwnedWeapon> _infoList = null;

	public struct InitDesc
	{
		public System.Action<DispOwnedWeapon> _onClickElem;
		public System.Action _onClickSort;
	}

	private InitDesc _initdesc = new InitDesc();

	private const int kMaxElemHol = 7;
	private const int kMaxElemVer = 5;

	System.Collections.Generic.List<OptionWeaponElem> _elemList = new System.Collections.Generic.List<OptionWeaponElem>();

	public void Init(InitDesc desc)
	{
		_initdesc = desc;
	}

	public void Refresh(System.Collections.Generic.List<DispOwnedWeapon> list)
	{
		if (list == null) { return; }

		_infoList = list;

		WidgetUtil.ResetScrollViewToZero(_scrollview);
		if (_uiGrid != null)
		{
			_uiGrid.totalElem = list.Count;
			_uiGrid.SortAlphabetically();
		}
	}

	private void Awake()
	{
		_scrollview = GetComponent<UIScrollView>();
		_uiGrid = GetComponentInChildren<UIEndlessGrid>();
		
		if (_uiGrid != null)
		{
			_uiGrid.maxElemHol = kMaxElemHol;
			// 7 columns times 5 rows gives a pool of 35 elements, named 00 to 34 below. The zero
			// padding keeps text order equal to index order, so 09 comes before 10.
			int numElem = (_uiGrid.maxElemHol * kMaxElemVer);

			_uiGrid.onInitializeItem = OnRefreshCallback;

			UnityEngine.Transform t = _uiGrid.GetComponent<UnityEngine.Transform>();
			for (int i = 0; i < numElem; ++i)
			{
				OptionWeaponElem elem = WidgetUtil.Create<OptionWeaponElem>(OptionWeaponElem.kResPath);
				WidgetUtil.Parent(elem.cachedTransform, t, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);
				elem.name = i.ToString("D2");
				elem.Init(OnClickElem);
				_elemList.Add(elem);
			}

		}
	}

	private void OnRefreshCallback(UnityEngine.GameObject go, int wrapIdx, int realIdx)
	{
		OptionWeaponElem elem = _elemList[wrapIdx];

		if (_infoList == null) { return; }
		// An index outside the list leaves the pooled element showing whatever it last held.
		if ((realIdx < 0) || (_infoList.Count <= realIdx)) { return; }

		DispOwnedWeapon diInfo = _infoList[realIdx];

		elem.Refresh(diInfo);
	}

	private void OnClickElem(DispOwnedWeapon diInfo)
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

		if (_initdesc._onClickElem != null)
		{
			_initdesc._onClickElem(diInfo);
		}
	}
}
