/*
 * Shows an in-battle menu with the current battle level, dice left and points earned, and reports
 * which of three buttons was pressed through an int callback. Two more buttons open a web page in
 * a panel driven by a coroutine. While that panel exists the Android back key is ignored;
 * otherwise back acts like the first button.
 */
using UnityEngine;

using System;
using System.Collections;

using GreatBattle;

public class GreatBattleDialogMenu
	: BaseObject
{
	public const string kResPath = "2D_WC/Prefab/GreatBattle/GreatBattle_Dialog_Menu";

	/// <summary>
	/// The index each button passes to the callback.
	/// </summary>
	public enum MenuCommand
	{
		Cancel,
		Break,
		Retire,
	}

	private  enum WebViewType
	{
		EventInformation,
		RewardInformation,
	}

	//--------------------------------------------------

	[SerializeField] private UILabel _labelBattleLevelTitle;

	[SerializeField] private UILabel _labelBattleLevelNumber;

	[SerializeField] private UILabel _labelDiceTitle;

	[SerializeField] private UILabel _labelDiceNumber;

	[SerializeField] private UILabel _labelEarnedPointTitle;

	[SerializeField] private UILabel _labelEarnedPointNumber;

	//--------------------------------------------------
	private System.Action<int> _onClickCallback;

	private PanelWebDialog _webDialog;

	//--------------------------------------------------

	private void Awake()
	{
		_labelBattleLevelTitle.text = "現在の決戦LV";
		_labelBattleLevelNumber.text = string.Empty;
		_labelDiceTitle.text = "サイコロ残り回数";
		_labelDiceNumber.text = string.Empty;
		_labelEarnedPointTitle.text = "獲得した決戦pts";
		_labelEarnedPointNumber.text = string.Empty;

		cachedGameObject.SetActive(false);
	}

	private void Start()
	{
	}

	private void Update()
	{
		// Update only runs after Show has activated the object and stored the callback, so this
		// call without a null check finds one set. Index 0 matches Cancel.
		if (SequenceManager.IsAndroidBack()) {
			if (_webDialog != null) {
				return;
			}
			_onClickCallback(0);	//引数下のOnClickImpl相当
			return;
		}
	}

	public void Show(System.Action<int> callback, int battleLv, int diceNum, int earnedPoint)
	{
		cachedGameObject.SetActive(true);
		_labelBattleLevelNumber.text = battleLv.ToString();
		_labelDiceNumber.text = diceNum.ToString();
		_labelEarnedPointNumber.text = earnedPoint.ToString();
		_onClickCallback = callback;
	}

	/// <summary>
	/// The 0, 1 and 2 passed by OnClick0, OnClick1 and OnClick2 line up with Cancel, Break and
	/// Retire. The sound plays after the callback returns.
	/// </summary>
	public void OnClick0()
	{
		OnClickImpl(0);
		Sound.SE.PlaySE("SE_CANCEL");
	}

	public void OnClick1()
	{
		OnClickImpl(1);
		Sound.SE.PlaySE("SE_FIX");
	}	

	public void OnClick2()
	{
		OnClickImpl(2);
		Sound.SE.PlaySE("SE_FIX");
	}

	private void OnClickImpl(int idx) 
	{
		if (_onClickCallback != null)
		{
			_onClickCallback(idx);			
		}
	}

	//マスタ報酬リンクへのWebviewウィンドウを開く
	public void OnClickTokenReward()
	{
		StartCoroutine(CoWebView(WebViewType.RewardInformation));
	}

	//イベント詳細へのWebViewウィンドウを起動
	public void OnClickEventDetail()
	{
		StartCoroutine(CoWebView(WebViewType.EventInformation));
	}

	private IEnumerator CoWebView(WebViewType webViewInfoType)
	{
		// SE再生
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

		// 画面表示
		bool onDoneWebView = false;
		// Kept in a field so Update can tell that a page is open and skip back-key handling.
		_webDialog = WidgetUtil.Create<PanelWebDialog>("2D_WC/Prefab/Common/Panel_Web");
		_webDialog._title = "INFORMATION";

		// 遷移先URLを設定
		string url = string.Empty;
		switch (webViewInfoType)
		{
			case WebViewType.RewardInformation:
				url = DataManager.accessor.getWebURL(WebConstants.URL.GreatBattleReward);
				// Both pages get the current battle id as a query; an id of 3 appends
				// "?greatbattle_id=3".
				url += string.Format("?greatbattle_id={0}", GreatBattle.MetaDataManager.GetInstance().GetCurrentGreatBattleId());
				break;
			case WebViewType.EventInformation:
			default:
				url = DataManager.accessor.getWebURL(WebConstants.URL.GreatBattle);
				url += string.Format("?greatbattle_id={0}", GreatBattle.MetaDataManager.GetInstance().GetCurrentGreatBattleId());
				break;
		}

		_webDialog._url = url;
		_webDialog._doneCallback = () =>
		{
			onDoneWebView = true;
		};

		_webDialog.CreateAndBringin();
		// The panel is updated from this loop once per frame until its done callback sets the
		// flag, and is destroyed after that.
		while (onDoneWebView == false)
		{
			_webDialog.UpdateOutside();
			yield return null;
		}
		
		WcUtil.SafeDestroyGameObject(ref _webDialog);
	}
}
