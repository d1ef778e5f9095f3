/// <summary>
/// Base for result-screen phases: holds the shared Result model and relays screen taps to
/// subclasses.
/// </summary>
public class SeqGreatBattleResultPhase : BaseObject
{
	private GreatBattle.Result _model = new GreatBattle.Result();

	public void SetModel(GreatBattle.Result model)
	{
		_model = model;
	}

	protected GreatBattle.Result GetModel()
	{
		return _model;
	}

    //タップイベントの中継
    public virtual void OnScreenClicked() {}
}
