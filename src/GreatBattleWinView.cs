/*
 * On Start, fills the pre- and post-battle level labels from the battle bridge and the last
 * response. It shows the max marker only when the current level equals the chosen difficulty's
 * battle_lv_max. It shows the ability object when the level-up special ability count is above
 * zero. Both objects are optional and are skipped when unassigned.
 */
using UnityEngine;

public class GreatBattleWinView : BaseObject
{
  [SerializeField]
  private UILabel _textLevelPre;
  [SerializeField]
  private UILabel _textLevelPost;
  [SerializeField]
  private UILabel _textLevelPostEffect;
  [SerializeField]
  private GameObject _objLevelMax;
  [SerializeField]
  private GameObject _objAbility;

  private void Start()
  {
    this._textLevelPre.text = GreatBattle.BattleManagerBridge.GetInstance().GetPreBattleLevel().ToString();
    this._textLevelPost.text = GreatBattle.MetaDataManager.GetInstance().lastResponse.battle_lv_current.ToString();
    this._textLevelPostEffect.text = GreatBattle.MetaDataManager.GetInstance().lastResponse.battle_lv_current.ToString();
    if ((UnityEngine.Object) this._objLevelMax != (UnityEngine.Object) null)
    {
      GreatBattle.MetaDataManager.ResponseData lastResponse = GreatBattle.MetaDataManager.GetInstance().lastResponse;
      GreatBattle.MasterData.Setting setting = DataManager.greatBattle.GetSetting(lastResponse.greatbattle_id);
      // difficulty_current is used directly as an index into the setting's difficulty_list.
      GreatBattle.MasterData.Difficulty difficulty = setting.difficulty_list[lastResponse.difficulty_current];
      this._objLevelMax.SetActive(lastResponse.battle_lv_current == difficulty.battle_lv_max);
    }
    if (!((UnityEngine.Object) this._objAbility != (UnityEngine.Object) null))
      return;
    this._objAbility.SetActive(GreatBattle.ViewManager.GetInstance().GetBattleLevelUpSpecialAbilityCount() > 0);
  }
}
