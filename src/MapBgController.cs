/*
 * Shows a background behind map detail screens. Switch loads the texture and tint for a Mode from
 * two parallel tables, while Show and Hide only toggle the panel's enabled flag.
 */
using UnityEngine;

public class MapBgController : BaseObject
{
	public enum Mode
	{
		Option,
		HeroDetail,
		LiveDetail
	}

	[SerializeField]
	private UIPanel _panelBg;

	[SerializeField]
	private UITexture _texture;

	private Mode _mode = Mode.HeroDetail;

	/// <summary>
	/// Indexed by (int)Mode, so entry order must match the enum; HeroDetail and LiveDetail share a
	/// texture and differ only in tint.
	/// </summary>
	private static readonly string[] s_respathArr = new string[3]
	{
		"2D_WC/Texture/BG/BG_COM_06",
		"2D_WC/Texture/BG/BG_COM_04",
		"2D_WC/Texture/BG/BG_COM_04"
	};

	/// <summary>
	/// Tints parallel to s_respathArr, indexed by the same Mode value.
	/// </summary>
	private static readonly Color[] resColorArr = new Color[3]
	{
		Color.white,
		MapUtil.GetFloatColor(0, 123, 0),
		MapUtil.GetFloatColor(255, 84, 0)
	};

	public void Show()
	{
		Visible(b: true);
	}

	public void Hide()
	{
		Visible(b: false);
	}

	private void Visible(bool b)
	{
		if (_panelBg != null)
		{
			_panelBg.enabled = b;
		}
	}

	/// <summary>
	/// Reloads the texture on every call; without a texture component only the mode is stored.
	/// </summary>
	public void Switch(Mode mode)
	{
		_mode = mode;
		if (!(_texture == null))
		{
			_texture.enabled = true;
			string path = s_respathArr[(int)mode];
			_texture.mainTexture = WidgetUtil.ResLoad<Texture>(path);
			_texture.color = resColorArr[(int)mode];
		}
	}

	/// <summary>
	/// Unity calls this when the component is added or reset in the editor, filling the serialized
	/// references from this object and its children.
	/// </summary>
	private void Reset()
	{
		_panelBg = GetComponent<UIPanel>();
		_texture = GetComponentInChildren<UITexture>();
	}
}
