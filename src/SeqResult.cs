/*
 * Runs the battle result step: Start creates the result panel under _nullResult and passes it the
 * battle earnings, and Update waits for the panel to finish. At that point it picks the next
 * sequence once. It goes to Reward if a newly gained character card is found among earned cards or
 * card-type treasures, otherwise to Event when an ending drama is pending, otherwise to the next
 * tutorial step during a tutorial, otherwise to Map. Afterwards the earnings' chara field is
 * cleared.
 */
using UnityEngine;

public class SeqResult : MonoBehaviour
{
    public GameObject _nullResult;

    private PanelResult _result;
    private bool isDone = false;

    void Start()
    {
        // Always false here, so the panel is set up without a deck bet.
        bool isDeckBet = false;

        GameObject result = NGUITools.AddChild( _nullResult, Resources.Load("2D_WC/Prefab/BattleResult/Panel_Result") as GameObject );
        _result = result.GetComponent<PanelResult>();

        _result.SetResult( DataManager.battle.earning, isDeckBet );
    }

    void Update()
    {
        if (isDone)
        {
            return;
        }

        if (_result.IsDone())
        {
            // Set first so later frames return early and the next sequence is requested only once.
            isDone = true;//1回以上実行されないようにする。

            bool newCardExist = false;
            if (DataManager.battle.earning != null)
            {
                if (DataManager.battle.earning.card != null)
                {
                    foreach (CardInfo card in DataManager.battle.earning.card)
                    {
                        if (card != null && card.is_new && card.type == CardType.Chara)
                        {
                            newCardExist = true;
                        }
                    }
                }

                if (DataManager.battle.earning.treasure != null)
                {
                    foreach (ItemDetail item in DataManager.battle.earning.treasure)
                    {
                        if (item != null && item.IsCardType)
                        {
                            // Treasure items are resolved to cards through SeqReward.GetNewCard;
                            // an item that yields no card is skipped.
                            CardInfo card = SeqReward.GetNewCard(item.id);
                            if (card != null && card.is_new && card.type == CardType.Chara)
                            {
                                newCardExist = true;
                            }
                        }
                    }
                }
            }

            // 不要かもしれないけどとりあえずStop入れておく
            Sound.BGM.Stop();
            // Only the Reward branch leaves SeqReward's new-card list uncleared, so the cards are
            // still listed when that sequence starts.
            if (newCardExist)
            {
                // ご褒美(カード獲得への表示)へ移動
                SequenceManager.ChangeSequence("Reward");
            }
            else if (DataManager.hasEndingDrama)
            {
                // チュートリアルED演出へ移動
                SeqReward.ClearNewCardList();
                SequenceManager.ChangeSequence("Event");
            }
            else if (SequenceManager.IsTutorial())
            {
                SeqReward.ClearNewCardList();
                TutorialManager.NextTutorialSequence();
            }
            else
            {
                SeqReward.ClearNewCardList();

                SequenceManager.ChangeSequence("Map");
            }

            if (DataManager.battle != null && DataManager.battle.earning != null)
            {
                DataManager.battle.earning.chara = null;
            }
        }
    }
}
