using GreatBattle;

public class SeqGreatBattleResult : BaseObject
{
    /// <summary>
    /// The scene's result screens in the order they are shown (the treasures, then the user's
    /// result); each one reports its end through the model.
    /// </summary>
    [UnityEngine.SerializeField] private SeqGreatBattleResultPhase[] _phases;

    private Result _model = new Result();
    private int _current = -1;

    void Start()
    {
        // The model's end request brings the run's earnings. The screen goes on whether the end
        // request succeeds or fails; a failure's dialog leaves for the title.
        _model.OnPhaseFinished += NextPhase;
        _model.Initialize(() => {
            SequenceManager.FinishTransition();
            NextPhase();
        }, false);
    }

    private void NextPhase()
    {
        if (_current >= 0) {
            _phases[_current].gameObject.SetActive(false);
        }
        if (++_current < _phases.Length) {
            _phases[_current].SetModel(_model);
            _phases[_current].gameObject.SetActive(true);
            return;
        }

        // Must be set before the sequence change so the map opens in board-game mode.
        SeqMap._currentMapType = MapType.GreatBattle;
        SequenceManager.ChangeSequence("Map");
    }

    /// <summary>
    /// A tap on the screen goes to the screen being shown.
    /// </summary>
    public void OnScreenClicked()
    {
        if (_current >= 0 && _current < _phases.Length) {
            _phases[_current].OnScreenClicked();
        }
    }
}
