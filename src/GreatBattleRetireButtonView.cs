/*
 * Handles the great battle retire button. Update polls the player's retireEnabled each frame and
 * greys the button out or back in only when that flag and _isGrayedOut disagree. OnClick opens a
 * menu dialog whose callback either closes it, or hides it behind a yes/no confirmation that
 * suspends play and returns to the map, or retires. Declining a confirmation shows the menu again.
 */
using UnityEngine;
using GreatBattle;

/// <summary>
/// 大決戦の撤退ボタン
/// </summary>
public class GreatBattleRetireButtonView : BaseObject 
{
    Player _player;
    NGUIButtonColorRecursive _buttonColorRecursive;
    bool _isGrayedOut;

    public void Initialize(Player player)
    {
        _player = player;
    }

    void Start()
    {
        // The colour component is looked up once; if none exists, GrayOut and UnGrayOut return
        // early, _isGrayedOut never changes, and Update calls one of them again every frame.
        _buttonColorRecursive = gameObject.GetComponentInChildren<NGUIButtonColorRecursive>();
    }

    void Update()
    {
        if (!_player.retireEnabled && !_isGrayedOut)
            GrayOut();
        else if (_player.retireEnabled && _isGrayedOut)
            UnGrayOut();
    }

    public void OnClick()
    {
        // Clicks are ignored while retiring is disabled, even before Update has greyed the button.
        if (!_player.retireEnabled)
            return;

        var mm = MetaDataManager.GetInstance();
        var eventId = mm.GetCurrentGreatBattleId();
        // Level, dice count and token are read once here and passed to Show after the callback.
        var playerLv = mm.lastResponse.battle_lv_current;
        var counter = mm.GetDiceCount(eventId);
        var token = mm.GetToken();

        // The callback closures capture this local, so every branch acts on the same dialog
        // instance.
        GreatBattleDialogMenu dialog = null;

        dialog = WidgetUtil.Create<GreatBattleDialogMenu>("2D_WC/Prefab/GreatBattle/GreatBattle_Dialog_Menu");
        dialog.Show(
            (int idx) =>
            {
                switch (idx)
                {
                    // Cancel and any unlisted index only destroy the menu.
                    case (int)GreatBattleDialogMenu.MenuCommand.Cancel:
                        {
                            WcUtil.SafeDestroyGameObject(ref dialog);
                            break;
                        }
                    case (int)GreatBattleDialogMenu.MenuCommand.Break:
                        {
                            // The menu is hidden rather than destroyed, so declining the
                            // confirmation can show it again.
                            dialog.cachedGameObject.SetActive(false);
                            InfoWindow.Show(new InfoWindow.InitParam
                            {
                                type = PanelCommonDialog.TitleType.None,
                                message = "大決戦を中断します。よろしいですか？\n現在の位置から再開できます。",
                                okButton = "はい",
                                cancelButton = "いいえ",
                                callback = (ret) =>
                                {
                                    if (ret)
                                    {
                                        // On confirmation the menu is destroyed first, then the
                                        // player suspends, the map type is set to GreatBattle and
                                        // the sequence changes to Map.
                                        WcUtil.SafeDestroyGameObject(ref dialog);
                                        _player.Suspend();
                                        SeqMap._currentMapType = MapType.GreatBattle;
                                        SequenceManager.ChangeSequence("Map");
                                    }
                                    else
                                    {
                                        dialog.cachedGameObject.SetActive(true);
                                    }
                                },
                            });
                            break;
                        }
                    case (int)GreatBattleDialogMenu.MenuCommand.Retire:
                        {
                            dialog.cachedGameObject.SetActive(false);
                            InfoWindow.Show(new InfoWindow.InitParam
                            {
                                type = PanelCommonDialog.TitleType.None,
                                message = "ここで終了します。よろしいですか？\n次回プレイ時には、マップの最初から\nスタートします。",
                                okButton = "はい",
                                cancelButton = "いいえ",
                                callback = (ret) =>
                                {
                                    if (ret)
                                    {
                                        WcUtil.SafeDestroyGameObject(ref dialog);
                                        // Unlike Break, this branch changes no sequence here; it
                                        // only destroys the menu and calls Retire.
                                        _player.Retire();
                                    }
                                    else
                                    {
                                        dialog.cachedGameObject.SetActive(true);
                                    }
                                },
                            });
                            break;
                        }
                    default:
                        {
                            WcUtil.SafeDestroyGameObject(ref dialog);
                            break;
                        }
                }
            },
            playerLv,
            counter,
            token
        );

        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
    }

    public void GrayOut()
    {
        if (_buttonColorRecursive == null)
            return;

        // The component is disabled as well as put in the Disabled state; UnGrayOut reverses both
        // steps.
        _buttonColorRecursive.enabled = false;
        _buttonColorRecursive.SetState(UIButtonColor.State.Disabled, false);
        _isGrayedOut = true;
    }

    public void UnGrayOut()
    {
        if (_buttonColorRecursive == null)
            return;

        _buttonColorRecursive.enabled = true;
        _buttonColorRecursive.SetState(UIButtonColor.State.Normal, false);
        _isGrayedOut = false;
    }
}
