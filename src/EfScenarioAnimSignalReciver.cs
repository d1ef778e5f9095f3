/*
 * Maps step keys onto the scenario clear animations. OnPlayStoryClear takes a key string and calls
 * the matching play method, and each play method starts one or more Animation components when they
 * are assigned. _mode picks the left or right variant for the story list clip and for the extended
 * line. SeqEffectScenarioClear sets _mode on the object that carries its main animation, before
 * that animation plays. The next game step also refreshes the shared next game panel from the
 * current main quest progress.
 */
using UnityEngine;

public class EfScenarioAnimSignalReciver : MonoBehaviour {

    public enum Mode {
        L,
        R,
    }
    /// <summary>
    /// Left or right side; only the story list step and the extend line step read it.
    /// </summary>
    public Mode _mode;

    // 共通ストーリー演出
    [SerializeField]
    private SeqEffectScenarioClear _seqEffect;
    [SerializeField]
    private Animation _animCtrStoryList;    //!< ストーリー演出
    [SerializeField]
    private Animation _animCtrClearedElem;  //!< 選択したクエスト発光演出
    [SerializeField]
    private Animation _animCtrClear;        //!< ストーリークリア演出
    [SerializeField]
    private Animation _animCtrNextGame;     //!< ネクストゲーム演出
    [SerializeField]
    private Animation _animCtrExtendLineL;  //!< ネクストストーリーまで伸びる第2エレメント演出
    [SerializeField]
    private Animation _animCtrExtendLineR;  //!< ネクストストーリーまで伸びる第2エレメント演出
    [SerializeField]
    private Animation _animCtrNextElem;     //!< ネクストエレメント発光演出
    [SerializeField]
    private Animation _animCtrHelo;
    [SerializeField]
    private Animation _animCtrEraElem;      //!< 昔話修復演出時代エレメント演出

    [SerializeField]
    private Animation _animCtrRepairHistory;

    /// <summary>
    /// The numbered keys run the story clear steps; the RH keys 5_switch and 6_nextgame run the era
    /// element and the next game steps. Both next game keys end in the same refresh. Any other key,
    /// null included, falls to default and does nothing.
    /// </summary>
    public void OnPlayStoryClear(string param) {
        switch (param) {
            case "1_bringinStoryList":
                OnPlay1_BringinStoryList();
                break;
            case "2_flashClearedElem":
                OnPlay2And3_FlashClearedElem();
                break;
            case "5_nextgame":
                OnPlay5_NextGame();
                break;
            case "6_extendLine":
                OnPlay6_ExtendLineToElem();
                break;
            case "7_flashNextElem":
                OnPlay7And8_FlashNextElem();
                break;

            case "5_switch":
                OnPlayRH5_Switch();
                break;
            case "6_nextgame":
                OnPlayRH6_NextGame();
                break;

            default:
                break;
        }
    }

    [HideInInspector]
    private void OnPlay1_BringinStoryList() {
        if (_animCtrStoryList != null) {
            // Plays a named clip rather than the default one, so this Animation must hold both
            // EfScClear_elemLine_L and EfScClear_elemLine_R.
            string animName = _mode == Mode.L ? "EfScClear_elemLine_L" : "EfScClear_elemLine_R";
            _animCtrStoryList.Play(animName);
        }
    }
    private void OnPlay2And3_FlashClearedElem() {
        if (_animCtrClearedElem) {
            _animCtrClearedElem.Play();
        }
        if (_animCtrHelo != null) {
            _animCtrHelo.Play();
        }
    }
    private void OnPlay4_Clear() {
        if (_animCtrClear) {
            _animCtrClear.Play();
        }
    }
    private void OnPlay5_NextGame() {
        if (_animCtrNextGame) {
            _animCtrNextGame.Play();
        }
        // Needs the EfScenarioCommonInterface singleton to exist when this step fires.
        var commonInterface = SingletonMonoBehaviour<EfScenarioCommonInterface>.Instance;
        var nextGame = commonInterface.GetNextGame();
        var quest = DataManager.quest;
        if (quest.DoExistMainQuest()) {
            // Passing -1 as the quest id makes EfScenarioNextGame.Refresh skip its last-quest
            // check. A notice chosen during the earlier refresh with the cleared quest id
            // therefore stays, and only the name source changes. When no main quest exists, the
            // panel keeps its earlier content.
            nextGame.Refresh(quest.GetMainQuestProgressInfo(), -1);
        }
    }
    private void OnPlay6_ExtendLineToElem() {
        // Only one of the two line animations plays, chosen by _mode.
        if (_mode == Mode.L) {
            if (_animCtrExtendLineL) {
                _animCtrExtendLineL.Play();
            }
        } else {
            if (_animCtrExtendLineR) {
                _animCtrExtendLineR.Play();
            }
        }
    }
    private void OnPlay7And8_FlashNextElem() {
        if (_animCtrNextElem) {
            _animCtrNextElem.Play();
        }
        if (_animCtrHelo != null) {
            _animCtrHelo.Play();
        }
    }

    private void OnPlayRH1_BringinStoryList() {
        OnPlay1_BringinStoryList();
    }
    private void OnPlayRH2And3_FlashClearedElem() {
        OnPlay2And3_FlashClearedElem();
    }
    private void OnPlayRH4_Clear() {
        OnPlay4_Clear();
    }
    /// <summary>
    /// Runs for the 5_switch key; it is the only step that starts the era element animation.
    /// </summary>
    private void OnPlayRH5_Switch() {
        if (_animCtrEraElem) {
            _animCtrEraElem.Play();
        }
    }
    private void OnPlayRH6_NextGame() {
        OnPlay5_NextGame();
    }
    private void OnPlayRH7_RepairFinish() {
        if (_animCtrRepairHistory) {
            _animCtrRepairHistory.Play();
        }
    }
    
}
