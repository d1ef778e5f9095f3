/*
 * Shows one event category banner in the scenario options. Init stores the element's index and
 * click callback. Refresh loads the banner through the TextureManager loader that matches the
 * quest type, sets it on the texture, and shows the start year and month. Editor-time Reset binds
 * the child widgets and the click handler, which plays a sound and reports the stored index.
 */
using System;
using UnityEngine;


/// <summary>
/// イベントでの、一つのカテゴリを表現したもの
/// </summary>
public class OptionScenarioEventCategoryElem : BaseObject 
{
	/// <summary>
	/// リソースパス
	/// </summary>
	public const string kResPath = "2D_WC/Prefab/Option/Scenario/OptionScenarioEventCategoryElem";

	/// <summary>
	/// TextureController
	/// </summary>
	[SerializeField]
	TextureController _texCtrBanner = null;

	/// <summary>
	/// 開始時刻
	/// </summary>
	[SerializeField]
	UILabel _labelStart = null;

	/// <summary>
	/// 開始時刻（null表示
	/// </summary>
	[SerializeField]
	GameObject _goNullStartTime = null;

	/// <summary>
	/// 要素選択状態での表示
	/// </summary>
	[SerializeField]
	UISprite _spriteSelection = null;

	/// <summary>
	/// イベントに対してのindex
	/// </summary>
	int _index = 0;
	
	/// <summary>
	/// クリック
	/// </summary>
	Action<int> _onClickCallback;

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(int idx, Action<int> clickCallback) {
		_index = idx;
		_onClickCallback = clickCallback;
	}
	
	/// <summary>
	/// 選択を変更
	/// </summary>
	public void Select(bool b) {
		WidgetUtil.SafeEnableWidget(_spriteSelection, b);
	}

	/// <summary>
	/// 更新
	/// </summary>
	public void Refresh(string texName, int start, QuestType qtype) {
		//テクスチャ
		if (_texCtrBanner != null) {
			// Only chain, great-battle and limited quests trigger a type-specific texture load;
			// other types still call LoadWaitAndSet with the name as given.
			if( qtype == QuestType.Chain || qtype == QuestType.ChainCollabo || qtype ==QuestType.ChainEvent )	
				TextureManager.LoadChainStoryTexture(texName);
			else if (qtype == QuestType.GreatBattle) 
				TextureManager.LoadGreatBattleBannerTexture(texName);
			else if (qtype == QuestType.Limited) 
				TextureManager.LoadSearchPlaceTexture(texName);
			else {// others
			}
			_texCtrBanner.LoadWaitAndSet(texName, null);
		}

		//開始時刻
		DateTime datetime = DataManager.getDateTime(start);
		// Only the year and month are shown, without zero padding, so month three appears as 3.
		string sz = string.Format("{0}/{1}", datetime.Year, datetime.Month);
		WidgetUtil.SafeSetLabel(_labelStart, sz);
		// The start-time group is hidden only for plain Chain quests; ChainCollabo and ChainEvent
		// keep it.
		WidgetUtil.SafeSetActive(_goNullStartTime, qtype != QuestType.Chain);
	}
	
	/// <summary>
	/// クリック戻し
	/// </summary>
	void OnClickElem() {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
        if (_onClickCallback != null) {
			_onClickCallback.Invoke(_index);
		}
	}

	/// <summary>
	/// Unity calls Reset in the editor when the component is added or reset. It rebinds the
	/// children by path and puts the click handler on the root object.
	/// </summary>
	void Reset() {

		_texCtrBanner = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "Texture");
		_labelStart = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_startTime/Label");
		_goNullStartTime = WidgetUtil.FindChildGameObject(cachedGameObject, "null_startTime");

		_spriteSelection = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Texture_eff");

		RegisterEventTrigger.ClearAndSetClick(cachedGameObject, new EventDelegate(OnClickElem));

	}
}
