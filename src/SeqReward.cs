using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SeqReward : MonoBehaviour, PanelGetCardList.IExit
{
	[SerializeField] 
	private GameObject _goNull;

	[SerializeField]
	private GameObject _goNullNoAnchor;

	[SerializeField]
	private Camera _2dCamera;

	[SerializeField]
	private Camera _3dCamera;

	[SerializeField]
	private GachaEffectTimeList _timeList;

	[SerializeField]
	private RewardEffectCardGet _effectCardGet;

	[SerializeField]
	private RewardBG _rewardBG;

	[SerializeField]
	private GameObject[] _goInvisibleUIArr;

	private CardInfo _curCardInfo;

	private PanelRevenantInfo _revenantInfo;

	private PartyManager _partyMgr;

	private PanelGetCardList _getCardList;

	private CardInfo _selectedCardInfo;

	private IEnumerator _coShimatoraIn;

	private SeqReward.ShimatoraEffectType _shimatoraEffectType;

	private enum ShimatoraEffectType
	{
		None = 0,
		Tsuwamono = 1,
		Nya = 2
	}

	private enum State
	{
		None = 0,
		DebugMenu = 1,
		EfGachaOP = 2,
		EfGetOne = 3,
		EfGetMany = 4,
		ViewGetList = 5,
		ViewRevenantDetail = 6,
		ViewCharaInfo = 7,
		SendToPresentBox = 8,
		Done = 9,
		Max = 10
	}

	private class ShimatoraEffectInfo
	{
		public string _msg;

		public SoundConstants.ShimatoraVoice _voice = SoundConstants.ShimatoraVoice.gacha_1;

		public RewardCommonInterface.ShimatoraType _texType;

		public ShimatoraEffectInfo(string msg, SoundConstants.ShimatoraVoice voice, RewardCommonInterface.ShimatoraType texType)
		{
			this._msg = msg;
			this._voice = voice;
			this._texType = texType;
		}
	}

	private static readonly SeqReward.ShimatoraEffectInfo[] s_shimatoraEffectInfoArr = new SeqReward.ShimatoraEffectInfo[]
	{
		null,
		new SeqReward.ShimatoraEffectInfo("ツワモノの気配が\nするのである！", SoundConstants.ShimatoraVoice.gacha_3, RewardCommonInterface.ShimatoraType.Tsuwamono),
		new SeqReward.ShimatoraEffectInfo("にゃにゃーん", SoundConstants.ShimatoraVoice.gacha_2, RewardCommonInterface.ShimatoraType.Nya)
	};

	private float _oldScrillViewX;

	private bool _onClickElem;

	private bool _onClickExit;

	private bool _onClickDebugGacha;

	private bool _onClickDebugReward;

	private bool _onClickScreen;

	private bool _onClickFullSkip;

	private const string kAnimCardIn = "rwd_card_in";

	private const string kAnimCardLoop = "rwd_card_loop";

	private const string kAnimCardOut = "rwd_card_out";

	private const string kAnimResultCardIn = "rwd_resultcard_in";

	private const string kAnimResultCardLoop = "rwd_resultcard_loop";

	private const string kAnimResultCardOut = "rwd_resultcard_out";

	private const string kAnimEraSelect = "rwd_era_select";

	private const string kAnimEraSelectOut = "rwd_era_select_out";

	private const string kAnimNewcomerIn = "rwd_newcomer_in";

	private const string kAnimNewComerLoop = "rwd_newcomer_loop";

	private const string kAnimNewComerOut = "rwd_newcomer_out";

	private const string kAnimShimatoraIn = "rwd_simatora_in";

	private const string kAnimFadeIn = "rwd_fade_in";

	private const string kAnimTitleLoop = "rwd_title_loop";

	private const string kAnimTitleOut = "rwd_title_out";

	private StateMachine<SeqReward.State> _stateMachine;

	private SeqRewardTutorial _rewardTutorial;

	private static bool s_isLottery = false;

	private static List<CardInfo> s_currentGetCardList = new List<CardInfo>();

	private static float s_lotteryRateUR = 0f;

	private static float s_lotteryRateSSR = 0f;

	private static float s_lotteryRateSR = 0f;

	public static void AddCardList(CardInfo info)
	{
		SeqReward.s_currentGetCardList.Add(info);
	}

	public static void SetLotteryInfo(bool bLottery, float rateUR, float rateSSR, float rateSR)
	{
		SeqReward.s_isLottery = bLottery;
		SeqReward.s_lotteryRateUR = rateUR;
		SeqReward.s_lotteryRateSSR = rateSSR;
		SeqReward.s_lotteryRateSR = rateSR;
	}

	public static void ClearNewCardList()
	{
		SeqReward.s_currentGetCardList.Clear();
	}

	public static int GetCardListLength()
	{
		return SeqReward.s_currentGetCardList.Count;
	}

	public static int GetNewCardListLength()
	{
		int num = 0;
		foreach (CardInfo current in SeqReward.s_currentGetCardList)
		{
			if (current.drama != null)
			{
				num++;
			}
		}
		return num;
	}

	public static CardInfo GetNewCard(int id)
	{
		return SeqReward.s_currentGetCardList.Find((CardInfo x) => x.ID == id);
	}

	private void Awake()
	{
		this._stateMachine = new StateMachine<SeqReward.State>(SeqReward.State.None, base.ToString());
		this._stateMachine.Add(SeqReward.State.None, null, null, null);
		this._stateMachine.Add(SeqReward.State.DebugMenu, new Action(this.ST_DebugMenu_Enter), new Action(this.ST_DebugMenu), null);
		this._stateMachine.Add(SeqReward.State.EfGachaOP, new Action(this.ST_EfGachaOP_Enter), null, null);
		this._stateMachine.Add(SeqReward.State.EfGetOne, new Action(this.ST_EfGetOne_Enter), null, null);
		this._stateMachine.Add(SeqReward.State.EfGetMany, new Action(this.ST_EfGetMany_Enter), null, null);
		this._stateMachine.Add(SeqReward.State.ViewCharaInfo, new Action(this.ST_ViewCharaInfo_Enter), new Action(this.ST_ViewCharaInfo), new Action(this.ST_ViewCharaInfo_Exit));
		this._stateMachine.Add(SeqReward.State.ViewGetList, new Action(this.ST_ViewGetList_Enter), new Action(this.ST_ViewGetList), null);
		this._stateMachine.Add(SeqReward.State.ViewRevenantDetail, new Action(this.ST_ViewRevenantDetail_Enter), new Action(this.ST_ViewRevenantDetail), new Action(this.ST_ViewRevenantDetail_Exit));
		this._stateMachine.Add(SeqReward.State.SendToPresentBox, new Action(this.ST_SendToPresentBox_Enter), null, null);
		this._stateMachine.Add(SeqReward.State.Done, new Action(this.ST_Done_Enter), new Action(this.ST_Done), null);
	}

	private void Start()
	{
		RewardCommonInterface.EnableSkipButton(false);
		RewardCommonInterface.EnableScreenButton(false);
		this._rewardBG.SwitchBG(RewardBG.BGType.Main);
		if (SeqReward.s_currentGetCardList.Count == 0)
		{
			this._stateMachine.SetNextState(SeqReward.State.Done);
			return;
		}
		if (!MapLocalSave.IsDoneEffectCardRFGet())
		{
			MapLocalSave.SetFlgEffectCardRFGet(true);
			MapLocalSave.Save();
		}
		this.Init();
		if (SeqReward.s_isLottery)
		{
			this._stateMachine.SetNextState(SeqReward.State.EfGachaOP);
		}
		else if (SeqReward.s_currentGetCardList.Count == 1)
		{
			this._stateMachine.SetNextState(SeqReward.State.EfGetOne);
		}
		else
		{
			this._stateMachine.SetNextState(SeqReward.State.EfGetMany);
		}
	}

	private void OnDestroy()
	{
		SeqReward.ClearNewCardList();
	}

	private void Update()
	{
		this._stateMachine.Update();
	}

	private void ResetFlg()
	{
		this._onClickElem = false;
		this._onClickExit = false;
		this._onClickDebugGacha = false;
		this._onClickDebugReward = false;
		this._onClickScreen = false;
		this._onClickFullSkip = false;
	}

	private void Init()
	{
		this._partyMgr = new PartyManager();
		this.PreloadCards(SeqReward.s_currentGetCardList);
	}

	private void PreloadCards(List<CardInfo> cardinfoList)
	{
		if (cardinfoList == null)
		{
			return;
		}
		foreach (CardInfo current in cardinfoList)
		{
			if (current != null)
			{
				if (current.type == CardType.Chara)
				{
					string heroCardFileName = TextureManager.GetHeroCardFileName(current.ID);
					TextureManager.LoadHeroCardTexture(heroCardFileName);
					if (this.IsNeedEfNewCommer(current))
					{
						heroCardFileName = TextureManager.GetPartyCharaStandFileName(current.ID);
						TextureManager.LoadPartyCharaStand(heroCardFileName);
						if (Sound.Voice.ExistsFile(current.ID))
						{
							Sound.Voice.LoadVoice(current.ID);
						}
					}
				}
				else if (current.type == CardType.CharaReinforce)
				{
					string heroCardFileName = TextureManager.GetHeroCardFileName(current.ID);
					TextureManager.LoadHeroCardTexture(heroCardFileName);
				}
				else if (current.type == CardType.CharaLimitBreak)
				{
					string heroCardFileName = TextureManager.GetHeroCardFileName(current.ID);
					TextureManager.LoadHeroCardTexture(heroCardFileName);
				}
			}
		}
		Sound.Voice.LoadVoice(100);
	}

	private bool IsReadyAssetBundle(CardInfo info)
	{
		string heroCardFileName = TextureManager.GetHeroCardFileName(info.ID);
		string partyCharaStandFileName = TextureManager.GetPartyCharaStandFileName(info.ID);
		Material material = null;
		Texture texture = null;
		if (info.type == CardType.Chara)
		{
			bool flag = TextureManager.GetMaterialOrTexture(heroCardFileName, out material, out texture);
			if (this.IsNeedEfNewCommer(info))
			{
				flag &= TextureManager.GetMaterialOrTexture(partyCharaStandFileName, out material, out texture);
				if (Sound.Voice.ExistsFile(info.ID))
				{
					flag &= Sound.Voice.IsFinishLoadVoice(info.ID);
				}
			}
			flag &= Sound.Voice.IsFinishLoadVoice(100);
			return flag;
		}
		if (info.type == CardType.CharaReinforce)
		{
			return TextureManager.GetMaterialOrTexture(heroCardFileName, out material, out texture);
		}
		if (info.type == CardType.CharaLimitBreak)
		{
			return TextureManager.GetMaterialOrTexture(heroCardFileName, out material, out texture);
		}
		return false;
	}

	private void ST_DebugMenu_Enter()
	{
		this.ResetFlg();
	}

	private void ST_DebugMenu()
	{
		if (this._onClickDebugGacha)
		{
			this.Init();
			this._stateMachine.SetNextStateImmediate(SeqReward.State.EfGachaOP);
			return;
		}
		if (this._onClickDebugReward)
		{
			this.Init();
			if (SeqReward.s_currentGetCardList.Count == 1)
			{
				this._stateMachine.SetNextStateImmediate(SeqReward.State.EfGetOne);
				return;
			}
			this._stateMachine.SetNextStateImmediate(SeqReward.State.EfGetMany);
			return;
		}
	}

	private void ST_EfGachaOP_Enter()
	{
		RewardCommonAnim cmnAnimCardGet = WidgetUtil.GetComponentWarn<RewardCommonAnim>(this._effectCardGet);
		base.StartCoroutine(this.CoEfGachaOP(cmnAnimCardGet));
	}

	private IEnumerator CoEfGachaOP(RewardCommonAnim cmnAnimCardGet)
	{
		cmnAnimCardGet.PlayAnim("rwd_fade_in");

		CardInfo heroCardInfo = SeqReward.s_currentGetCardList.Find((CardInfo p) => p.type == CardType.Chara);
		if (heroCardInfo != null)
		{
			heroCharaParameter heroParam = DataManager.hero.get(heroCardInfo.ID);
			this._timeList.Refresh(heroParam.birth);
		}
		else
		{
			this._timeList.RefreshNoGoal();
		}

		while (!cmnAnimCardGet.IsDone())
		{
			yield return null;
		}
		RewardCommonInterface.EnableScreenButton(true);
		while (!this._onClickScreen)
		{
			yield return null;
		}
		this.ResetFlg();
		RewardCommonInterface.EnableScreenButton(false);
		cmnAnimCardGet.PlayAnim("rwd_title_out");
		Sound.SE.PlaySE("SE_GACHA_01", null);
		while (!cmnAnimCardGet.IsDone())
		{
			yield return null;
		}
		yield return base.StartCoroutine(this.CoPlayCommonSkippableAnim(cmnAnimCardGet, "rwd_era_select", true));
		yield return base.StartCoroutine(this.CoPlayCommonSkippableAnim(cmnAnimCardGet, "rwd_era_select_out", true));
		if (SeqReward.s_currentGetCardList.Count == 1)
		{
			this._stateMachine.SetNextState(SeqReward.State.EfGetOne);
		}
		else
		{
			this._stateMachine.SetNextState(SeqReward.State.EfGetMany);
		}
		yield break;
	}

	private void ST_EfGetOne_Enter()
	{
		base.StartCoroutine(this.CoEfGetOne());
	}

	private IEnumerator CoEfGetOne()
	{
		List<CardInfo> cardInfoList = SeqReward.s_currentGetCardList;
		CardInfo cardInfo = cardInfoList[0];
		this._curCardInfo = cardInfo;
		RewardEffectCardGet efCardGet = this._effectCardGet;
		yield return base.StartCoroutine(this.CoEfGetCard(efCardGet, cardInfo, false));
		WcUtil.SafeDestroyGameObject<RewardEffectCardGet>(ref efCardGet);
		this.PostEfCardGet();
		if (this.IsNeedEfNewCommer(cardInfo))
		{
			yield return base.StartCoroutine(this.CoEfNewCommer(cardInfo));
		}
		if (cardInfo.is_new)
		{
			if (cardInfo.type == CardType.Chara || SequenceManager.IsTutorial())
			{
				this._stateMachine.SetNextState(SeqReward.State.ViewCharaInfo);
			}
			else
			{
				this._stateMachine.SetNextState(SeqReward.State.Done);
			}
		}
		else
		{
			this._stateMachine.SetNextState(SeqReward.State.Done);
		}
		yield break;
	}

	private bool IsNeedEfNewCommer(CardInfo ci)
	{
		return ci != null && ci.drama != null;
	}

	private void PostEfCardGet()
	{
		if (this._coShimatoraIn != null)
		{
			base.StopCoroutine(this._coShimatoraIn);
			this._coShimatoraIn = null;
		}
		RewardCommonAnim textRare = RewardCommonInterface.GetTextRare();
		textRare.StopAnim();
		textRare.cachedGameObject.SetActive(false);
		RewardCommonAnim shimatora = RewardCommonInterface.GetShimatora();
		shimatora.StopAnim();
		shimatora.cachedGameObject.SetActive(false);
		Sound.SE.Stop();
		RewardCommonInterface.EnableScreenButton(false);
		RewardCommonInterface.EnableSkipButton(false);
	}

	private void ST_EfGetMany_Enter()
	{
		base.StartCoroutine(this.CoEfGetMany());
	}

	private IEnumerator CoEfGetMany()
	{
		List<CardInfo> cardInfoList = SeqReward.s_currentGetCardList;
		int nCardTotal = cardInfoList.Count;
		for (int i = 0; i < nCardTotal; i++)
		{
			if (this._effectCardGet == null)
			{
				this._effectCardGet = WidgetUtil.Create<RewardEffectCardGet>("2D_WC/Prefab/Reward/Null_CardGet", this._goNull);
			}
			this._curCardInfo = cardInfoList[i];
			yield return base.StartCoroutine(this.CoEfGetCard(this._effectCardGet, this._curCardInfo, true));
			this._curCardInfo = null;
			WcUtil.SafeDestroyGameObject<RewardEffectCardGet>(ref this._effectCardGet);
			if (this._coShimatoraIn != null)
			{
				base.StopCoroutine(this._coShimatoraIn);
				this._coShimatoraIn = null;
			}
			if (this._onClickFullSkip)
			{
				break;
			}
		}
		this.PostEfCardGet();
		foreach (CardInfo info in cardInfoList)
		{
			while (!this.IsReadyAssetBundle(info))
			{
				yield return null;
			}
		}
		for (int j = 0; j < nCardTotal; j++)
		{
			CardInfo cardInfo = cardInfoList[j];
			if (this.IsNeedEfNewCommer(cardInfo))
			{
				yield return base.StartCoroutine(this.CoEfNewCommer(cardInfo));
			}
		}
		this._stateMachine.SetNextState(SeqReward.State.ViewGetList);
		yield break;
	}

	private IEnumerator CoPlayCommonSkippableAnim(RewardCommonAnim cmnAnimCardGet, string szAnimName, bool bSkippable)
	{
		cmnAnimCardGet.PlayAnim(szAnimName);
		if (bSkippable)
		{
			RewardCommonInterface.EnableScreenButton(true);
		}
		while (!this._onClickScreen && !cmnAnimCardGet.IsDone())
		{
			yield return null;
		}
		cmnAnimCardGet.SkipAnimToEnd();
		this.ResetFlg();
		if (bSkippable)
		{
			RewardCommonInterface.EnableScreenButton(false);
		}
		yield break;
	}

	private IEnumerator CoEfGetCard(RewardEffectCardGet efCardGet, CardInfo cardInfo, bool enableFullSkip)
	{
		Sound.SE.Stop();
		while (!this.IsReadyAssetBundle(cardInfo))
		{
			yield return null;
		}
		float animStartTime = Time.realtimeSinceStartup;
		this.PlayEfCreateCard(efCardGet, cardInfo, enableFullSkip);
		RewardCommonAnim cmnAnimCardGet = efCardGet.GetGachaEffect();
		Sound.SE.Stop();
		Sound.SE.PlaySE("SE_GACHA_02", null);
		while (!this._onClickFullSkip && (!this._onClickScreen && !cmnAnimCardGet.IsDone() && Time.realtimeSinceStartup - animStartTime < 4.5f))
		{
			yield return null;
		}
		if (this._onClickFullSkip)
		{
			yield break;
		}
		if (this._onClickScreen && Time.realtimeSinceStartup - animStartTime < 4.5f)
		{
			RewardCommonInterface.GetTextRare().SkipAnimTo(4.5f);
			cmnAnimCardGet.SkipAnimTo(4.5f);
		}
		this.ResetFlg();
		Sound.SE.Stop();
		Sound.SE.PlaySE("SE_GACHA_03", null);
		while (!this._onClickFullSkip && (!this._onClickScreen && !cmnAnimCardGet.IsDone()))
		{
			yield return null;
		}
		if (this._onClickFullSkip)
		{
			yield break;
		}
		if (this._onClickScreen && !cmnAnimCardGet.IsDone())
		{
			RewardCommonInterface.GetTextRare().SkipAnimToEnd();
			cmnAnimCardGet.SkipAnimToEnd();
		}
		this.ResetFlg();
		RewardCommonInterface.EnableScreenButton(false);
		RewardCommonInterface.EnableSkipButton(false);
		yield return base.StartCoroutine(this.CoPlayCommonSkippableAnim(cmnAnimCardGet, "rwd_card_in", false));
		yield return base.StartCoroutine(this.CoPlayCommonSkippableAnim(cmnAnimCardGet, "rwd_card_loop", true));
		yield return base.StartCoroutine(this.CoPlayCommonSkippableAnim(cmnAnimCardGet, "rwd_card_out", false));
		yield break;
	}

	private void PlayEfCreateCard(RewardEffectCardGet efCardGet, CardInfo cardInfo, bool enableFullSkip)
	{
		efCardGet.EnableNewIcon(false);
		string heroCardFileName = TextureManager.GetHeroCardFileName(cardInfo.ID);
		efCardGet.SetTexCard(heroCardFileName);
		RewardCommonAnim gachaEffect = efCardGet.GetGachaEffect();
		GlobalConstants.Rarity rarity = (GlobalConstants.Rarity)cardInfo.rarity;
		string resPathCardTexBack = RewardUtil.GetResPathCardTexBack(cardInfo.rarity);
		UnityEngine.Object @object = WidgetUtil.ResLoad(resPathCardTexBack);
		if (@object != null)
		{
			Texture pTex = (Texture)@object;
			efCardGet.SetTexCardBack(pTex);
		}
		string textRareAnimName = RewardUtil.GetTextRareAnimName(rarity);
		if (textRareAnimName != null)
		{
			RewardCommonInterface.GetTextRare().PlayAnim(textRareAnimName);
		}
		string createCardInAnimName = RewardUtil.GetCreateCardInAnimName(rarity);
		gachaEffect.PlayAnim(createCardInAnimName);
		this._shimatoraEffectType = this.IsNeedShimatora(cardInfo);
		if (this._coShimatoraIn != null)
		{
			base.StopCoroutine(this._coShimatoraIn);
			this._coShimatoraIn = null;
		}
		if (this._shimatoraEffectType != SeqReward.ShimatoraEffectType.None)
		{
			RewardCommonInterface.EnableScreenButton(false);
			this._coShimatoraIn = this.CoShimatoraIn();
			base.StartCoroutine(this._coShimatoraIn);
		}
		else
		{
			RewardCommonInterface.EnableScreenButton(true);
			this._coShimatoraIn = null;
		}
		if (enableFullSkip)
		{
			RewardCommonInterface.EnableSkipButton(true);
		}
	}

	private SeqReward.ShimatoraEffectType IsNeedShimatora(CardInfo cardInfo)
	{
		if (!SeqReward.s_isLottery)
		{
			return SeqReward.ShimatoraEffectType.None;
		}
		if (cardInfo.type != CardType.Chara)
		{
			return SeqReward.ShimatoraEffectType.None;
		}
		if (SeqReward.s_lotteryRateSSR == 0f)
		{
			return SeqReward.ShimatoraEffectType.None;
		}
		if (SeqReward.s_lotteryRateSSR == 1f)
		{
			return SeqReward.ShimatoraEffectType.Tsuwamono;
		}
		if (cardInfo.rarity == 6)
		{
			return SeqReward.ShimatoraEffectType.Tsuwamono;
		}
		if (cardInfo.rarity == 5)
		{
			int num = UnityEngine.Random.Range(0, 100);
			if (SeqReward.s_lotteryRateSR != 0f)
			{
				if (num < 67)
				{
					return SeqReward.ShimatoraEffectType.Tsuwamono;
				}
				if (num < 89)
				{
					return SeqReward.ShimatoraEffectType.Nya;
				}
				return SeqReward.ShimatoraEffectType.None;
			}
			else
			{
				if (num < 86)
				{
					return SeqReward.ShimatoraEffectType.Tsuwamono;
				}
				return SeqReward.ShimatoraEffectType.None;
			}
		}
		else
		{
			if (cardInfo.rarity == 4)
			{
				float num2 = UnityEngine.Random.Range(0f, 1f);
				if (SeqReward.s_lotteryRateSR != 0f)
				{
					float num3 = SeqReward.s_lotteryRateSSR * 1.98f / SeqReward.s_lotteryRateSR;
					bool flag = num2 < num3;
					if (flag)
					{
						return SeqReward.ShimatoraEffectType.Nya;
					}
					return SeqReward.ShimatoraEffectType.None;
				}
				else
				{
					return SeqReward.ShimatoraEffectType.None;
				}
			}
			else
			{
				return SeqReward.ShimatoraEffectType.None;
			}
		}
	}

	private IEnumerator CoEfNewCommer(CardInfo cardInfo)
	{
		string szLongFileName = TextureManager.GetPartyCharaStandFileName(cardInfo.ID);
		RewardCommonInterface.SetTexNewCommer(szLongFileName);
		RewardCommonInterface.GetNewcommer().PlayAnim("rwd_newcomer_in");
		if (Sound.Voice.ExistsFile(cardInfo.ID))
		{
			Sound.Voice.PlayVoice(cardInfo.ID, "gacha");
		}
		while (!RewardCommonInterface.GetNewcommer().IsDone())
		{
			yield return null;
		}
		RewardCommonInterface.EnableScreenButton(true);
		RewardCommonInterface.GetNewcommer().PlayAnimQueued("rwd_newcomer_loop");
		while (!this._onClickScreen)
		{
			yield return null;
		}
		this._onClickScreen = false;
		RewardCommonInterface.EnableScreenButton(false);
		RewardCommonInterface.GetNewcommer().PlayAnim("rwd_newcomer_out");
		while (!RewardCommonInterface.GetNewcommer().IsDone())
		{
			yield return null;
		}
		daDrama backupDrama = DataManager.drama;
		daDrama mstDrama = cardInfo.drama;
		if (mstDrama != null)
		{
			DataManager.drama = mstDrama;
			DramaWindow.Show(0, true, true);
			while (!DramaWindow.IsDone())
			{
				yield return null;
			}
			DataManager.drama = null;
			DramaWindow.Hide();
		}
		DataManager.drama = backupDrama;
		yield break;
	}

	private IEnumerator CoShimatoraIn()
	{
		RewardCommonAnim shimatoraAnim = RewardCommonInterface.GetShimatora();
		shimatoraAnim.PlayAnim("rwd_simatora_in");
		while (!shimatoraAnim.IsDone())
		{
			yield return null;
		}
		RewardCommonInterface.EnableScreenButton(true);
		yield break;
	}

	private void ST_ViewCharaInfo_Enter()
	{
		if (SequenceManager.IsTutorial() && TutorialManager.GetCurrentTutorialStep() == TutorialManager.Step.PartyEdit)
		{
			this._rewardTutorial = base.GetComponent<SeqRewardTutorial>();
			this._rewardTutorial.StartTutorial();
		}
		this.ResetFlg();
		this.DisableGameObjectsForCardList();
		RewardCommonInterface.EnableScreenButton(false);
		if (this._revenantInfo == null)
		{
			this._revenantInfo = this.CreateRevenantInfo();
		}
		this._revenantInfo.gameObject.SetActive(true);
		CardInfo newCard = SeqReward.s_currentGetCardList[0];
		this._revenantInfo.SetInfoByCardInfoForReward(newCard);
	}

	private void ST_ViewCharaInfo_Exit()
	{
		this._revenantInfo.gameObject.SetActive(false);
	}

	private void ST_ViewCharaInfo()
	{
		if (this._onClickExit)
		{
			this._stateMachine.SetNextStateImmediate(SeqReward.State.Done);
			return;
		}
	}

	private void DisableGameObjectsForCardList()
	{
		if (this._rewardBG != null)
		{
			this._rewardBG.SwitchBG(RewardBG.BGType.Party);
		}
		if (this._3dCamera != null)
		{
			this._3dCamera.enabled = false;
		}
		if (this._goInvisibleUIArr != null)
		{
			foreach (GameObject target in this._goInvisibleUIArr)
			{
				WidgetUtil.SafeSetActive(target, false);
			}
		}
		if (this._effectCardGet != null)
		{
			this._effectCardGet.StopAnim();
			WcUtil.SafeDestroyGameObject<RewardEffectCardGet>(ref this._effectCardGet);
		}
	}

	private void ST_ViewGetList_Enter()
	{
		this.ResetFlg();
		this.DisableGameObjectsForCardList();
		RewardCommonInterface.EnableScreenButton(false);
		if (this._getCardList == null)
		{
			this._getCardList = WidgetUtil.Create<PanelGetCardList>("2D_WC/Prefab/Reward/Panel_GetCardList", this._goNullNoAnchor);
			PanelGetCardList.InitDesc desc = new PanelGetCardList.InitDesc();
			desc._owner = this;
			this._getCardList.Init(desc);
		}
		this._getCardList.cachedGameObject.SetActive(true);
		this._getCardList.Refresh(SeqReward.s_currentGetCardList, this._partyMgr);
		this._getCardList.SetScrollViewX(this._oldScrillViewX);
	}

	private void ST_ViewGetList()
	{
		if (this._onClickExit)
		{
			this._stateMachine.SetNextStateImmediate(SeqReward.State.Done);
			return;
		}
		if (this._onClickElem)
		{
			this._oldScrillViewX = this._getCardList.GetScrollViewX();
			this._getCardList.cachedGameObject.SetActive(false);
			this._stateMachine.SetNextStateImmediate(SeqReward.State.ViewRevenantDetail);
			return;
		}
	}

	private void ST_ViewRevenantDetail_Enter()
	{
		this.ResetFlg();
		if (this._revenantInfo == null)
		{
			this._revenantInfo = this.CreateRevenantInfo();
		}
		this._revenantInfo.gameObject.SetActive(true);
		this._revenantInfo.SetInfoByCardInfoForReward(this._selectedCardInfo);
	}

	private void ST_ViewRevenantDetail_Exit()
	{
		this._revenantInfo.gameObject.SetActive(false);
	}

	private void ST_ViewRevenantDetail()
	{
		if (this._onClickExit)
		{
			this._stateMachine.SetNextStateImmediate(SeqReward.State.ViewGetList);
			return;
		}
	}

	private void ST_SendToPresentBox_Enter()
	{
		this.ResetFlg();
		InfoWindow.Show(delegate(bool res)
		{
			if (this == null)
			{
				return;
			}
			this._stateMachine.SetNextState(SeqReward.State.Done);
		}, PanelCommonDialog.TitleType.None, string.Empty, "アルカナ所持枠を超えたので\n獲得したアルカナをプレゼントボックスへ送ります", "OK", null, true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true, true);
	}

	private void ST_Done_Enter()
	{
		this.ResetFlg();
		TextureManager.UnloadResources(0, true);
	}

	private void ST_Done()
	{
		bool hasEndingDrama = DataManager.hasEndingDrama;
		string lastSequenceName = SequenceManager.GetLastSequenceName();

		if (SequenceManager.IsTutorial() && TutorialManager.IsTutorialSequence())
		{
			if (lastSequenceName == "Battle" && hasEndingDrama)
			{
				SequenceManager.ChangeSequence("Battle", TransitionType.FadeWait);
			}
			else
			{
				TutorialManager.NextTutorialSequence(true);
			}
		}
		else if (lastSequenceName == "Lottery")
		{
			SequenceManager.ChangeSequence("Lottery");
		}
		else if (lastSequenceName == "Present")
		{
			SequenceManager.ChangeSequence("Present");
		}
		else if (lastSequenceName == "Shop")
		{
			SequenceManager.ChangeSequence("Shop");
		}
		else if (lastSequenceName == "BattleResult" && hasEndingDrama)
		{
			SequenceManager.ChangeSequence("Event", TransitionType.FadeWait);
		}
		else
		{
			SequenceManager.ChangeSequence("Map");
		}
		SeqReward.s_isLottery = false;
		SeqReward.s_lotteryRateSSR = 0f;
		SeqReward.s_lotteryRateSR = 0f;
		SeqReward.s_currentGetCardList.Clear();
	}

	private PanelRevenantInfo CreateRevenantInfo()
	{
		PanelRevenantInfo.InitDesc desc = new PanelRevenantInfo.InitDesc();
		desc._camera = this._2dCamera;
		desc._partyManager = this._partyMgr;
		desc._onClickExitCB = new Action(this.RecvMsgExitRevenantInfo);
		GameObject gameObject = NGUITools.AddChild(this._goNullNoAnchor, Resources.Load("2D_WC/Prefab/Party/Panel_RevenantInfo") as GameObject);
		PanelRevenantInfo component = gameObject.GetComponent<PanelRevenantInfo>();
		component.InitRevenantInfo(desc);
		return component;
	}

	public void OnShowNewIcon()
	{
		if (this._curCardInfo == null)
		{
			return;
		}
		if (this._curCardInfo.is_new && this._curCardInfo.type == CardType.Chara && this._effectCardGet != null)
		{
			this._effectCardGet.EnableNewIcon(true);
		}
	}

	public void OnPlayShimatoraVoice()
	{
		if (this._curCardInfo == null)
		{
			return;
		}
		if (this._shimatoraEffectType == SeqReward.ShimatoraEffectType.None)
		{
			return;
		}
		SeqReward.ShimatoraEffectInfo shimatoraEffectInfo = SeqReward.s_shimatoraEffectInfoArr[(int)this._shimatoraEffectType];
		if (shimatoraEffectInfo == null)
		{
			return;
		}
		Sound.Voice.PlayVoice(shimatoraEffectInfo._voice);
		RewardCommonInterface.SetShimatoraMessage(shimatoraEffectInfo._msg);
		RewardCommonInterface.EnableShimatoraTex(shimatoraEffectInfo._texType);
	}

	public void OnClickExit()
	{
		this._onClickExit = true;
		if (this._rewardTutorial != null)
		{
			this._rewardTutorial.OnTapGUI();
		}
	}

	public void OnClickElem(CardInfo info)
	{
		this._onClickElem = true;
		this._selectedCardInfo = info;
	}

	private void RecvMsgExitRevenantInfo()
	{
		this._onClickExit = true;
	}

	public void OnClickScreen()
	{
		this._onClickScreen = true;
	}

	public void OnClickSkip()
	{
		this._onClickFullSkip = true;
	}

	public GameObject GetExitBtnObj()
	{
		if (this._revenantInfo != null)
		{
			return this._revenantInfo.GetExitBtnObj();
		}
		return null;
	}
	public bool IsEndResultFadeIn()
	{
		return this._revenantInfo != null && this._revenantInfo.gameObject.activeSelf;
	}
}
