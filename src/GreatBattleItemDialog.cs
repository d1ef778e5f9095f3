/*
 * A confirmation dialog that shows one of four message and title pairs, chosen by Type, and
 * reports a yes or no answer through a bool callback. Show only activates objects, so any variant
 * already active in the prefab stays visible alongside the chosen one. Whichever button is
 * pressed, the callback runs and then the dialog destroys itself, so one Show yields one answer.
 */
using UnityEngine;

public class GreatBattleItemDialog
	: BaseObject
{
	public enum Type
	{
		SelectConfirm,
		RematchConfirm,
		DeleteConfirm,
		CheckItem,
	}

	public const string kResPath = "2D_WC/Prefab/GreatBattle/GreatBattle_Item_Dialog";

	[SerializeField] private GameObject _labelInfoA;
	[SerializeField] private GameObject _labelInfoB;
	[SerializeField] private GameObject _labelInfoC;
	[SerializeField] private GameObject _labelInfoD;

	[SerializeField] private GameObject _titleInfoA;
	[SerializeField] private GameObject _titleInfoB;
	[SerializeField] private GameObject _titleInfoC;
	[SerializeField] private GameObject _titleInfoD;

	[SerializeField] private UILabel _abilityList = null;

	[SerializeField] private GameObject _infoBottomD = null;

	[SerializeField] private GameObject _nullButtons;
	[SerializeField] private GameObject _nullButtonD;

	//--------------------------------------------------

	private System.Action<bool> _onClickCallback;

	/// <summary>
	/// ダイアログ表示.
	/// </summary>
	/// <param name="callback">コールバック.</param>
	/// <param name="type">ダイアログの種類.</param>
	/// <param name="skillTexts">所有アビリティ.</param>
	public void Show
	(
		System.Action<bool> callback,
		Type type,
		string skillTexts
	)
	{
		switch(type)
		{
			// The three confirm types share the _nullButtons group, while CheckItem shows its own
			// bottom info and the _nullButtonD group.
			case Type.SelectConfirm:
			{
				_labelInfoA.SetActive(true);
				_titleInfoA.SetActive(true);
				_nullButtons.SetActive(true);
			}
			break;
			case Type.RematchConfirm:
			{
				_labelInfoB.SetActive(true);
				_titleInfoB.SetActive(true);
				_nullButtons.SetActive(true);
			}
			break;
			case Type.DeleteConfirm:
			{
				_labelInfoC.SetActive(true);
				_titleInfoC.SetActive(true);
				_nullButtons.SetActive(true);
			}
			break;
			case Type.CheckItem:
			{
				_labelInfoD.SetActive(true);
				_titleInfoD.SetActive(true);
				_infoBottomD.SetActive(true);
				_nullButtonD.SetActive(true);
			}
			break;
		}

		_abilityList.text = skillTexts;

		_onClickCallback = callback;
	}
	
	public void OnClickCancel()
	{
		OnClickImpl(false);
		Sound.SE.PlaySE("SE_CANCEL");
	}

	public void OnClickOK()
	{
		OnClickImpl(true);
		Sound.SE.PlaySE("SE_FIX");
	}

	/// <summary>
	/// Close reports false just as Cancel does, so the callback cannot tell the two apart.
	/// </summary>
	public void OnClickClose()
	{
		OnClickImpl(false);
		Sound.SE.PlaySE("SE_CANCEL");
	}

	private void OnClickImpl(bool isOK) 
	{
		if (_onClickCallback != null) {
			_onClickCallback(isOK);			
		}
		GameObject.Destroy(cachedGameObject);
	}
}
