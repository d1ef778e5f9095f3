/*
 * Draws one raid banner in the raid book from a DispRaidBookBannerInfo: swap card progress,
 * fragment counts, drop cores, weapon type, key-rank frame and lock, hero icon and a time label.
 * Initialize must run first, because it fills every part and sets the flag that lets Update
 * refresh the time label about once a second. A null or empty condition string leads to the toggle
 * panels, where only one of Card, Fragment, Core or WeaponType shows; any other condition string
 * leads to the condition panel. OnClickBanner saves the owning sequence's page, scroll and sort
 * state, sets the raid mode and forwards the click to the receiver.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class RaidBookIcon : BaseObject
{
	/// <summary>
	/// Seconds between time label refreshes in Update.
	/// </summary>
	const float	kUpdateInterval = 1.0f;
	/// <summary>
	/// Key item ids that choose the bronze, silver or gold frame and lock; any other id falls back
	/// to bronze.
	/// </summary>
	const int	kRaidKeyIdBronze = 200001;
	const int	kRaidKeyIdSilver = 200002;
	const int	kRaidKeyIdGold = 200003;
	/// <summary>
	/// Number of toggle panels walked by SwitchToggleInformation and AllHideToggleInformation,
	/// matching the four entries added in Awake.
	/// </summary>
	const int	kToggleInformationNum = 4;
	[SerializeField] UITexture _texIcon;
	[SerializeField] UISprite	_spriteBronzeFrame;		//アイテム枠：銅
	[SerializeField] UISprite	_spriteSilverFrame;		//アイテム枠：銀
	[SerializeField] UISprite	_spriteGoldFrame;		//アイテム枠：金
	[SerializeField] UISprite	_spriteBronzeLock;		//アイテムロック：銅
	[SerializeField] UISprite	_spriteSilverLock;		//アイテムロック：銀
	[SerializeField] UISprite	_spriteGoldLock;		//アイテムロック：金
	[SerializeField] UILabel	_labelKeyTerm;			//残り時間（バナー）
	[SerializeField] UILabel	_labelScheduleTerm;		//スケジュール（バナー）
	[SerializeField] GameObject _nullCards;				//カード情報
	[SerializeField] GameObject[] _objCardsFront;		//スワップカード（残）
	[SerializeField] GameObject[] _objCardsBack;		//スワップカード（済）
	[SerializeField] GameObject	_objComplete;			//カード情報：スワップ完了
	[SerializeField] GameObject _nullFragment;			//欠片情報
	[SerializeField] UILabel	_labelHold;				//欠片情報：所持数
	[SerializeField] UILabel	_labelRequire;			//欠片情報：必要数
	[SerializeField] GameObject _nullCore;				//コア情報
	[SerializeField] GameObject[] _nullCorePattern;		//コア情報：アイコンパターン（1～4個）
	[SerializeField] GameObject _nullWeaponType;		//武器タイプ情報
	[SerializeField] UILabel	_labelWeaponType;		//武器タイプ情報：文字へのパス
	[SerializeField] GameObject _nullCondition;			//発見条件
	[SerializeField] GameObject _nullOpen;				//キー情報（Open）
	/// <summary>
	/// Holds all banner content and is hidden when isBlank is set.
	/// </summary>
	[SerializeField] GameObject _nullRoot;

	GameObject	_receiver;
	/// <summary>
	/// Stays false until Initialize ends, so Update never reads an unset _dispInfo.
	/// </summary>
	bool _isInitialized;		//あと出し対応
	DispRaidBookBannerInfo	_dispInfo;
	/// <summary>
	/// Set by SetupEnable; a false value makes OnClickBanner ignore taps.
	/// </summary>
	bool	_isEnable;
	bool	_isBlank;
	/// <summary>
	/// Keeps falling below zero while the icon is uninitialized, so the first Update after
	/// Initialize refreshes at once if a second has already passed.
	/// </summary>
	float	_updateDuration = kUpdateInterval;

	/// <summary>
	/// Maps each toggle value to its panel; it is filled in Awake, so the switch methods need Awake
	/// to have run.
	/// </summary>
	Dictionary<RaidBookPageAll.ToggleInformation, GameObject>	_mapInfos = new Dictionary<RaidBookPageAll.ToggleInformation, GameObject>();

	/// <summary>
	/// Dims the hero icon for banners that have a condition or are not open.
	/// </summary>
	static readonly Color32 disableColor = new Color32(0x65, 0x76, 0xa9, 0xff);
	static readonly Color32 holdingColor = new Color32(0xee, 0xff, 0x00, 0xff);

	public DispRaidBookBannerInfo dispInfo { get { return _dispInfo; } }

	public bool isBlank 
	{ 
		get { return _isBlank; } 
		set { 
			_isBlank = value; 
			// Blank slots keep the component but hide all content, and taps on them are ignored.
			_nullRoot.SetActive(!isBlank);
		} 
	}

	void Awake()
	{
		// Every card starts hidden; Initialize only turns cards on, never off.
		for(int i = 0; i < _objCardsFront.Length; i++)
		{
			_objCardsFront[i].SetActive(false);
		}
		for (int i = 0; i < _objCardsBack.Length; i++)
		{
			_objCardsBack[i].SetActive(false);
		}
		//表示ステータスをIconクラスで使いやすいように登録
		_mapInfos.Add(RaidBookPageAll.ToggleInformation.Card, _nullCards);
		_mapInfos.Add(RaidBookPageAll.ToggleInformation.Fragment, _nullFragment);
		_mapInfos.Add(RaidBookPageAll.ToggleInformation.Core, _nullCore);
		_mapInfos.Add(RaidBookPageAll.ToggleInformation.WeaponType, _nullWeaponType);
	}

	void Start()
	{
	}

	void Update()
	{
		_updateDuration -= Time.deltaTime;
		// The countdown runs before Initialize too, but no refresh happens until Initialize has
		// set _isInitialized.
		if (_updateDuration <= 0 && _isInitialized)
		{
			_updateDuration = kUpdateInterval;
			UpdateTimeLabel(_dispInfo);
		}
	}

	public void Initialize(DispRaidBookBannerInfo info, RaidBookPageAll.ToggleInformation toggle)
	{
		_dispInfo = info;
		// OnClickBanner later needs this receiver to carry a SeqRaidBook component and to take
		// IRaidBookMessageTarget events.
		_receiver = info._receiver;

		//交換所情報
		if (info._swapCount >= info._swapInfoLimit)
		{
			// A swap count at or above the limit shows only the complete marker.
			_objComplete.SetActive(true);
		}
		else
		{
			// For limit 3 and count 1, front[0], back[1] and back[2] turn on, so both card arrays
			// need at least _swapInfoLimit entries.
			for(int i = 0; i < info._swapInfoLimit; i++)
			{
				if(i < info._swapCount)
				{
					_objCardsFront[i].SetActive(true);
				}
				else
				{
					_objCardsBack[i].SetActive(true);
				}
			}
		}

		//所持数
		_labelHold.text = info._holdNumber.ToString();
		// Shows, for example, 5 beside /10.
		_labelRequire.text = "/" + info._requireNumber;

		SetupCorePattern(info._dropCoreIds);

		//武器情報
		if (info._dropWeaponType < 0)
		{
			// A negative weapon type means none and leaves the label blank.
			_labelWeaponType.text = string.Empty;
		}
		else
		{
			WeaponType weaponType = (WeaponType)info._dropWeaponType;
			_labelWeaponType.text = WeaponTypeExt.GetTypeSting(weaponType);
		}

		SetupFrame(info._keyId);
		LoadCoreIcon(info._dropCoreIds);
		LoadRevenantIcon(info._heroId);
		SetupEnable(info);

		// Fills the time label at once instead of waiting for the first Update tick.
		UpdateTimeLabel(info);

		// A null or empty _raidCondition decides both the lock state and which panel shows.
		bool isLockUncertain = MWStringExtensions.IsNullOrEmpty(info._raidCondition);
		bool isAvailable = false;
		// The lock shows only with an empty condition, a satisfied unlock date and a status other
		// than the two opening ones.
		if(isLockUncertain)
		{
			if(info.isSatisfiedUnlockDate())
			{
				isAvailable = true;
			}
			// The opening statuses override the date check, so an open raid never shows a lock.
			if (info._openStatus == DispRaidBookBannerInfo.OpenStatus.OpeningByRaidKey ||
				info._openStatus == DispRaidBookBannerInfo.OpenStatus.OpeningBySchedule)
			{
				isAvailable = false;
			}
		}
		SetupLockIcon(info._keyId, isAvailable);

		if (isLockUncertain)
		{
			SwitchToggleInformation(toggle);
		}
		else
		{
			// With a condition string, every toggle panel hides before the condition panel shows,
			// and SwitchToggleInformation does nothing while that panel stays active.
			AllHideToggleInformation();
			_nullCondition.SetActive(true);
		}

		// Set last so Update only refreshes a fully built banner.
		_isInitialized = true;
	}

	void SetupFrame(int keyId)
	{
		// Exactly one frame shows; an unknown key id gets the bronze frame.
		switch (keyId)
		{
			case kRaidKeyIdBronze:
				_spriteBronzeFrame.cachedGameObject.SetActive(true);
				_spriteSilverFrame.cachedGameObject.SetActive(false);
				_spriteGoldFrame.cachedGameObject.SetActive(false);
				break;
			case kRaidKeyIdSilver:
				_spriteBronzeFrame.cachedGameObject.SetActive(false);
				_spriteSilverFrame.cachedGameObject.SetActive(true);
				_spriteGoldFrame.cachedGameObject.SetActive(false);
				break;
			case kRaidKeyIdGold:
				_spriteBronzeFrame.cachedGameObject.SetActive(false);
				_spriteSilverFrame.cachedGameObject.SetActive(false);
				_spriteGoldFrame.cachedGameObject.SetActive(true);
				break;
			default:
				// 無いはずはないが念のため
				_spriteBronzeFrame.cachedGameObject.SetActive(true);
				_spriteSilverFrame.cachedGameObject.SetActive(false);
				_spriteGoldFrame.cachedGameObject.SetActive(false);
				break;
		}
	}

	void SetupLockIcon(int keyId, bool isAvailable)
	{
		// Same key id mapping as SetupFrame, but all locks hide when isAvailable is false.
		if (isAvailable)
		{
			switch (keyId)
			{
				case kRaidKeyIdBronze:
					_spriteBronzeLock.cachedGameObject.SetActive(true);
					_spriteSilverLock.cachedGameObject.SetActive(false);
					_spriteGoldLock.cachedGameObject.SetActive(false);
					break;
				case kRaidKeyIdSilver:
					_spriteBronzeLock.cachedGameObject.SetActive(false);
					_spriteSilverLock.cachedGameObject.SetActive(true);
					_spriteGoldLock.cachedGameObject.SetActive(false);
					break;
				case kRaidKeyIdGold:
					_spriteBronzeLock.cachedGameObject.SetActive(false);
					_spriteSilverLock.cachedGameObject.SetActive(false);
					_spriteGoldLock.cachedGameObject.SetActive(true);
					break;
				default:
					// 無いはずはないが念のため
					_spriteBronzeLock.cachedGameObject.SetActive(true);
					_spriteSilverLock.cachedGameObject.SetActive(false);
					_spriteGoldLock.cachedGameObject.SetActive(false);
					break;
			}
		}
		else
		{
			_spriteBronzeLock.cachedGameObject.SetActive(false);
			_spriteSilverLock.cachedGameObject.SetActive(false);
			_spriteGoldLock.cachedGameObject.SetActive(false);
		}
	}

	void LoadRevenantIcon(int heroId)
	{
		string texName = TextureManager.GetHeroIconFileName(heroId);
		// The texture is requested through TextureManager, then the controller waits for it and
		// sets it, with no callback afterward.
		TextureManager.LoadHeroIconTexture(texName);

		TextureController tc = _texIcon.cachedGameObject.GetComponent<TextureController>();
		tc.LoadWaitAndSet (texName, null);
	}

	/// <summary>
	/// Pattern index is count minus one; for example, 3 cores activate _nullCorePattern[2]. A count
	/// above the array length hides every pattern.
	/// </summary>
	void SetupCorePattern(int[] coreIds)
	{
		int corelength = 0;
		if (coreIds != null)
		{
			corelength = coreIds.Length;
		}
		// Null or empty coreIds give a length of 0 and fall into the branch that hides every
		// pattern.
		if (corelength > 0 && corelength <= _nullCorePattern.Length)
		{
			int pettern = corelength - 1;
			for(int i = 0; i < _nullCorePattern.Length; i++)
			{
				if(i == pettern)
				{
					_nullCorePattern[i].SetActive(true);
				}
				else
				{
					_nullCorePattern[i].SetActive(false);
				}
			}
		}
		else
		{
			// 無いはずはないが念のため
			for (int i = 0; i < _nullCorePattern.Length; i++)
			{
				_nullCorePattern[i].SetActive(false);
			}
		}
	}

	GameObject GetCorePattern(int coreLength)
	{
		// Uses the same count-to-index rule as SetupCorePattern and returns null outside 1 to the
		// array length.
		if(coreLength > 0 && coreLength <= _nullCorePattern.Length)
		{
			int pettern = coreLength - 1;
			return _nullCorePattern[pettern];
		}
		return null;
	}

	void LoadCoreIcon(int[] coreIds)
	{
		// Null ids load nothing.
		if (coreIds == null)
		{
			return;
		}

		// This can be null when the core count is out of range, in which case no icons are loaded.
		GameObject corePattern = GetCorePattern(coreIds.Length);
		if (corePattern == null)
		{
			return;
		}

		for(int i = 0; i < coreIds.Length; i++)
		{
			// Each core texture is requested even when its slot child is missing.
			string texName = TextureManager.GetCoreSmallFileName(coreIds[i]);
			TextureManager.LoadCoreTexture(texName);

			// Slots are named by one-based position with two digits: core 0 goes to C_01, core 9
			// to C_10.
			string name = string.Format("C_{0:D2}", i + 1);
			Transform self = corePattern.transform.FindChild(name);
			if (self != null)
			{
				TextureController tc = self.GetComponent<TextureController>();
				tc.LoadWaitAndSet(texName, null);
			}
		}
	}

	void SetupEnable(DispRaidBookBannerInfo info)
	{
		string rankStr = info._raidCondition;
		bool bCanPlay = MWStringExtensions.IsNullOrEmpty(rankStr);
		// Any condition text dims the icon and disables taps without looking at the open status.
		if (!bCanPlay)
		{
			_texIcon.color = disableColor;
			_isEnable = false;

			return;
		}
		DispRaidBookBannerInfo.OpenStatus status = info._openStatus;
		// Statuses not listed here leave _isEnable unchanged.
		switch (status)
		{
			// Only the key opening status shows the open marker, and neither opening status dims
			// the icon.
			case DispRaidBookBannerInfo.OpenStatus.OpeningByRaidKey://keyで開催中
				_nullOpen.SetActive(true);
				_isEnable = true;
				break;
			case DispRaidBookBannerInfo.OpenStatus.OpeningBySchedule://スケジュール管理で開催中
				_isEnable = true;
				break;
			case DispRaidBookBannerInfo.OpenStatus.Closed://終了
			case DispRaidBookBannerInfo.OpenStatus.WillOpenToday:
			case DispRaidBookBannerInfo.OpenStatus.WillOpenSoon:
				// Closed or not-yet-open raids are dimmed but stay tappable once their unlock date
				// is satisfied.
				_texIcon.color = disableColor;
				if (info.isSatisfiedUnlockDate())
				{
					_isEnable = true;
				}
				else
				{
					_isEnable = false;
				}
				break;
		}
	}

	void UpdateTimeLabel(DispRaidBookBannerInfo info)
	{
		// Server time is used only by the WillOpenToday case.
		int nowTime = DataManager.getServerTime();

		string label = string.Empty;
		switch (info._openStatus)
		{
			case DispRaidBookBannerInfo.OpenStatus.Closed://終了
				// Closed shows dashes, and the opening statuses show the time left to the key end
				// or the schedule end.
				label = "-----";
				break;
			case DispRaidBookBannerInfo.OpenStatus.OpeningByRaidKey://keyで開催中
				label = DataManager.getDiffTime(info._endByKey, true);
				break;
			case DispRaidBookBannerInfo.OpenStatus.OpeningBySchedule://スケジュール管理で開催中
				label = DataManager.getDiffTime(info._end, true);
				break;
			case DispRaidBookBannerInfo.OpenStatus.WillOpenToday:
				// Once the schedule end has passed, a fixed end label shows; before that, the
				// start time followed by a trailing mark.
				if (nowTime > info._end)
				{
					label = "本日終了";
				}
				else
				{
					label = info._startTime + "～";
				}
				break;
			case DispRaidBookBannerInfo.OpenStatus.WillOpenSoon://近日公開
				// Coming-soon raids show their start month and day.
				label = info._startMonth.ToString() + "月" + info._startDay.ToString() + "日";
				break;
		}

		// Opening statuses write to the key term label and all others to the schedule label, so
		// exactly one of the two is visible.
		if (info._openStatus == DispRaidBookBannerInfo.OpenStatus.OpeningByRaidKey ||
			info._openStatus == DispRaidBookBannerInfo.OpenStatus.OpeningBySchedule)
		{
			_labelKeyTerm.cachedGameObject.SetActive(true);
			_labelScheduleTerm.cachedGameObject.SetActive(false);
			_labelKeyTerm.text = label;
		}
		else
		{
			_labelKeyTerm.cachedGameObject.SetActive(false);
			_labelScheduleTerm.cachedGameObject.SetActive(true);
			_labelScheduleTerm.text = label;
		}
	}

	//トグルに応じて表示されるパネルを、１つだけ表示することにする
	public void SwitchToggleInformation(RaidBookPageAll.ToggleInformation toggle)
	{
		// While the condition panel shows, toggle changes are ignored.
		if(_nullCondition.activeSelf)
		{
			return;
		}

		// Turns on only the panel whose index equals the toggle value, calls SetActive only when
		// the state changes, and skips missing map entries.
		for (int i = 0; i < kToggleInformationNum; i++)
		{
			bool activate = false;
			if (i == (int)toggle)
			{
				activate = true;
			}
			
			GameObject toggleInfo = _mapInfos.GetValue((RaidBookPageAll.ToggleInformation)i);
			if (toggleInfo != null)
			{
				if (activate != toggleInfo.activeSelf)
				{
					toggleInfo.SetActive(activate);
				}
			}
		}
	}
	
	void AllHideToggleInformation()
	{
		// Hides each registered panel that is active.
		for (int i = 0; i < kToggleInformationNum; i++)
		{
			GameObject toggleInfo = _mapInfos.GetValue((RaidBookPageAll.ToggleInformation)i);
			if (toggleInfo != null)
			{
				if (toggleInfo.activeSelf)
				{
					toggleInfo.SetActive(false);
				}
			}
		}
	}

	public void OnClickBanner()
	{
		// Blank or disabled banners ignore taps without playing the sound.
		if (_isBlank)
		{
			return;
		}

		if (!_isEnable)
		{
			return;
		}
		Sound.SE.PlaySE ("SE_HANYOU_TOUCH_04");

		bool canMoveRaid = true;
		// A raid still marked as opening whose _end has passed by server time cannot be entered,
		// but the click is still forwarded with false.
		if (_dispInfo._openStatus == DispRaidBookBannerInfo.OpenStatus.OpeningByRaidKey ||
			_dispInfo._openStatus == DispRaidBookBannerInfo.OpenStatus.OpeningBySchedule)
		{
			int nowTime = DataManager.getServerTime();
			if(nowTime > _dispInfo._end)
			{
				//時刻追い越し対応
				canMoveRaid = false;
			}
		}
		int raidId = _dispInfo._raidId;
		// The raid mode and id are stored before the click is forwarded.
		DataManager.localMap.SetRaidMode (LocalDataMap.RaidMode.RaidBook, raidId);

		//戻り時戻り位置再現のためsaveしておく
		SeqRaidBook seqRaidBook = _receiver.GetComponent<SeqRaidBook>();
		// Saving page type, scroll value and sort state lets the raid book return to the same
		// spot, and this needs a SeqRaidBook on _receiver.
		DataManager.localMap.SetRaidBookInfo
			(
			seqRaidBook.currentPageType,
			seqRaidBook.GetCurrentPageScrollBarValue(),
			seqRaidBook.GetSortButtonStatus()
			);

		//シーケンスにバナーのクリックを通知する
		ExecuteEvents.Execute<IRaidBookMessageTarget>
		(
			_receiver,
			null,
			(x, y) => x.ProcessOnClickBanner(canMoveRaid)
		);
	}
}
