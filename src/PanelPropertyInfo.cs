/*
 * Fills four labels with the player's money, card count, cube total and gacha points from
 * DataManager at Start; call SetInfo again to refresh them.
 */
using UnityEngine;

public class PanelPropertyInfo : MonoBehaviour {
	public UILabel _moneyLabel = null;
	public UILabel _cardLabel  = null;
	public UILabel _cubeLabel  = null;
	public UILabel _coinLabel  = null;
	
	// Use this for initialization
	void Start () {
		SetInfo();
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void SetInfo(){
		_moneyLabel.text = DataManager.user.player.money.ToString() + " G";
		_cardLabel.text  = DataManager.user.player.card.Length.ToString() + " 枚";
		_cubeLabel.text  = DataManager.user.player.ECubeTotal.ToString() + " 個";
		_coinLabel.text  = DataManager.user.player.gachaPt.ToString() + " 個";
	}
}
