/*
 * Unity panel that shows a weapon's details in a child window created on demand, and wires the two
 * buttons to click handlers in Awake. Initialize must run before SetInfo, which builds the window
 * once and then reuses it.
 */
using UnityEngine;

public class PanelMakeResult : MonoBehaviour
{
	public GameObject _btnRemake;
	public GameObject _btnEquip;
	public GameObject _nullWeaponWindow;

	private PartyManager _partyManager;
	private GameObject _owner;
	private PanelWeaponWindow _weaponWindow;
	private WeaponInfo _weaponInfo;

	private void Awake ()
	{
		RegisterEventTrigger.SetClick(_btnRemake, new EventDelegate(EventClickRemake));
		RegisterEventTrigger.SetClick(_btnEquip, new EventDelegate(EventClickEquip));
	}

	// Use this for initialization
	public void Initialize (PartyManager partyManager, GameObject owner)
	{
		_partyManager = partyManager;
		_owner = owner;
		// Clearing the reference makes the next SetInfo create a new window under
		// _nullWeaponWindow; any window made earlier stays where it is.
		_weaponWindow = null;
	}

	public void SetInfo(WeaponInfo info)
	{
		_weaponInfo = info;

		// The window is built only on the first SetInfo after Initialize, so later calls only
		// refresh its contents.
		if (null == _weaponWindow){
			var obj = NGUITools.AddChild(_nullWeaponWindow, LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/Panel_WeaponWindow") as GameObject) ;
			obj.name = "WeaponWindow";
			_weaponWindow = obj.GetComponent<PanelWeaponWindow>();
			_weaponWindow.Initialize(this.gameObject);
		}

		_weaponWindow.gameObject.SetActive(true);

		_weaponWindow.SetInfo(info);
	}
	
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	}

	void EventClickRemake()
	{
	}

	void EventClickEquip()
	{
		//「装備する」ボタン.
	}
}
