/*
 * Dialog for choosing among one to three offered abilities. In SelectConfirm mode clicks toggle a
 * selection set, and OK hands back the sorted indexes. In DeleteConfirm mode a single click
 * reports that index at once and closes the dialog. Show must be called before Update or any
 * click, because it sets the mode, callback and count. When a player is given, the dialog also
 * labels a fourth button and can preselect every ability on the goal square.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GreatBattleItemSelectDialog : BaseObject
{
    public const string kResPath = "2D_WC/Prefab/GreatBattle/GreatBattle_Item_Menu";
    private Type _type;

    [SerializeField]
    private UnityEngine.GameObject _labelInfoA = null;
    [SerializeField]
    private UnityEngine.GameObject _labelInfoB = null;

    [SerializeField]
    private UnityEngine.GameObject _nullAbility1 = null;
    [SerializeField]
    private UnityEngine.GameObject _nullAbility2 = null;
    [SerializeField]
    private UnityEngine.GameObject _nullAbility3 = null;

    [SerializeField]
    private UILabel[] _labelButton1 = null;
    [SerializeField]
    private UILabel[] _labelButton2 = null;
    [SerializeField]
    private UILabel[] _labelButton3 = null;
    [SerializeField]
    private UILabel _labelButton4 = null;
    [SerializeField]
    private UILabel _labelSelectCount = null;

    [SerializeField]
    private UnityEngine.GameObject _nullButtonA = null;
    [SerializeField]
    private UnityEngine.GameObject _nullButtonB = null;

    [SerializeField]
    private UIButton _buttonOK = null;

    [SerializeField]
    private UISprite[] _sprButton1 = null;
    [SerializeField]
    private UISprite[] _sprButton2 = null;
    [SerializeField]
    private UISprite[] _sprButton3 = null;

    /// <summary>
    /// Receives the chosen indexes. A fourth-button click passes -1.
    /// </summary>
    private System.Action<int[]> _onClickCallback = null;

    /// <summary>
    /// Holds the selected button indexes, each at most once, because clicks toggle membership.
    /// </summary>
    private List<int> _selectIndexes = new List<int>();

    public enum Type
    {
        SelectConfirm,
        DeleteConfirm,
    }
	
	/// <summary>
	/// Equals the number of offered abilities; it chooses the button group and is the denominator
	/// of the count label.
	/// </summary>
	int _maxCount;

    public void Show(System.Action<int[]> callback, Type type, int[] abilityIds, GreatBattle.Player player = null)
    {
        _type = type;
        _onClickCallback = callback;

		_maxCount = abilityIds.Length;
		
		switch(type)
		{
        case Type.SelectConfirm:
            _labelInfoA.SetActive(true);
            _nullButtonA.SetActive(true);
            _labelSelectCount.gameObject.SetActive(true);
            break;
        case Type.DeleteConfirm:
            _labelInfoB.SetActive(true);
            _nullButtonB.SetActive(true);
            break;
		}

		// Only counts 1 to 3 enable a button group; any other length leaves every group hidden.
		switch(_maxCount)
		{
		case 1:
			_nullAbility1.SetActive(true);
			SetButtonText(abilityIds, _labelButton1);
			break;
		
		case 2:
			_nullAbility2.SetActive(true);
			SetButtonText(abilityIds, _labelButton2);
			break;
		
		case 3:
			_nullAbility3.SetActive(true);
			SetButtonText(abilityIds, _labelButton3);
			break;
		}

		// The fourth button is named after the ability whose id is the value of the event on the
		// player's previous square.
		if(player != null)
		{
			var eventData = DataManager.greatBattle.GetEvent(player.square.prevEventId);
			if( eventData != null)
			{
				var abilityData = DataManager.ability.GetAbility(eventData.value);
				if( abilityData != null)
				{
	    		    _labelButton4.text = abilityData.name;
				}
			}

			// On the goal square every offered ability starts selected. A discard (DeleteConfirm)
			// is left to the player.
			if(player.square.IsGoal() && _type == Type.SelectConfirm)
			{
				for(int i = 0; i < abilityIds.Length; i++)
				{
					OnClickImpl(i);
				}
			}
		}
		
		
    }

	/// <summary>
	/// Requires at least as many labels as ids; an id with no ability data leaves its label
	/// unchanged.
	/// </summary>
	void SetButtonText(int[] abilityIds, UILabel[] labelButtons)
	{
		for(int i = 0; i < abilityIds.Length; i++)
		{
		    var abilityData = DataManager.ability.GetAbility(abilityIds[i]);
		    if(abilityData != null)
		    {
    		    labelButtons[i].text = abilityData.name;
    		}
		}
	}

    void Update()
    {
        switch (_type)
        {
        case Type.SelectConfirm:
            // Shown only in SelectConfirm mode; for example, two selected out of three reads 2/3.
            _labelSelectCount.text = "選択中のアビリティ " + _selectIndexes.Count + "/" + _maxCount;
            break;
        }
    }

    public void OnClickButton1()
    {
        OnClickImpl(0);
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
    }

    public void OnClickButton2()
    {
        OnClickImpl(1);
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
    }

    public void OnClickButton3()
    {
        OnClickImpl(2);
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
    }
	
    public void OnClickButton4()
    {
        // Uses -1 so that the fourth button is told apart from the three ability buttons.
        OnClickImpl(-1);
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
    }

    public void OnClickCancel()
    {
        this.OnClickDecideImpl(false);
        Sound.SE.PlaySE("SE_CANCEL");
    }

    public void OnClickOK()
    {
        this.OnClickDecideImpl(true);
        Sound.SE.PlaySE("SE_FIX");
    }

    void OnClickImpl(int idx)
    {
        // In delete mode the first click decides: the callback receives that single index and the
        // dialog is destroyed.
        if (_type == Type.DeleteConfirm)
        {
            if (_onClickCallback != null)
            {
                _onClickCallback(new int[] { idx });
            }

            GameObject.Destroy(cachedGameObject);
            return;
        }

        // Setting

        bool isSelect = false;

        // A second click on the same index deselects it.
        if (_selectIndexes.Contains(idx))
        {
            _selectIndexes.Remove(idx);
        }
        else
        {
            isSelect = true;
            _selectIndexes.Add(idx);
        }

        // Only indexes 0 to 2 change button sprites; -1 changes the selection but no sprite.
        switch (idx)
        {
            case 0:
                foreach (var s in _sprButton1)
                {
                    s.spriteName = GetButtonSprite(isSelect);
                }
                break;

            case 1:
                foreach (var s in _sprButton2)
                {
                    s.spriteName = GetButtonSprite(isSelect);
                }
                break;

            case 2:
                foreach (var s in _sprButton3)
                {
                    s.spriteName = GetButtonSprite(isSelect);
                }
                break;
        }
    }

    /// <summary>
    /// Only SelectConfirm reacts. OK reports the selection and leaves the dialog open, while Cancel
    /// destroys it without calling back. In DeleteConfirm mode both buttons do nothing.
    /// </summary>
    void OnClickDecideImpl(bool isOK)
    {
        if (_type == Type.SelectConfirm)
        {
            if (isOK)
            {
				// Sorting makes the order independent of click order; clicking 2, then the fourth
				// button, then 0 yields [-1, 0, 2].
				_selectIndexes.Sort();
				
                if (_onClickCallback != null)
                {
                    _onClickCallback(_selectIndexes.ToArray());
                }
            }
            else
            {
                GameObject.Destroy(cachedGameObject);
            }
        }
    }
    
    string GetButtonSprite(bool on)
    {
        return (on) ? "sort_btn_yellow" : "sort_btn_gray";
    }
}
