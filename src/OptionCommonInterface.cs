/*
 * Holds the option screen's shared panels, set in the inspector, and exposes them through a static
 * instance. That instance points at the object that ran Awake most recently and is set to null
 * when an instance is destroyed. Start wires the exit button to OnClickExit, hides the revenant
 * info panel and builds a camera controller. An exit click only plays a sound and raises
 * _onClickExit, which option panels read and clear.
 */
using UnityEngine;

public class OptionCommonInterface : MonoBehaviour
{
	[SerializeField]
	private OptionCommonExit _cmnExit;

	[SerializeField]
	private PanelRevenantInfo _cmnRevenantInfo;

	[SerializeField]
	private PanelCommonHeader _panelHeader;

	[SerializeField]
	private UIPanel _panelFooter;

	[SerializeField]
	private OptionEffectBtnsFader _optionEffectBtnsFader;

	[SerializeField]
	private MapBgController _bgCtr;

	[SerializeField]
	private OptionTopButtonList _topBtnList;

	[SerializeField]
	private Camera _revenantDetailCamera;

	[SerializeField]
	private GameObject _nullHistoricalRecord;

	/// <summary>
	/// Stays true after an exit click until PanelOptionBase.ResetClickExit clears it.
	/// </summary>
	public bool _onClickExit;

	private static OptionCommonInterface s_instance = null;

	public static OptionCommonInterface instance
	{
		get
		{
			return s_instance;
		}
	}

	public UICameraController _cameraCtr { get; private set; }

	public OptionCommonExit GetOptionCmnExit()
	{
		return _cmnExit;
	}

	public PanelRevenantInfo GetRevenantInfo()
	{
		return _cmnRevenantInfo;
	}

	public PanelCommonHeader GetHeader()
	{
		return _panelHeader;
	}

	public UIPanel GetFooter()
	{
		return _panelFooter;
	}

	public OptionEffectBtnsFader GetEffectBtnsFader()
	{
		return _optionEffectBtnsFader;
	}

	public OptionTopButtonList GetTopButtonList()
	{
		return _topBtnList;
	}

	public MapBgController GetBgCtr()
	{
		return _bgCtr;
	}

	public Camera GetRevenantDetailCamera()
	{
		return _revenantDetailCamera;
	}

	public GameObject GetHistoricalRecordParent()
	{
		return _nullHistoricalRecord;
	}

	public void SetBG(MapBgController.Mode e)
	{
		_bgCtr.Switch(e);
	}

	private void Awake()
	{
		s_instance = this;
	}

	private void OnDestroy()
	{
		// Clears the static reference unconditionally, so instance returns null until another
		// object of this type runs Awake.
		s_instance = null;
	}

	private void Start()
	{
		_cmnExit.SetEvent(new EventDelegate(OnClickExit));
		_cmnRevenantInfo.gameObject.SetActive(false);
		_cameraCtr = new UICameraController();
		_cameraCtr.Init();
	}

	private void OnClickExit()
	{
		Sound.SE.PlaySE("SE_CANCEL");
		_onClickExit = true;
	}
}
