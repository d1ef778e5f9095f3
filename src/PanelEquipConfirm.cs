/*
 * Confirmation panel for weapon changes, in two layouts: choosing which equipped weapon becomes
 * the primary one, and putting a new weapon into a slot that may be empty or occupied. Both paths
 * switch the old and new info blocks, alert, warning and arrow on or off, then fill
 * PanelWeaponWindow instances. Those windows are created on first use from the prefab loaded in
 * Awake. The chosen slot is stored so that Yes can send it to the owner; No sends a cancel
 * message.
 */
using UnityEngine;

public class PanelEquipConfirm : MonoBehaviour
{
	public GameObject _oldWeaponInfo;
	public GameObject _newWeaponInfo;
	public GameObject _nullNewWeaponWindow;
	public GameObject _nullOldWeaponWindow;
	public GameObject _objAlert;
	public GameObject _objWarning;
	public GameObject _objArrow;
	public GameObject _btnYes;
	public GameObject _btnNo;

	public Transform  _transRight;
	public Transform  _transCenter;

	public UILabel _confirmTxt;
	public UILabel _alertTxt;
	public UILabel _equipTxt;
	public UILabel _reserveTxt;

	private GameObject _owner;
	private GameObject _objPrefab;
	private PanelWeaponWindow _oldWeaponWindow;
	private PanelWeaponWindow _newWeaponWindow;
	/// <summary>
	/// Slot number stored by either layout and sent with the OK message.
	/// </summary>
	private int _primarySlot;
	private bool _bSlotBlank;

	void Awake()
	{
		RegisterEventTrigger.SetClick(_btnYes, new EventDelegate(EventClickYes));
		RegisterEventTrigger.SetClick(_btnNo, new EventDelegate(EventClickNo));

		_objPrefab = LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/Panel_WeaponWindow") as GameObject;
	}

	/// <summary>
	/// Clearing the window references makes the next fill create new windows under the
	/// placeholders.
	/// </summary>
	public void Initialize(GameObject owner)
	{
		_owner = owner;
		_oldWeaponWindow = null;
		_newWeaponWindow = null;
	}
	
	/// <summary>
	/// Both weapons must be present, otherwise the panel is left unchanged. The display names come
	/// from the weapon table, looked up by wid.
	/// </summary>
	public void ChangePrimary(CardInfo.WeaponData newData, CardInfo.WeaponData oldData, int newPrimarySlot)
	{
		// メインにする武器がなければ
		if(newData == null) {
			return;
		}
		if(oldData == null) {
			return;
		}
		
		_primarySlot = newPrimarySlot;
		
		weaponParameter oldParam = DataManager.weapon.get(oldData.wid);
		weaponParameter newParam = DataManager.weapon.get(newData.wid);
		
		_oldWeaponInfo.SetActive(true);
		_newWeaponInfo.SetActive(true);
		// Re-parents the new info to the right anchor and zeroes its position; this undoes the
		// centred placement that EquipWeapon uses for an empty slot.
		_newWeaponInfo.gameObject.transform.parent	= _transRight;
		_newWeaponInfo.gameObject.transform.localPosition = Vector3.zero;
		
		_objAlert.SetActive(false);
		_objWarning.SetActive(false);
		
		_objArrow.SetActive(true);
		_equipTxt.text = "メイン武器に";
		_reserveTxt.text = "予備に";
		_reserveTxt.gameObject.SetActive(true);
		
		_confirmTxt.text = "メイン武器を " + oldParam.name + " から " + newParam.name + " に変更します。\nよろしいですか？";
		
		SetOldWeaponInfo(oldData);
		SetNewWeaponInfo(newData);
	}

	public void EquipWeapon(WeaponInfo newInfo, CardInfo.WeaponData oldData, int primarySlot)
	{
		// 武器がなければ
		if(newInfo == null) {
			return;
		}

		_bSlotBlank = false;

		// 空き枠判定
		if(oldData == null || oldData.wid <= 0) {
			_bSlotBlank = true;
		}

		_primarySlot = primarySlot;
		
		_newWeaponInfo.SetActive(true);
		
		_objWarning.SetActive(true);

		_equipTxt.text = "セットする武器";
		_reserveTxt.gameObject.SetActive(false);
		
		SetNewWeaponInfo(newInfo);

		// 武器が空き枠の場合は、完全に空っぽの状態に表示する
		if(!_bSlotBlank) {
			_oldWeaponInfo.SetActive(true);
			_objAlert.SetActive(true);
			_objArrow.SetActive(true);
			_alertTxt.text = "現在、この枠にセットされている武器は破棄されます。\n一度セットした武器は、取り外すことができません。";

			SetOldWeaponInfo(oldData);

			_newWeaponInfo.gameObject.transform.parent	= _transRight;
			_newWeaponInfo.gameObject.transform.localPosition = Vector3.zero;
			
		} else {
			_oldWeaponInfo.SetActive(false);
			_objAlert.SetActive(true);
			_objArrow.SetActive(false);
			_alertTxt.text = "一度セットした武器は、取り外すことができません。";
			
			_newWeaponInfo.gameObject.transform.parent	= _transCenter;
			_newWeaponInfo.gameObject.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Creates the window the first time it is needed and reuses it on later calls.
	/// </summary>
	private void SetOldWeaponInfo(CardInfo.WeaponData data)
	{
		if(_oldWeaponWindow == null) {
			GameObject obj = NGUITools.AddChild(_nullOldWeaponWindow, _objPrefab);
			obj.name = "Old_WeaponWindow";
			_oldWeaponWindow = obj.GetComponent<PanelWeaponWindow>();
		}
		_oldWeaponWindow.gameObject.SetActive(true);
		_oldWeaponWindow.SetInfo(data);
	}

	private void SetNewWeaponInfo(CardInfo.WeaponData data)
	{
		if(_newWeaponWindow == null) {
			GameObject obj = NGUITools.AddChild(_nullNewWeaponWindow, _objPrefab);
			obj.name = "New_WeaponWindow";
			_newWeaponWindow = obj.GetComponent<PanelWeaponWindow>();
		}
		_newWeaponWindow.gameObject.SetActive(true);
		_newWeaponWindow.SetInfo(data);
	}

	/// <summary>
	/// Overload for a WeaponInfo, used by EquipWeapon; it shares the same cached window as the
	/// WeaponData overload.
	/// </summary>
	private void SetNewWeaponInfo(WeaponInfo info)
	{
		if(_newWeaponWindow == null) {
			GameObject obj = NGUITools.AddChild(_nullNewWeaponWindow, _objPrefab);
			obj.name = "New_WeaponWindow";
			_newWeaponWindow = obj.GetComponent<PanelWeaponWindow>();
		}
		_newWeaponWindow.gameObject.SetActive(true);
		_newWeaponWindow.SetInfo(info);
	}

	void EventClickYes()
	{
		// Unity's implicit bool conversion is false for a null or destroyed owner, so no message
		// is sent then.
		if(_owner) {
			_owner.SendMessage("RecvMsgWeaponChangeOk", _primarySlot);
		}
	}

	void EventClickNo()
	{
		if(_owner) {
			_owner.SendMessage("RecvMsgWeaponChangeCancel");
		}
	}

	/// <summary>
	/// Exposes the Yes button so other code can reference it directly.
	/// </summary>
	public GameObject GetConfirmOKBtn()
	{
		return _btnYes;
	}
}
