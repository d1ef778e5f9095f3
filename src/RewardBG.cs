using UnityEngine;

/// <summary>
/// Switches between background textures.
/// </summary>
public class RewardBG : MonoBehaviour {

	public enum BGType
	{
		Main,
		Party,
	}

	[SerializeField]
	private UITexture[] _bgArr;

	/// <summary>
	/// Enables only the texture whose index equals the enum value (Main 0, Party 1) and disables
	/// the rest.
	/// </summary>
	public void SwitchBG(BGType e)
	{
		if(_bgArr == null)
		{
			return;
		}

		for(int i = 0 ; i < _bgArr.Length ; i++)
		{
			UITexture	tex = _bgArr[i];
			WidgetUtil.SafeEnableWidget(tex, i == (int)e);
		}
	}

	void Reset()
	{
		_bgArr = GetComponentsInChildren<UITexture>();
	}
}
