/*
 * Shows a notice window with a comment and an icon from the stir-up info for the current great
 * battle and battle level. It appears only when the last response reports a level above the
 * previous maximum. When it is not shown, Show calls End at once, so the registered finished
 * callback still runs.
 */
using System;

using UnityEngine;

public class GreatBattleRewardFeedView : BaseObject
{
  [SerializeField]
  private UILabel _textView;
  [SerializeField]
  private UITexture _iconView;
  [SerializeField]
  private Animation _animation;
  private Action _callback;

  public void Show()
  {
    GreatBattle.MasterData.Setting.StirUpInfo stirUpInfo = DataManager.greatBattle.GetStirUpInfo(GreatBattle.MetaDataManager.GetInstance().GetCurrentGreatBattleId(), GreatBattle.MetaDataManager.GetInstance().lastResponse.battle_lv_current);
    // If the stir-up info is missing, the window is skipped instead of showing empty content.
    if (!this.IsShowCondition() || stirUpInfo == null)
    {
      this.End();
    }
    else
    {
      this._textView.text = stirUpInfo.comment;
      this.SetTexture(stirUpInfo);
      this._animation.PlayQueued("gbt_notice_window");
      this.gameObject.SetActive(true);
    }
  }

  public void Hide()
  {
    this.gameObject.SetActive(false);
  }

  public void RegisterFinishedCallback(Action callback)
  {
    this._callback = callback;
  }

  public void End()
  {
    if (this._callback == null)
      return;
    this._callback();
  }

  /// <summary>
  /// Either level at the INVALID_BATTLE_LEVEL value blocks the notice. Example: a previous max of
  /// 12 with current 13 shows it; 13 and 13 does not.
  /// </summary>
  private bool IsShowCondition()
  {
    int battleLvMaxBefore = GreatBattle.MetaDataManager.GetInstance().lastResponse.battle_lv_max_before;
    int battleLvCurrent = GreatBattle.MetaDataManager.GetInstance().lastResponse.battle_lv_current;
    if (battleLvMaxBefore == GreatBattle.MetaDataManager.INVALID_BATTLE_LEVEL || battleLvCurrent == GreatBattle.MetaDataManager.INVALID_BATTLE_LEVEL)
      return false;
    return battleLvCurrent > battleLvMaxBefore;
  }

  /// <summary>
  /// Builds an ItemDetail from the info's id and type, resolves its asset bundle name through
  /// ItemDetailParam, and puts the resulting material and texture on the icon.
  /// </summary>
  private void SetTexture(GreatBattle.MasterData.Setting.StirUpInfo info)
  {
    if (info == null)
    {
      this.SetEmptyTexture();
    }
    else
    {
      ItemDetail itemDetail = new ItemDetail();
      itemDetail.id = info.id;
      // An empty type string leaves the icon unchanged.
      if (info.type.Length == 0)
        return;
      itemDetail.type = ItemDetail.ToTreasureKind(info.type);
      ItemDetailParam itemDetailParam = new ItemDetailParam();
      itemDetailParam.Refresh(itemDetail);
      Texture mainTexture;
      Material material;
      TextureManager.GetMaterialOrTexture(itemDetailParam._assetbundleName, out material, out mainTexture);
      this._iconView.mainTexture = mainTexture;
      this._iconView.material = material;
    }
  }

  private void SetEmptyTexture()
  {
    this._iconView.mainTexture = (Texture) null;
  }
}
