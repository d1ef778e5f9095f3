/*
 * Draws one raid book banner from a DispRaidBookBannerInfo and handles taps on it. Initialize
 * fills the count labels and cards, shows the core pattern and icons, chooses frame and lock
 * sprites by key id, loads banner and fragment textures, lets SetupEnable decide the label, tint
 * and whether the banner is tappable, and sizes the collider. Once initialized, Update refreshes
 * the remaining-time label about once per second while the raid is open and enabled. A tap saves
 * the raid and page state to the local map data and sends ProcessOnClickBanner to the receiver.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class RaidBookBanner : BaseObject {

	[SerializeField]
	private UITexture _texBanner;

	[SerializeField]
	private UISprite _spriteBronzeFrame = null;
	[SerializeField]
	private UISprite _spriteSilverFrame = null;
	[SerializeField]
	private UISprite _spriteGoldFrame = null;

	[SerializeField]
	private UISprite _spriteBronzeLock = null;
	[SerializeField]
	private UISprite _spriteSilverLock = null;
	[SerializeField]
	private UISprite _spriteGoldLock = null;

	[SerializeField]
	private UITexture _texFragment;

	[SerializeField]
	private GameObject _nullInformation = null;
	[SerializeField]
	private UILabel _labelTerm = null;
	[SerializeField]
	private UILabel _labelHold = null;
	[SerializeField]
	private UILabel _labelRequire = null;

	[SerializeField]
	private GameObject[] _objCardsFront = null;
	[SerializeField]
	private GameObject[] _objCardsBack = null;
	[SerializeField]
	private GameObject _objComplete = null;
	[SerializeField]
	private GameObject _nullCore = null;
	[SerializeField]
	private GameObject[] _nullCorePattern = null;

	[SerializeField]
	private GameObject _nullCondition = null;
	[SerializeField]
	private UILabel _labelCondition = null;

	[SerializeField]
	private GameObject _nullOpen = null;

	[SerializeField]
	private BoxCollider _collider = null;

	private GameObject _receiver = null;

	private bool _isInitialized = false;

	private DispRaidBookBannerInfo _dispInfo;

	/// <summary>
	/// The disabled tint dims the banner texture when the raid is not open or a condition is unmet;
	/// the holding color marks the term label while open.
	/// </summary>
	private readonly static Color32 disableColor = new Color32(101, 118, 169, 255);
	private readonly static Color32 holdingColor = new Color32(238, 255, 0, 255);

	/// <summary>
	/// Set by SetupEnable; gates both taps and the per-second time refresh.
	/// </summary>
	private bool _isEnable = false;

	/// <summary>
	/// Countdown in seconds to the next time-label refresh, reset to kUpdateInterval after each
	/// one.
	/// </summary>
	private float _updateDuration = 1.0f;

	const float kUpdateInterval = 1.0f;

	void Awake() {
		// All card faces start hidden, so Initialize only has to turn on the ones it needs.
		for (int i = 0; i < _objCardsFront.Length; i++) {
			_objCardsFront [i].SetActive (false);
		}
		for (int i = 0; i < _objCardsBack.Length; i++) {
			_objCardsBack [i].SetActive (false);
		}
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		_updateDuration -= Time.deltaTime;
		// Before Initialize the countdown keeps falling past zero, so the first frame after
		// Initialize refreshes right away; the flag also keeps _dispInfo from being read while
		// null.
		if (_updateDuration <= 0.0f && _isInitialized) {
			_updateDuration = kUpdateInterval;
			if (_dispInfo._openStatus == DispRaidBookBannerInfo.OpenStatus.OpeningByRaidKey || _dispInfo._openStatus == DispRaidBookBannerInfo.OpenStatus.OpeningBySchedule) {
				if (_isEnable) {
					// Uses _end for both open statuses; key entries from both list builders use
					// the unlock window as schedule, so _end there equals _endByKey.
					SetHoldingTime (_dispInfo._end);
				}
			}
		}
	}
		
	public void Initialize(DispRaidBookBannerInfo info, Type type) {

		_receiver = info._receiver;

		_labelHold.text = info._holdNumber.ToString ();
		_labelRequire.text = "/" + info._requireNumber;

		// With all steps done only the complete mark shows; otherwise there is one card per step,
		// fronts for paid steps and backs for the rest. With a limit of 3 and a count of 1: front
		// 0, back 1, back 2. The card arrays need at least _swapInfoLimit entries.
		if (info._swapCount >= info._swapInfoLimit) {
			_objComplete.SetActive (true);
		} else {
			for (int i = 0; i < info._swapInfoLimit; i++) {
				if (i < info._swapCount) {
					_objCardsFront [i].SetActive (true);
				} else {
					_objCardsBack [i].SetActive (true);
				}
			}
		}

		SetupCorePattern (info._dropCoreIds);

		SetupFrame (info._keyId);

		LoadCoreIcon (info._dropCoreIds);

		LoadBanner (info._heroId);

		SetupEnable (info);

		// The fragment icon and the lock icon are considered only when no condition text is
		// pending.
		bool isLoadFragment = string.IsNullOrEmpty (info._raidCondition);
		if (isLoadFragment) {
			LoadFragmentIcon (info._heroId);
		} else {
			_texFragment.cachedGameObject.SetActive (false);
		}

		// The lock shows when the unlock date has been reached and the raid is not open; with
		// pending condition text it stays hidden.
		bool isAvailableUnlocing = false;
		if (isLoadFragment) {
			if (info.isSatisfiedUnlockDate ()) {   // 掲載日かどうか
				isAvailableUnlocing = true;
			}
			// 期間中は鍵アイコンに関しては非表示
			if( info._openStatus == DispRaidBookBannerInfo.OpenStatus.OpeningByRaidKey || info._openStatus == DispRaidBookBannerInfo.OpenStatus.OpeningBySchedule ) { 
				isAvailableUnlocing = false;
			}
		}
		SetupLockIcon(info._keyId, isAvailableUnlocing);

		// ShortSize hides the information block and uses a 152-high collider centered on the
		// banner; full size uses a 222-high collider shifted 35 down.
		if (type == Type.ShortSize) {
			_collider.center = new Vector3 (0f, 0f, 0f);
			_collider.size = new Vector3 (352f, 152f, 1f);
			_nullInformation.SetActive (false);
		} else {
			_collider.center = new Vector3 (0f, -35f, 0f);
			_collider.size = new Vector3 (352f, 222f, 1f);
		}

		// Stored last, after every view step, so Update starts only with a fully set banner.
		_dispInfo = info;
		_isInitialized = true;
	}

	/// <summary>
	/// Key id 200001 shows bronze, 200002 silver and 200003 gold; any other id falls back to
	/// bronze.
	/// </summary>
	private void SetupFrame(int keyId) {
		switch (keyId) {
		case 200001:
			_spriteBronzeFrame.cachedGameObject.SetActive (true);
			_spriteSilverFrame.cachedGameObject.SetActive (false);
			_spriteGoldFrame.cachedGameObject.SetActive (false);
			break;
		case 200002:
			_spriteBronzeFrame.cachedGameObject.SetActive (false);
			_spriteSilverFrame.cachedGameObject.SetActive (true);
			_spriteGoldFrame.cachedGameObject.SetActive (false);
			break;
		case 200003:
			_spriteBronzeFrame.cachedGameObject.SetActive (false);
			_spriteSilverFrame.cachedGameObject.SetActive (false);
			_spriteGoldFrame.cachedGameObject.SetActive (true);
			break;
		default:
			_spriteBronzeFrame.cachedGameObject.SetActive (true);
			_spriteSilverFrame.cachedGameObject.SetActive (false);
			_spriteGoldFrame.cachedGameObject.SetActive (false);
			break;
		}
	}

	/// <summary>
	/// Same key id to color mapping as SetupFrame; when not available all three locks are hidden.
	/// </summary>
	private void SetupLockIcon(int keyId, bool isAvailable) {
		if (isAvailable) {			
			switch (keyId) {
			case 200001:
				_spriteBronzeLock.cachedGameObject.SetActive (true);
				_spriteSilverLock.cachedGameObject.SetActive (false);
				_spriteGoldLock.cachedGameObject.SetActive (false);
				break;
			case 200002:
				_spriteBronzeLock.cachedGameObject.SetActive (false);
				_spriteSilverLock.cachedGameObject.SetActive (true);
				_spriteGoldLock.cachedGameObject.SetActive (false);
				break;
			case 200003:
				_spriteBronzeLock.cachedGameObject.SetActive (false);
				_spriteSilverLock.cachedGameObject.SetActive (false);
				_spriteGoldLock.cachedGameObject.SetActive (true);
				break;
			default:
				_spriteBronzeLock.cachedGameObject.SetActive (true);
				_spriteSilverLock.cachedGameObject.SetActive (false);
				_spriteGoldLock.cachedGameObject.SetActive (false);
				break;
			}			
		} else {
			_spriteBronzeLock.cachedGameObject.SetActive (false);
			_spriteSilverLock.cachedGameObject.SetActive (false);
			_spriteGoldLock.cachedGameObject.SetActive (false);
		}
	}

	private void LoadFragmentIcon(int heroId) {
		string filename = TextureManager.GetHeroFragmentFileName (heroId);
		TextureManager.LoadHeroFragmentTexture (filename);
		TextureController tc = _texFragment.cachedGameObject.GetComponent<TextureController> ();
		tc.LoadWaitAndSet (filename, null);
	}

	private void LoadBanner(int heroId) {
		// The hero id is zero-padded to four digits, so hero 12 loads bnr_raid_0012_home.
		string filename = string.Format ("bnr_raid_{0:D4}_home", heroId);
		TextureManager.LoadBanner (filename);		
		TextureController tc = _texBanner.cachedGameObject.GetComponent<TextureController> ();
		tc.LoadWaitAndSet (filename, null);
	}

	private void SetupCorePattern(int[] coreIds) {
		int coreLength = 0;
		if (coreIds != null) {
			coreLength = coreIds.Length;
		}
		// Pattern index = core count - 1. For example, 3 cores use pattern 2. A count of zero, or
		// one above the pattern array length, shows no pattern.
		if (coreLength > 0 && coreLength <= _nullCorePattern.Length) {
			int arrayIndex = coreLength - 1;
			for (int i = 0; i < _nullCorePattern.Length; i++) {
				if (i == arrayIndex) {
					_nullCorePattern[i].SetActive(true);
				} else {
					_nullCorePattern[i].SetActive(false);
				}
			}
		} else {
			for (int i = 0; i < _nullCorePattern.Length; i++) {
				_nullCorePattern[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Same index rule as SetupCorePattern: count n picks pattern n-1, and out-of-range counts give
	/// null.
	/// </summary>
	private GameObject GetCorePattern(int coreLength) {
		if (coreLength > 0 && coreLength <= _nullCorePattern.Length) {
			int arrayIndex = coreLength - 1;
			return _nullCorePattern [arrayIndex];
		}
		return null;
	}

	/// <summary>
	/// Each core i loads into the pattern child named C_01, C_02 and so on, and a missing child is
	/// skipped. With no matching pattern the whole core block is hidden, while null ids leave it as
	/// it was.
	/// </summary>
	private void LoadCoreIcon(int[] coreIds) {
		if (coreIds == null) {
			return;
		}
		GameObject corePattern = GetCorePattern (coreIds.Length);
		if (corePattern != null) {			
			for (int i = 0; i < coreIds.Length; i++) {
				string filename = TextureManager.GetCoreSmallFileName (coreIds[i]);	// コアID
				TextureManager.LoadCoreTexture (filename);
				string childName = string.Format("C_{0:D2}", (i+1));
				Transform coreTransform = corePattern.transform.FindChild (childName); // Cn
				if ( coreTransform != null) { 
					TextureController tc = coreTransform.GetComponent<TextureController> ();
					tc.LoadWaitAndSet (filename, null);
				}
			}			
		} else {
			_nullCore.SetActive (false);
		}
	}

	private void SetupEnable(DispRaidBookBannerInfo info) {
		// Start and end times form the default label; open statuses overwrite it with the
		// remaining time.
		_labelTerm.text = info._startTime + "～" + info._endTime;
		string condition = info._raidCondition;
		bool _isSatisfiedCondition = string.IsNullOrEmpty (condition);
		// Pending condition text overrides any status: the banner is dimmed, the condition is
		// shown and taps are disabled.
		if (_isSatisfiedCondition == false) {
			_texBanner.color = disableColor;
			_nullCondition.SetActive (true);
			_labelCondition.text = condition;
			_isEnable = false;
		} else {
			switch (info._openStatus) {
			case DispRaidBookBannerInfo.OpenStatus.OpeningByRaidKey:
				_nullOpen.SetActive (true);
				SetHoldingTime (info._endByKey);
				_labelTerm.color = holdingColor;
				_isEnable = true;
				break;
			case DispRaidBookBannerInfo.OpenStatus.OpeningBySchedule:
				SetHoldingTime (info._end);
				_labelTerm.color = holdingColor;
				_isEnable = true;
				break;
			case DispRaidBookBannerInfo.OpenStatus.WillOpenToday:
				// 本日開催
				// 時刻判定必須
				int nowTime = DataManager.getServerTime();
				// Past today's end the term becomes a fixed ended-today label; the dimmed banner
				// stays tappable once the unlock date is reached.
				if( nowTime > info._end ) { 
					_labelTerm.text= "本日終了";
				}
				_texBanner.color = disableColor;
				if (info.isSatisfiedUnlockDate ()) {
					_isEnable = true;
				} else {
					_isEnable = false;
				}
				break;
			case DispRaidBookBannerInfo.OpenStatus.WillOpenSoon:
				// 次回開催予定
				_texBanner.color = disableColor;
				if (info.isSatisfiedUnlockDate ()) {
					_isEnable = true;
				} else {
					_isEnable = false;
				}
				break;
			case DispRaidBookBannerInfo.OpenStatus.Closed:
				// 次回開催未定
				_texBanner.color = disableColor;
				if (info.isSatisfiedUnlockDate ()) {
					_isEnable = true;
				} else {
					_isEnable = false;
				}
				break;
			default:
				break;
			}
		}
	}

	private void SetHoldingTime(int endTime) {
		_labelTerm.text = DataManager.getDiffTime (endTime, true);
	}

	/// <summary>
	/// Ignored unless enabled. A raid that was open at Initialize but has since passed _end still
	/// sends the event, with canMoveRaid false. Raid mode and page state are saved before the
	/// event, and _receiver must carry a SeqRaidBook.
	/// </summary>
	public void OnClickBanner() {
		if (_isEnable == false) {
			return;
		}

		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04", null);

        bool canMoveRaid = true;
        if( _dispInfo._openStatus == DispRaidBookBannerInfo.OpenStatus.OpeningByRaidKey
        || _dispInfo._openStatus == DispRaidBookBannerInfo.OpenStatus.OpeningBySchedule ) {
            int now = DataManager.getServerTime();
            if (now > _dispInfo._end) {
                canMoveRaid = false;
            }
        }

        int raidId = _dispInfo._raidId;

		DataManager.localMap.SetRaidMode (LocalDataMap.RaidMode.RaidBook, raidId);

		SeqRaidBook instance = _receiver.GetComponent<SeqRaidBook>();
		DataManager.localMap.SetRaidBookInfo (instance.currentPageType, instance.GetCurrentPageScrollBarValue(), instance.GetSortButtonStatus());

		ExecuteEvents.Execute<IRaidBookMessageTarget>(_receiver, null, (x, y) => x.ProcessOnClickBanner(canMoveRaid));    
   	}

	/// <summary>
	/// ShortSize drops the information block and shrinks the collider; FullSize keeps both.
	/// </summary>
	public enum Type {
		FullSize = 0,
		ShortSize,
	}
}
