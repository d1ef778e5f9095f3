/*
 * Posts the end of the board game on start and, once the response arrives, completes the
 * transition and returns to the map in GreatBattle mode.
 */
using System.Collections.Generic;
using GreatBattle;

public class SeqGreatBattleResult : BaseObject
{
    void Start()
    {
        DataManager.accessor.postGreatBattleEnd((DP_RESULT res, Dictionary<string, object> result) => {
            SequenceManager.FinishTransition();

            SeqMap._currentMapType = MapType.GreatBattle;
            SequenceManager.ChangeSequence("Map");
        });
    }
}
