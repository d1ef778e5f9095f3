/*
 * Shared behaviour of the sort and filter buttons. A subclass's SetInfo passes the owner, the
 * handler name and three sprite names to Initialize; selection swaps the on and off sprites; a
 * click is sent to the owner by SendMessage with the button itself as the argument. NotChange
 * locks a button until the next Initialize.
 */
using UnityEngine;

public class PartySortBtnBase : MonoBehaviour
{
	public UIEventTrigger _evTrigger;
	public Collider _collider;
	public UILabel _btnTxt;
	public UISprite _sprite;

	private GameObject _owner;
	private bool _bToggle;
	private string _funcStr;
	private string _spriteOn;
	private string _spriteOff;
	private string _spriteNone;

	private bool _notChange;
	private bool _bSelected;
	private int _btnIdx;

	public bool IsSelected { get { return _bSelected; } set {_bSelected = value;} }
	public int BtnIdx { get { return _btnIdx; } set { _btnIdx = value; } }

	void Awake()
	{
		_evTrigger.onClick.Add(new EventDelegate(EventClickBtn));
	}

	/// <summary>
	/// Clears the lock and the selection and enables the collider again, so a button locked by
	/// NotChange becomes usable.
	/// </summary>
	protected void Initialize(GameObject owner, bool IsToggle, string funcStr, string spriteOn, string spriteOff, string spriteNone)
	{
		_owner = owner;
		_bToggle = IsToggle;
		_funcStr = funcStr;
		_spriteOn = spriteOn;
		_spriteOff = spriteOff;
		_spriteNone = spriteNone;

		_notChange = false;
		_bSelected = false;

		_collider.enabled = true;
	}

	/// ボタンの選択状態切り替え
	public void ChangeSelected(bool flag)
	{
		// Ignored while the button is locked by NotChange.
		if (!_notChange)
		{
			_bSelected = flag;
			_sprite.spriteName = (_bSelected) ? _spriteOn : _spriteOff;
		}
	}
	/// 反応しなくする
	public void NotChange(bool selected)
	{
		// Locks the button with a fixed state: clicks are blocked, and an unselected button shows
		// the void sprite.
		_bSelected = selected;
		_notChange = true;
		_collider.enabled = false;

		if (!selected)
		{
			_sprite.spriteName = _spriteNone;
		}
	}

	private void EventClickBtn()
	{
		if (_owner != null && _funcStr != null)
		{
			// Non-toggle buttons report a click only when not already selected, so pressing the
			// active sort choice does nothing; toggle buttons report every click.
			if (_bToggle || !_bSelected)
			{
				if (!_notChange)
				{
					Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
					_owner.SendMessage(_funcStr, this);
				}
			}
		}
	}

}
