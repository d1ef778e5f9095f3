/*
 * Shows one event card. Refresh sets the title texture and picks the banner name: great battles
 * build it from the current great battle ID, other events take it from the info. The banner is
 * loaded with the loader for the event type and shown in either the normal or the locked banner
 * widget. The card also shows the time left until the end, the raid unlock condition while it is
 * unmet, and a clear marker. Taps from the trigger wired in Reset go to the SetClickCallback
 * handler with the Init index. SetRaidCondition empties that trigger's onClick while the condition
 * is shown.
 */
using System;
using UnityEngine;

public class TDEventElem : BaseObject, ScrollViewWithAutoScroll.IElem
{
	// プレファブのAssets/~/**.prefab部分
	public const string kResPath = "2D_WC/Prefab/Map/TimeDrive/TDEventElem";

	// Unityセットアップ項目ここから
	[SerializeField]
	private TextureController _texCtrTitle      = null;
	[SerializeField]
	private TextureController _texCtrBanner     = null;
	[SerializeField]
	private TextureController _texCtrBannerLock = null;
	[SerializeField]
	private UILabel _labelHoldingTime           = null;

	[SerializeField]
	private GameObject _goNullRaidCondition     = null;
	[SerializeField]
	private UILabel _labelRaidCondition         = null;

	[SerializeField]
	private UIEventTrigger _evtri               = null;
	[SerializeField]
	private GameObject _goNullComplete          = null;
	// Unityセットアップ項目ここまで

	private TDEventElem.InitDesc _initdesc;
	private Action<int> _onClickElem            = null;

	public void SetClickCallback(Action<int> a)
	{
		this._onClickElem = a;
	}

	//選択要素にフォーカスをあてる(Center On Centerが呼ばれる時に呼ぶ)
	public void SetFocus(bool b)
	{
	}

	public void Init(TDEventElem.InitDesc desc)
	{
		this._initdesc = desc;
	}

	public void Refresh(DispTDEventInfo info)
	{
		if(info == null)
		{
			return;
		}
		//タイトルテキストロード
		SetTitle(info.GetTitleBannerName(), info._evType);

		//グレートバトルだけバナーがサーバから設定されていない。
		//現在のグレートバトルIDを元に画像ファイル名を作る。

		string banner = string.Empty;
		if(info._evType == DispTDEventInfo.EventType.GreatBattle)
		{
			int no = GreatBattle.MetaDataManager.GetInstance().GetCurrentGreatBattleId();
			// For example, great battle ID 12 gives "greatbattle_0012_timedrive".
			banner = string.Format("greatbattle_{0:D4}_timedrive",no);
		}
		else
		{
			banner = info._banner;
		}


		//バナーテキストロード
		SetBanner(info._evType, banner,  info.IsClearedRaidCondition());

		//終了時刻
		SetLeftTime(info._start, info._end, info._evType);

		// レイド解放条件のバナー表示
		SetRaidCondition(!info.IsClearedRaidCondition(), info._raidCondition);
		
		//クリア済みの場合はクリア表示
		WidgetUtil.SafeSetActive(_goNullComplete, info._isCleared);
	}

	private void SetTitle(string texName, DispTDEventInfo.EventType type)
	{
		if (_texCtrTitle != null)
		{
			// Great battle titles load from great battle banner textures and all other titles from
			// timeleap textures.
			if(type == DispTDEventInfo.EventType.GreatBattle)
			{
				TextureManager.LoadGreatBattleBannerTexture(texName);
			}
			else
			{
				TextureManager.LoadTimeleapTexture(texName);
			}
			_texCtrTitle.SetMainTexture(null);
			_texCtrTitle.LoadWaitAndSet(texName, null);
		}
	}

	private void SetBanner(DispTDEventInfo.EventType type,string texName, bool isEnable)
	{
		// An empty name leaves both banner widgets as they were, including which one is enabled.
		if (string.IsNullOrEmpty(texName))
		{
			return;
		}

		// An event type not listed loads nothing here, but the name is still assigned below.
		switch(type)
		{
			case DispTDEventInfo.EventType.Raid:
				TextureManager.LoadRaidTexture(texName); break;
			case DispTDEventInfo.EventType.Subjugation:
				TextureManager.LoadSubjugationTexture(texName); break;
			case DispTDEventInfo.EventType.DailyBattle:
				TextureManager.LoadDailyBattleTexture(texName); break;
			case DispTDEventInfo.EventType.GreatBattle:
				TextureManager.LoadGreatBattleBannerTexture(texName); break;
			case DispTDEventInfo.EventType.ChainStory:
				TextureManager.LoadChainStoryTexture(texName); break;
			default: break;
		}

		// Exactly one of the two banner widgets is enabled; both must be assigned, since neither
		// is null-checked.
		_texCtrBanner.EnableUITexture(isEnable);
		_texCtrBannerLock.EnableUITexture(!isEnable);

		if(isEnable)
		{
			_texCtrBanner.SetMainTexture(null);
			_texCtrBanner.LoadWaitAndSet(texName);
		}
		else
		{
			_texCtrBannerLock.SetMainTexture(null);
			_texCtrBannerLock.LoadWaitAndSet(texName);
		}
	}

	private void SetLeftTime(int start, int end, DispTDEventInfo.EventType evType)
	{
		if (_labelHoldingTime != null)
		{
			// The text comes from DataManager.getDiffTime applied to the end time.
			_labelHoldingTime.text = DataManager.getDiffTime(end, true);
		}
	}

	private void SetRaidCondition(bool showRaidCondition, string raidCondition)
	{
		// 解放条件を表示するかどうかの切り替え
		WidgetUtil.SafeSetActive(_goNullRaidCondition, showRaidCondition);
		
		// 条件テキストの表示
		if (showRaidCondition)
		{
			// 条件テキストの表示
			WidgetUtil.SafeSetLabel(_labelRaidCondition, raidCondition );
			
			// カードのタップを無効にする
			if (_evtri != null)
			{
				// This class has no step that adds the handler back, so the card stays untappable
				// after this.
				_evtri.onClick.Clear();
			}
		}
	}

	public void OnClickElem()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		if(this._onClickElem != null)
		{
			// Reports the list index, not the event; the owner maps it back to data.
			this._onClickElem(this._initdesc._index);
		}
	}

	private void Reset()
	{
		_texCtrTitle      = WidgetUtil.FindChildByPath<TextureController>(this.cachedTransform, "null_/TextureEraTitle");
		_texCtrBanner     = WidgetUtil.FindChildByPath<TextureController>(this.cachedTransform, "null_/TextureEraBanner");
		_texCtrBannerLock = WidgetUtil.FindChildByPath<TextureController>(this.cachedTransform, "null_/TextureEraBanner_Lock");
		_labelHoldingTime = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "null_/null_comp/LabelLimit");
		_goNullRaidCondition = WidgetUtil.FindChildGameObject(this.cachedGameObject, "null_condition");
		_labelRaidCondition = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "null_/null_condition/LabelCond");
		_goNullComplete   = WidgetUtil.FindChildGameObject(this.cachedGameObject, "SpriteClear");
		_evtri            = this.GetComponent<UIEventTrigger>();
		RegisterEventTrigger.ClearAndSetClick(this.cachedGameObject, new EventDelegate(OnClickElem));
	}

	public struct InitDesc
	{
		public int _index;
	}
}
