/*
 * Fills a raid detail panel from a DispRaid: banner, remaining time, fragment image, owned and
 * required counts, hero name, stand image, job and rarity, core widgets and key item counts.
 * Refresh is the entry point and caches the raid setting, which Update then uses to re-read the
 * active holding time from server time once per interval. Each count is drawn as two digit sprites
 * picked from s_spnumArr by tens and units. Reset wires the serialized references by child path.
 */
using UnityEngine;

public class RaidDetail : BaseObject
{
	
	[SerializeField] private UILabel _labelHoldingTime;
	[SerializeField] private UILabel _labelName;
	[SerializeField] private UILabel _labelKana;
	[SerializeField] private TextureController _texCtrTitle;
	[SerializeField] private TextureController _texCtrStand;
	[SerializeField] private TextureController _texCtrShadow;
	[SerializeField] private TextureController _texCtrFragment;
	[SerializeField] private UISprite _spriteJob;
	[SerializeField] private UISprite _spriteFragOwnL;
	[SerializeField] private UISprite _spriteFragOwnR;
	[SerializeField] private UISprite _spriteFragMaxL;
	[SerializeField] private UISprite _spriteFragMaxR;
	[SerializeField] private UISprite _spriteRarityIcon;
	[SerializeField] private UISprite[] _spriteRarityArr;
	[SerializeField] private UISprite _spriteCoreBG;
	[SerializeField] private RaidDetailCore[] _widgetCoreArr;
	
	[SerializeField] private UILabel[] _labelKeyArr;
	[SerializeField] private UILabel _labelSkip;
	[SerializeField] private GameObject _NullKey;
	[SerializeField] private GameObject _NullSkip;


	
	private RaidSetting _cachedRaidSetting;
	/// <summary>
	/// Once true, SetRevenant no longer loads the stand and shadow textures, so they keep the first
	/// hero this instance showed.
	/// </summary>
	private bool _textureLoadDone = false;
	private float _updateDuration = kUpdateInterval;
	
	private const float kUpdateInterval = 1f;
	private const string kSpNumNamePrefix = "RaidEve_Gui_fragmentnum_";

	//-----------------------------------------------------------
	// private
	//-----------------------------------------------------------
	private static readonly string[] s_spnumArr = new string[]
	{
		"RaidEve_Gui_fragmentnum_00", "RaidEve_Gui_fragmentnum_01",
		"RaidEve_Gui_fragmentnum_02", "RaidEve_Gui_fragmentnum_03",
		"RaidEve_Gui_fragmentnum_04", "RaidEve_Gui_fragmentnum_05",
		"RaidEve_Gui_fragmentnum_06", "RaidEve_Gui_fragmentnum_07",
		"RaidEve_Gui_fragmentnum_08", "RaidEve_Gui_fragmentnum_09",
	};

	/// <summary>
	/// Indexed directly by hero rarity in SetRevenant; indices 0 to 3 give a null sprite name and
	/// only 4 and 5 have names.
	/// </summary>
	private static readonly string[] s_rarityIconArr = new string[]
	{
		null,
		null,
		null,
		null,
		"RaidEve_Rarity_tex_SR",
		"RaidEve_Rarity_tex_SSR",
	};

	//-----------------------------------------------------------
	private void Update()
	{
		// The interval is reset rather than reduced by the overshoot. While no setting is cached
		// the counter keeps falling, so the first frame after a setting is cached refreshes at
		// once.
		_updateDuration -= Time.deltaTime;
		if (_updateDuration <= 0f && _cachedRaidSetting != null)
		{
			_updateDuration = kUpdateInterval;
			var ht = _cachedRaidSetting.FindActiveHoldingTime(DataManager.getServerTime());
			SetHoldingTime(ht);
		}
	}

	//-----------------------------------------------------------
	public void SetOwnedFragment(int n)
	{
		// Tens go in the left sprite and units in the right, so n = 27 shows indices 2 and 7. A
		// single digit hides the left sprite but still sets it to index 0, which
		// EnableOwnedFragment relies on. A negative n leaves both sprites unchanged.
		if (n >= 10)
		{
			_spriteFragOwnL.enabled = true;
			_spriteFragOwnL.spriteName = s_spnumArr[(n/10)];
			_spriteFragOwnR.spriteName = s_spnumArr[(n%10)];
		}
		else if (n >= 0)
		{
			_spriteFragOwnL.enabled = false;
			_spriteFragOwnL.spriteName = s_spnumArr[0];
			_spriteFragOwnR.spriteName = s_spnumArr[n];
		}
	}

	public void EnableOwnedFragment(bool b)
	{
		WidgetUtil.SafeEnableWidget(_spriteFragOwnL, b);
		WidgetUtil.SafeEnableWidget(_spriteFragOwnR, b);
		// Re-enabling would reveal the left digit of a single-digit count, because
		// SetOwnedFragment leaves it at s_spnumArr[0]; that case is hidden again here.
		if (_spriteFragOwnL != null && _spriteFragOwnL.spriteName == s_spnumArr[0])
		{
			_spriteFragOwnL.enabled = false;
		}
	}

	//-----------------------------------------------------------
	public void Refresh(DispRaid diInfo)
	{
		RaidSetting raid = diInfo.setting;
		int ownFragment = diInfo.own;
		// A null setting exits before caching, so the timer keeps following the previously shown
		// raid.
		if (raid == null)
			return;
		_cachedRaidSetting = raid;
		//バナー
		SetTitle(raid.info_img);
		//残り時間
		var ht = raid.FindActiveHoldingTime(DataManager.getServerTime());
		SetHoldingTime(ht);
		//フラグメント画像
		RaidFragment rf = DataManager.raid.GetFragment(raid.fragment_item_id);
		if(rf != null)
			SetFragment(rf.hero_id);
		
		heroCharaParameter param = DataManager.hero.get(diInfo.heroID);
		//従属者情報
		SetRevenant(param);
		//持っているフラグメントの枚数
		SetOwnedFragment(ownFragment);
		//レイドに必要な枚数
		SetMax(diInfo.requireCnt);
		
		//以下コア・キー
		//コア情報
		int[] coreArr = raid.potential_item_list;
		// Only one core widget is shown: the one whose index is the core count minus one. For
		// example, three IDs show _widgetCoreArr[2], which receives all three. This expects at
		// least coreArr.Length widgets, and that widget must have one texture slot per ID or
		// SetCore ignores the call.
		if (coreArr != null && coreArr.Length >= 1)
		{
			WidgetUtil.SafeEnableWidget(_spriteCoreBG, true);
			int lastIndex = coreArr.Length - 1;
			for (int i = 0; i < _widgetCoreArr.Length; i++)
			{
				_widgetCoreArr[i].SetActiveImpl(i == lastIndex);
			}
			RaidDetailCore core = _widgetCoreArr[lastIndex];
			core.SetCore(coreArr);
		}
		else
		{
			WidgetUtil.SafeEnableWidget(_spriteCoreBG, false);
			for (int i = 0; i < _widgetCoreArr.Length; i++)
			{
				_widgetCoreArr[i].SetActiveImpl(false);
			}
		}

		//↓ここからキー
		for(int i = 0; i < _labelKeyArr.Length; i++)
		{
			UILabel label = _labelKeyArr[i];
			// Key counts come from consecutive item IDs starting at 200001, so label 0 reads
			// 200001 and label 2 reads 200003; the label order in Reset fixes which item each
			// label shows.
			int itemId = 200001 + i;
			int num = DataManager.user.player.GetOwnItem(itemId);
			label.text = num + "個";
		}
	}
	
	//-----------------------------------------------------------
	// 原点：右上
	private void SetHoldingTime(RaidSetting.HoldingTime time)
	{
		// When no holding time is found for the server time, the label shows a dash placeholder
		// instead of a countdown.
		if (_labelHoldingTime != null) {
			if(time != null) {
				_labelHoldingTime.text = DataManager.getDiffTime(time.end,true);
			}
			else {
				_labelHoldingTime.text = "-----";
			}
			
		}
	}
	
	// 原点：左上
	private void SetTitle(string sz)
	{
		if(_texCtrTitle != null)
		{
			// The load is requested first and the current texture is set to null. The controller
			// then waits for the same file name to finish before applying it.
			TextureManager.LoadRaidTexture(sz);			
			_texCtrTitle.SetMainTexture(null);
			_texCtrTitle.LoadWaitAndSet(sz);
		}
	}
	
	// 原点：左下
	private void SetFragment(int heroID)
	{
		if(_texCtrFragment != null)
		{
			string fileName = TextureManager.GetHeroFragmentFileName(heroID);
			TextureManager.LoadHeroFragmentTexture(fileName);
			_texCtrFragment.SetMainTexture(null);
			_texCtrFragment.LoadWaitAndSet(fileName);
		}
	}
	
	//	原点：下
	private void SetRevenant(heroCharaParameter param)
	{
		if(param == null) return;
		if(_labelName != null)
			_labelName.text = param.name;
		if(_labelKana != null)
			_labelKana.text = param.name_kana;
		
		// The flag is set before loading, so a later Refresh for another hero keeps this stand
		// image. The shadow reuses the stand's file name.
		if(_texCtrStand != null && _textureLoadDone == false)
		{
			_textureLoadDone = true;
			string fileName = TextureManager.GetPartyCharaStandFileName(param.cid);
			TextureManager.LoadPartyCharaStand(fileName);
			_texCtrStand.LoadWaitAndSet(fileName);
			if(_texCtrShadow != null)
				_texCtrShadow.LoadWaitAndSet(fileName);
		}
		if(_spriteJob != null)
			_spriteJob.spriteName = MapUtil.GetJobIconName(param.job_type,param.main_weapon_id);
		if (_spriteRarityIcon != null)
		{
			_spriteRarityIcon.spriteName = s_rarityIconArr[param.rarity];
		}
		
		// Stars update only when exactly five are wired. Star i is lit when i < rarity, so rarity
		// 3 lights stars 0 to 2 and hides 3 and 4. Null entries are skipped.
		if (_spriteRarityArr != null && _spriteRarityArr.Length == 5)
		{
			int rarity = param.rarity;
			for (int i = 0; i < _spriteRarityArr.Length; ++i)
			{
				UISprite sprObj = _spriteRarityArr[i];
				if (null == sprObj)
				{
					continue;
				}
				
				sprObj.enabled = (i < rarity);
			}
		}
	}
	

	/// <summary>
	/// Once the skip guide has been read, the key and skip nodes are mutually exclusive: locked
	/// shows keys and hides skip, unlocked does the reverse. Before it is read, skip stays hidden
	/// whatever enableLock is.
	/// </summary>
	public void LockRefresh(bool enableLock)
	{
		// スキップガイド未読ならスキップは非表示にする
		if (DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_RAID_SKIP_GUIDE) == false)
		{
			_NullSkip.SetActive(false);
		}
		else
		{
			_NullSkip.SetActive(!enableLock);
		}

		_NullKey.SetActive(enableLock);
	}

	//	原点：右下
	private void SetMax(int max)
	{
		// The layout differs from the owned count: a single digit goes into the left sprite and
		// the right sprite is hidden, so 7 shows index 7 on the left and 12 shows 1 and 2. Zero or
		// less leaves the sprites unchanged.
		if (max >= 10)
		{
			_spriteFragMaxR.enabled = true;
			_spriteFragMaxL.spriteName = s_spnumArr[(max/10)];
			_spriteFragMaxR.spriteName = s_spnumArr[(max%10)];
		}
		else if (max >= 1)
		{
			_spriteFragMaxR.enabled = false;
			_spriteFragMaxL.spriteName = s_spnumArr[max];
		}
	}

	//-----------------------------------------------------------
	private void Reset()
	{
		// Unity calls Reset in the editor when the component is added or reset. Every reference is
		// looked up by a fixed child path, so renamed nodes leave their fields null.
		Transform my = cachedTransform;
		_labelHoldingTime = WidgetUtil.FindChildByPath<UILabel>(my, "anchor_Right/PanelTimeAnd/null_LeftTime/LabelLimitTime");
		_texCtrTitle = WidgetUtil.FindChildByPath<TextureController>(my, "anchor_TopLeft/PanelTitle/TextureTitle");
		_labelKeyArr = new UILabel[]
		{
			WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "anchor_Btm/Key/null_Key_01/Label_Num"),
			WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "anchor_Btm/Key/null_Key_02/Label_Num"),
			WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "anchor_Btm/Key/null_Key_03/Label_Num"),
		};
		_labelSkip = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "anchor_Btm/Skip/null_Skip/Label_Num");
		_NullKey = WidgetUtil.FindChildByPath<Transform>(cachedTransform, "anchor_Btm/Key").gameObject;
		_NullSkip = WidgetUtil.FindChildByPath<Transform>(cachedTransform, "anchor_Btm/Skip").gameObject;
		Transform RaidDetail = cachedTransform.FindChild("anchor_Left/PanelRaidDetail");
		
		_labelName = WidgetUtil.FindChildByPath<UILabel>(RaidDetail, "Object_Revenant_Name_set/LabelName");
		_labelKana = WidgetUtil.FindChildByPath<UILabel>(RaidDetail, "Object_Revenant_Name_set/LabelNameKana");
		_texCtrStand = WidgetUtil.FindChildByPath<TextureController>(RaidDetail, "null_cha/Texture");
		_texCtrShadow = WidgetUtil.FindChildByPath<TextureController>(RaidDetail, "null_cha/Texture_shadow");
		_texCtrFragment = WidgetUtil.FindChildByPath<TextureController>(RaidDetail, "slider/TextureFragment");
		_spriteJob = WidgetUtil.FindChildByPath<UISprite>(RaidDetail, "Object_Revenant_Name_set/SpriteJob");
		
		_spriteFragOwnL = WidgetUtil.FindChildByPath<UISprite>(RaidDetail, "slider/Fragment_num00");
		_spriteFragOwnR = WidgetUtil.FindChildByPath<UISprite>(RaidDetail, "slider/Fragment_num01");
		_spriteFragMaxL = WidgetUtil.FindChildByPath<UISprite>(RaidDetail, "slider/Fragment_num02");
		_spriteFragMaxR = WidgetUtil.FindChildByPath<UISprite>(RaidDetail, "slider/Fragment_num03");
		
		_spriteRarityIcon = WidgetUtil.FindChildByPath<UISprite>(RaidDetail, "Object_Revenant_Name_set/obj_rarity/rarity");
		
		_spriteCoreBG = WidgetUtil.FindChildByPath<UISprite>(RaidDetail, "Core/Base");

		_spriteRarityArr = new UISprite[5];
		Transform tmpObj = RaidDetail.FindChild("Object_Revenant_Name_set/obj_rarity");
		
		_spriteRarityArr[0] = WidgetUtil.FindChildByPath<UISprite>(tmpObj, "rarity_01");
		_spriteRarityArr[1] = WidgetUtil.FindChildByPath<UISprite>(tmpObj, "rarity_02");
		_spriteRarityArr[2] = WidgetUtil.FindChildByPath<UISprite>(tmpObj, "rarity_03");
		_spriteRarityArr[3] = WidgetUtil.FindChildByPath<UISprite>(tmpObj, "rarity_04");
		_spriteRarityArr[4] = WidgetUtil.FindChildByPath<UISprite>(tmpObj, "rarity_05");


		// The order follows the hierarchy, and Refresh picks a widget by its index in this order.
		_widgetCoreArr = GetComponentsInChildren<RaidDetailCore>();
	}
}
