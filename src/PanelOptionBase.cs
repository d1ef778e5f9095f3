/// <summary>
/// Base for option panels. A panel counts as exited when either the shared exit button or its own
/// background was clicked, and ResetClickExit clears both flags. Every method except OnClickBG goes
/// through OptionCommonInterface.instance, so that object must exist.
/// </summary>
public class PanelOptionBase : BaseObject
{
	private bool _onClickBG;

	protected bool IsClickExit()
	{
		return OptionCommonInterface.instance._onClickExit || _onClickBG;
	}

	protected void ResetClickExit()
	{
		OptionCommonInterface.instance._onClickExit = false;
		_onClickBG = false;
	}

	public void setPanelCommonHeaderTitle(string title)
	{
		PanelCommonHeader header = OptionCommonInterface.instance.GetHeader();
		header.SetTitle(title);
	}

	public void OnClickBG()
	{
		_onClickBG = true;
	}
}
