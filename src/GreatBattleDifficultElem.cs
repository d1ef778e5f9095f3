/*
 * Shows one difficulty row in the list. The owner must call SetData before Start runs, because
 * Start reads _info once to set the badges, the level display, the texts, the difficulty icon and
 * the colour base. Clicks report the row index to the registered callbacks. The main click is
 * ignored for a difficulty that isn't enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class GreatBattleDifficultElem : BaseObject {
	public const string kResPath = "2D_WC/Prefab/Map/GreatBattle/Panel_GbtElem";

	[SerializeField]
	GameObject _iconNew;

	[SerializeField]
	GameObject _iconClear;

	[SerializeField]
	GameObject _level01;

	[SerializeField]
	GameObject _level00;

	[SerializeField]
	GameObject _close;

	[SerializeField]
	GameObject _beltNowPlaying;

	[SerializeField]
	UILabel _questLevelNum;

	[SerializeField]
	UILabel _level;

	[SerializeField]
	GameObject _levelMax;

	[SerializeField]
	UILabel _condition;

	[SerializeField]
	TextureController _difficultyIcon;

	[SerializeField]
	UISprite _colorBase;

	int _index;

	System.Action<int> _onClicked;

	System.Action<int> _onInfoButtonClicked;

	GreatBattleBriefing.Info _info;

	/// <summary>
	/// Upper bounds of the colour tiers: 0 gives none, 1–20 copper, 21–50 silver, and above 50
	/// gold.
	/// </summary>
	public static readonly int Silver = 20;
	public static readonly int Gold = 50;

	void Start() {
		// The new badge needs !isPlaying and the now-playing belt needs isPlaying, so the two
		// never show together. A disabled row shows only the locked cover.
		_iconNew.SetActive(_info.isEnabled() && _info.isNew && !_info.isPlaying);
		_iconClear.SetActive(_info.isEnabled() && _info.isClear);
		_beltNowPlaying.SetActive(_info.isEnabled() && _info.isPlaying);
		_close.SetActive(!_info.isEnabled());

		// The level is shown only when it is positive and the row is either not new or is the one
		// being played.
		if (_info.battleLevel > 0 && (_info.isNew == false || _info.isPlaying == true)) {
			var maxBattleLevel = _info.isMaxBattleLevel();

			_level.text = _info.battleLevel.ToString();
			_level.gameObject.SetActive(true);
			_level01.SetActive(true);
			_level00.SetActive(false);
			_levelMax.SetActive(maxBattleLevel);
		} else {
			// This writes to the shared Info instance. Later readers, such as the colour base
			// below, see 0, which selects the "none" sprite.
			_info.battleLevel = 0;
			_level.gameObject.SetActive(false);
			_level01.SetActive(false);
			_level00.SetActive(true);
		}
		_condition.text = _info.conditionText;
		_questLevelNum.text = _info.requireText;
		SetDifficultyIcon ();
		SetColorBase (_info.battleLevel);
	}

	void Update() {
	}

	public void SetData(int index, GreatBattleBriefing.Info info) {
		_index = index;
		_info = info;
	}

	public void RegisterOnClickedCallback(System.Action<int> onClicked) {
		_onClicked = onClicked;
	}

	public void RegisterOnInfoButtonClickedCallback(System.Action<int> onInfoButtonClicked) {
		_onInfoButtonClicked = onInfoButtonClicked;
	}

	/// <summary>
	/// The index passed on is the one given to SetData, not the row's current position.
	/// </summary>
	public void OnClicked() {
		if (!_info.isEnabled()) {
			return;
		}

		if (_onClicked != null) {
			_onClicked(_index);
		}
	}

	public void OnInfoButtonClicked() {
		if (_onInfoButtonClicked != null) {
			_onInfoButtonClicked(_index);
		}
	}
	/// <summary>
	/// A negative battleLevel matches no branch, so the sprite keeps its current name.
	/// </summary>
	private void SetColorBase(int battleLevel){
		var colorList = new Dictionary<string,string>(){
			{"none","gbt_panel_level_GR_00"},
			{"copper","gbt_panel_level_CO_00"},
			{"silver","gbt_panel_level_SI_00"},
			{"gold","gbt_panel_level_GO_00"}
		};
		if(battleLevel == 0) _colorBase.spriteName = colorList["none"];
		else if(0<battleLevel && battleLevel <= Silver) _colorBase.spriteName = colorList["copper"];
		else if(Silver<battleLevel && battleLevel <= Gold) _colorBase.spriteName = colorList["silver"];
		else if(Gold<battleLevel) _colorBase.spriteName = colorList["gold"];
	}
	private void SetDifficultyIcon(){
		var iconList = new Dictionary<int,string>(){
			{0,"MAP_Gui_icon_gbt_01"},
			{1,"MAP_Gui_icon_gbt_02"},
			{2,"MAP_Gui_icon_gbt_03"},
			{3,"MAP_Gui_icon_gbt_04"},
			{4,"MAP_Gui_icon_gbt_05"}
		};
		// The Dictionary indexer throws KeyNotFoundException for any difficulty outside 0–4.
		string icon_name = iconList[_info.difficulty];
		TextureManager.LoadQuestTexture(icon_name);
		_difficultyIcon.LoadWaitAndSet (icon_name);
	}
}
