/*
 * Asks whether to resume a great battle. Awake hides the dialog and clears its fields. Show
 * activates it, loads the difficulty icon, fills the level, the tier background, the max marker
 * and the dice count, and stores the callback. Yes and No each play a sound and pass true or false
 * to that callback. The dialog never hides itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelGreatBattleResumption : BaseObject {
	public const string kResPath = "2D_WC/Prefab/Map/GreatBattle/GreatBattle_Dialog_Resumption";

	[SerializeField]
	private UITexture _texDifficulty;

	[SerializeField]
	private UILabel _labelLevel;

	[SerializeField]
	private UISprite _sprLevelBg;

	[SerializeField]
	private GameObject _objMax;

	[SerializeField]
	private UILabel _labelDiceNumber;

	private Action<bool> _onClickCallback;

	#region MonoBehaviour
	private void Awake() {
		cachedGameObject.SetActive(false);

		_labelLevel.text = string.Empty;
		_objMax.SetActive(false);
		_labelDiceNumber.text = string.Empty;
	}

	private void Start() {
	}

	private void Update() {
	}
	#endregion

	#region Method
	public void Show(int difficulty, int battleLevel, int battleLevelMax, int diceNum, Action<bool> callback) {
		cachedGameObject.SetActive(true);
		string filename = TextureManager.GetGreatBattleDifficultyIconFileName(difficulty);
		TextureManager.LoadQuestTexture(filename);
		var iconCtrl = _texDifficulty.cachedGameObject.GetComponent<TextureController>();
		iconCtrl.LoadWaitAndSet(filename);

		_labelLevel.text = battleLevel.ToString();
		SetColorBase(battleLevel);
		// The max marker shows only when the level equals the max exactly. A level above the max
		// leaves it hidden.
		_objMax.SetActive(battleLevel == battleLevelMax);
		_labelDiceNumber.text = diceNum.ToString();

		_onClickCallback = callback;
	}

	/// <summary>
	/// Uses the same tier bounds as GreatBattleDifficultElem's Silver and Gold constants (20 and
	/// 50), written here as literals.
	/// </summary>
	private void SetColorBase(int battleLevel){
		var colorList = new Dictionary<string,string>(){
			{"none","gbt_panel_level_GR_00"},
			{"copper","gbt_panel_level_CO_00"},
			{"silver","gbt_panel_level_SI_00"},
			{"gold","gbt_panel_level_GO_00"}
		};
		if(battleLevel == 0) _sprLevelBg.spriteName = colorList["none"];
		else if(0<battleLevel && battleLevel <= 20) _sprLevelBg.spriteName = colorList["copper"];
		else if(20<battleLevel && battleLevel <= 50) _sprLevelBg.spriteName = colorList["silver"];
		else if(50<battleLevel) _sprLevelBg.spriteName = colorList["gold"];
	}
	#endregion

	#region UIEvent
	public void OnClickYes() {
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		OnClickImpl(true);
	}

	public void OnClickNo() {
		Sound.SE.PlaySE("SE_CANCEL");
		OnClickImpl(false);
	}

	/// <summary>
	/// Does nothing when Show has not stored a callback.
	/// </summary>
	private void OnClickImpl(bool flag) {
		if (_onClickCallback != null) {
			_onClickCallback(flag);
		}
	}
	#endregion

}
