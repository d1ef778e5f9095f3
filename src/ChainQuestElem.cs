/*
 * Draws one quest cell of a chain story list. Refresh reads a DispChainQuestInfo, sets the closed
 * and cleared covers, activates either the locked child or the unlocked child, and fills the icon,
 * name and episode label. Each effect has Play, IsDone and Destroy methods that a caller can run
 * and poll in turn, and step-story and progress calls are forwarded to the unlocked child.
 * Callbacks come from Init, and taps are passed on only while the state is Open, each with the
 * index from Init.
 */
using UnityEngine;

public class ChainQuestElem : BaseObject
{
	/// <summary>
	/// Index and callbacks handed to Init; each callback receives _index, and a null callback is
	/// skipped.
	/// </summary>
	public struct InitDesc
	{
		public int _index;
		public System.Action<int> _onClickElem;
		public System.Action<int> _onClickDetail;
		public System.Action<int> _onClickCondition;

	}

	const string kResPathEfQuestClear = "2D_WC/Prefab/Map/ChainStory/ChainQuestClear";
	public const string kResPath = "2D_WC/Prefab/Map/ChainStory/ChainQuestElem";

	[SerializeField] UISprite _spriteBlackClose;

	[SerializeField] UIWidget _nullCleared;
	[SerializeField] ChainQuestElemLocked _questElemLocked;
	[SerializeField] ChainQuestElemUnLocked _questElemUnLocked;

	[SerializeField] UILabel _labelName;
	[SerializeField] UILabel _labelEpisodeNum;

	[SerializeField] TextureController _texQuestIcon;
	[SerializeField] UISprite _spriteLock;
	[SerializeField] UISprite _spriteNextArrow;
	[SerializeField] TweenScale _twOpenEffect;
	[SerializeField] UIWidget _widgetNoContinue;

	/// <summary>
	/// Created by PlayEffectQuestClear and destroyed by DestroyEffectQuestClear; while it is null,
	/// the clear effect counts as done.
	/// </summary>
	MapCommonEffect _questClearEffect;
	DispChainQuestInfo _dispInfo;
	InitDesc _initdesc;
	/// <summary>
	/// Sprite inside the clear effect that Update watches; the flag below arms a single next-arrow
	/// sound for when this sprite becomes fully opaque.
	/// </summary>
	UISprite Sprite_next;
	bool Sprite_next_se = false;

	//===================
	public void PlayEffectStepStory()
	{
		if (_questElemUnLocked != null)
		{
			_questElemUnLocked.PlayEffectStepStory();
		}
	}
	
	public bool IsDoneEffectStepStory()
	{
		return ( _questElemUnLocked != null ) ? _questElemUnLocked.IsDoneEffectStepStory() : true;
	}
	
	public void DestroyEffectStepStory()
	{
		if (_questElemUnLocked != null)
		{
			_questElemUnLocked.DestroyEffectStepStory();
		}
	}

	public void SetProgressForChain( int n)
	{
		if (_questElemUnLocked != null)
		{
			_questElemUnLocked.SetProgressForChain(n);
		}
	}
	
	/// <summary>
	/// Creates a new clear effect under this cell on each call and shows its next-arrow part only
	/// when bVisibleArrow is true. The sound flag is armed only if the arrow sprite object carries
	/// a UISprite.
	/// </summary>
	public void PlayEffectQuestClear( bool bVisibleArrow)
	{
		_questClearEffect = WidgetUtil.Create<MapCommonEffect>(kResPathEfQuestClear, cachedGameObject);

		//この後の矢印も有効化
		GameObject nullNextEff = WidgetUtil.FindChildGameObject(_questClearEffect.cachedGameObject, "null_next_eff");
		WidgetUtil.SafeSetActive(nullNextEff, bVisibleArrow);
		Sound.SE.PlaySE("SE_CHAIN_CLRAR");


		//ミラキラSE
		GameObject mirakiraEff = WidgetUtil.FindChildGameObject(nullNextEff, "Sprite_next_eff");
		Sprite_next = mirakiraEff.GetComponent<UISprite>(); ;
		if (Sprite_next != null)
		{
			Sprite_next_se = true;
		}
		else
		{
			Sprite_next_se = false;
		}
	}
	
	public bool IsDoneEffectQuestClear()
	{
		// When no effect has been created, this reports done, so polling before Play does not
		// block.
		return (_questClearEffect != null) ? _questClearEffect.IsDone() : true;
	}
	
	public void DestroyEffectQuestClear()
	{
		WcUtil.SafeDestroyGameObject(ref _questClearEffect);
	}
	
	public void PlayEffectQuestOpen()
	{
		if ( _twOpenEffect != null )
		{
			// Rewinds the tween to 0 so the scale animation replays from the start;
			// IsDoneEffectQuestOpen treats a factor of 1 as finished.
			_twOpenEffect.tweenFactor = 0.0f;
			_twOpenEffect.PlayForward();
		}
	}
	
	public bool IsDoneEffectQuestOpen()
	{
		return ( _twOpenEffect != null ) ? ( _twOpenEffect.tweenFactor >= 1.0f ) : true;
	}

	/// <summary>
	/// Gives the cleared look without a full Refresh: hides the closed cover and makes the cleared
	/// cover fully visible.
	/// </summary>
	public void RefreshClear()
	{
		WidgetUtil.SafeEnableWidget(_spriteBlackClose, false);
		WidgetUtil.SafeSetAlphaWidget(_nullCleared, 1.0f);
	}

	/// <summary>
	/// Plays SE_CHAIN_NEXT once, on the first frame the arrow sprite's alpha reaches 1. If the
	/// sprite is gone, the flag is dropped without a sound.
	/// </summary>
	public void Update()
	{
		if (Sprite_next_se == true)
		{
			if (Sprite_next != null)
			{
				if (Sprite_next.alpha >= 1.0f)
				{
					Sound.SE.PlaySE("SE_CHAIN_NEXT");
					Sprite_next_se = false;
				}
			}
			else
			{
				Sprite_next_se = false;
			}
		}
	}

	//チェーンストーリー画面の場合、コールバックが違うので別で呼ぶ
	public void Init(InitDesc desc)
	{
		_initdesc = desc;
	}

	/// <summary>
	/// The closed cover is enabled only for Close, and the cleared cover is opaque only for
	/// Cleared. Only the child that matches _lock is active and refreshed, and the icon is chosen
	/// the same way.
	/// </summary>
	public void Refresh(DispChainQuestInfo diInfo)
	{
		_dispInfo = diInfo;

		//背景
		WidgetUtil.SafeEnableWidget(_spriteBlackClose, diInfo._state == DispChainQuestInfo.State.Close);
		WidgetUtil.SafeSetAlphaWidget(_nullCleared, diInfo._state == DispChainQuestInfo.State.Cleared ? 1.0f : 0.0f);


		//状態に応じて切り替え
		WidgetUtil.SafeSetActive(_questElemLocked.cachedGameObject, diInfo._lock);
		WidgetUtil.SafeSetActive(_questElemUnLocked.cachedGameObject, ! diInfo._lock);

		string quest_icon_file_name = null;
		if ( diInfo._lock )
		{
			_questElemLocked.Refresh(diInfo);
			quest_icon_file_name = "MAP_Gui_icon_chain_01";//ハテナ
		}
		else
		{
			_questElemUnLocked.Refresh(diInfo);
			quest_icon_file_name = "MAP_Gui_icon_chain_00";//顔
		}

		//ミッション用アイコン
		if ( _texQuestIcon != null )
		{
			TextureManager.LoadQuestTexture(quest_icon_file_name);
			_texQuestIcon.LoadWaitAndSet(quest_icon_file_name);
		}

		//開放条件のロック済アイコン
		WidgetUtil.SafeEnableWidget(_spriteLock, diInfo._lock);

		//名前
		WidgetUtil.SafeSetLabel(_labelName, diInfo._name);

		//第1話
		string episode = (diInfo._unit != null)
			? diInfo._episodeNum.ToString() + diInfo._unit
			: diInfo._episodeNum.ToString() + "話";
		// The number is followed by _unit, or by 話 when _unit is null, so 3 with a null unit gives
		// 3話.
		WidgetUtil.SafeSetLabel(_labelEpisodeNum, episode);

		//継続できない状態
		WidgetUtil.SafeSetAlphaWidget(_widgetNoContinue, false);
	}

	public void EnableNextArrow(bool b)
	{
		WidgetUtil.SafeEnableWidget(_spriteNextArrow, b);
	}

	bool IsClickable()
	{
		return _dispInfo._state == DispChainQuestInfo.State.Open;
	}

	/// <summary>
	/// A tap on the whole cell sends a locked quest to the condition callback and an unlocked quest
	/// to the elem callback.
	/// </summary>
	void OnClickElem()
	{
		if ( _dispInfo._state != DispChainQuestInfo.State.Open )  return;

		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		if ( _dispInfo._lock )
		{
			if ( _initdesc._onClickCondition != null )
			{
				_initdesc._onClickCondition(_initdesc._index);
			}
		}
		else
		{
			if ( _initdesc._onClickElem != null )
			{
				_initdesc._onClickElem(_initdesc._index);
			}
		}
	}

	/// <summary>
	/// The detail button responds only for an open, unlocked quest.
	/// </summary>
	void OnClickDetail()
	{
		if ( _dispInfo._state != DispChainQuestInfo.State.Open )  return;
		if ( _dispInfo._lock )  return;

		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

		if ( _initdesc._onClickDetail != null )
		{
			_initdesc._onClickDetail(_initdesc._index);
		}
	}
	/// <summary>
	/// The condition button responds only for an open, locked quest and uses the same callback as
	/// tapping a locked cell.
	/// </summary>
	void OnClickCondition()
	{
		if ( _dispInfo._state != DispChainQuestInfo.State.Open )  return;
		if ( ! _dispInfo._lock )  return;

		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

		if ( _initdesc._onClickCondition != null )
		{
			_initdesc._onClickCondition(_initdesc._index);
		}
	}

	/// <summary>
	/// Looks up child widgets by fixed paths and binds taps on the cell, info_btn and btnCondition.
	/// The open effect is the scale tween on the closed cover.
	/// </summary>
	void Reset()
	{
		_spriteBlackClose = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "null_coverClosed/SpriteBlack");
		_nullCleared = WidgetUtil.FindChildByPath<UIWidget>(cachedTransform, "null_coverCleared");
		_questElemLocked = WidgetUtil.FindChildByPath<ChainQuestElemLocked>(cachedTransform, "null_Locked");
		_questElemUnLocked = WidgetUtil.FindChildByPath<ChainQuestElemUnLocked>(cachedTransform, "null_UnLocked");

		_labelName = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_BG/LabelQuestTitle");
		_labelEpisodeNum = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_BG/LabelEpiNum");

		_texQuestIcon = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "null_BG/Texture_difficultybase");
		_spriteLock = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "null_BG/Sprite_lock");
		_spriteNextArrow = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Sprite_next");
		_twOpenEffect = WidgetUtil.FindChildByPath<TweenScale>(cachedTransform, "null_coverClosed");


		RegisterEventTrigger.ClearAndSetClick(cachedGameObject, new EventDelegate(OnClickElem));

		GameObject nullInfo = WidgetUtil.FindChildGameObject(cachedGameObject, "info_btn");
		RegisterEventTrigger.ClearAndSetClick(nullInfo, new EventDelegate(OnClickDetail));

		GameObject nullCond = WidgetUtil.FindChildGameObject(cachedGameObject, "btnCondition");
		RegisterEventTrigger.ClearAndSetClick(nullCond, new EventDelegate(OnClickCondition));

		_widgetNoContinue = WidgetUtil.FindChildByPath<UIWidget>(cachedTransform, "null_NoContinue");
	}
}
