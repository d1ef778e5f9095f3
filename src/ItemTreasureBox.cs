/*
 * Shows a treasure-box reveal for one ItemDetail. Create instantiates the prefab under a parent,
 * and Initialize fills in the item icon, name, count label and box sprites, then puts the state
 * machine in LoadWait or PlayWait. StartAnimation, or auto-play, moves it on to the opening
 * animation. Update drives the StateMachine every frame: LoadWait polls until the item texture is
 * applied, Delay counts down, and AnimEffect shows the root, plays the clip and a jingle, then
 * ends when the clip stops or a tap skips ahead. Callers poll IsLoadDone, IsLoadWait and
 * IsAnimationEnd, and SkipAnimation jumps straight to the clip's last frame.
 */
using UnityEngine;

public class ItemTreasureBox : BaseObject
{
	private enum State
	{
		None,
		LoadWait,
		PlayWait,
		Delay,
		AnimEffect,
		End
	}

	private const string kResPath = "2D_WC/Prefab/Common/Panel_TreasureBox2";
	[SerializeField]
	private GameObject _objRoot;
	[SerializeField]
	private GameObject _objItemNum;
	[SerializeField]
	private UILabel _itemNumLabel;
	[SerializeField]
	private Animation _animation;
	[SerializeField]
	private UISprite _spriteFadeBG;
	[SerializeField]
	private UISprite _spriteItem;
	[SerializeField]
	private UITexture _texItem;
	[SerializeField]
	private UILabel _labelItemName;
	[SerializeField]
	private UISprite _spriteBoxClose;
	[SerializeField]
	private UISprite _spriteBoxOpen;
	[SerializeField]
	private UISprite _spriteSRank;
	/// <summary>
	/// Item given to Initialize and returned by GetTreasureItem; it is null until Initialize runs.
	/// </summary>
	private ItemDetail _getItem;
	/// <summary>
	/// Kept so that AnimEffect entry and SkipAnimation re-apply the same fade background choice
	/// that Initialize made.
	/// </summary>
	private bool _setBG;
	private bool _stopOnTap;
	private bool _autoPlay;
	private string _animName;
	/// <summary>
	/// Seconds left in the Delay state; StartAnimation sets it and ST_Delay subtracts
	/// Time.deltaTime from it.
	/// </summary>
	private float _counter;
	private string _textureName;
	/// <summary>
	/// Set by OnClickScreen and cleared on entering Delay or AnimEffect, so taps made before the
	/// animation starts do not count as a skip.
	/// </summary>
	private bool _onClickScreen;
	private StateMachine<State> _stateMachine;

	/// <summary>
	/// NGUITools.AddChild parents the loaded prefab under goParent; GetComponent returns null if
	/// the prefab root has no ItemTreasureBox.
	/// </summary>
	public static ItemTreasureBox Create(GameObject goParent)
	{
		GameObject gameObject = NGUITools.AddChild(goParent, Resources.Load("2D_WC/Prefab/Common/Panel_TreasureBox2") as GameObject);
		gameObject.name = "Panel_TreasureBox";
		return gameObject.GetComponent<ItemTreasureBox>();
	}

	/// <summary>
	/// The root stays hidden until AnimEffect or SkipAnimation. None and End have no handlers, so
	/// the machine rests there until a method changes state. Initialize needs the _stateMachine
	/// built here.
	/// </summary>
	private void Awake()
	{
		_objRoot.SetActive(false);
		_getItem = null;
		_setBG = false;
		_stopOnTap = false;
		_animName = string.Empty;
		_counter = 0f;
		_stateMachine = new StateMachine<State>(State.None, ToString());
		_stateMachine.Add(State.None);
		_stateMachine.Add(State.LoadWait, ST_LoadWait_Enter, ST_LoadWait);
		_stateMachine.Add(State.PlayWait, null, ST_PlayWait);
		_stateMachine.Add(State.Delay, ST_Delay_Enter, ST_Delay);
		_stateMachine.Add(State.AnimEffect, ST_AnimEffect_Enter, ST_AnimEffect);
		_stateMachine.Add(State.End);
	}

	/// <summary>
	/// Picks the icon source first, then the count suffix and label, then the box sprites. The
	/// state is set immediately, so IsLoadWait or IsLoadDone is true as soon as this returns.
	/// </summary>
	public void Initialize(ItemDetail item, bool setBG, bool bAutoPlay = false, bool showContents = false)
	{
		_getItem = item;
		_autoPlay = bAutoPlay;
		ItemDetailParam itemDetailParam = new ItemDetailParam();
		itemDetailParam.Refresh(item);
		if (_labelItemName != null)
		{
			_labelItemName.text = itemDetailParam._itemName;
		}
		_texItem.enabled = false;
		_spriteItem.enabled = false;
		// When the contents are hidden, a card shows only its large card sprite, and its name is
		// blanked in the switch below.
		if (!showContents && item.IsCardType)
		{
			_spriteItem.enabled = true;
			_spriteItem.spriteName = ItemDetailParam.GetSpriteNameCard(item, ItemDetailParam.IconType.Large);
			_stateMachine.SetNextStateImmediate(State.PlayWait);
		}
		else
		{
			// The bundle texture load only starts here; ST_LoadWait applies it to _texItem once it
			// is ready.
			if (itemDetailParam.IsExistAssetbundleTexture())
			{
				_texItem.enabled = true;
				TextureManager.LoadTexture(itemDetailParam._assetbundlePath, itemDetailParam._assetbundleName);
				_textureName = itemDetailParam._assetbundleName;
				_stateMachine.SetNextStateImmediate(State.LoadWait);
			}
			else
			{
				_spriteItem.enabled = true;
				_spriteItem.spriteName = itemDetailParam._categoryIconName;
				_stateMachine.SetNextStateImmediate(State.PlayWait);
			}
		}
		// Unit suffix appended to the count; it stays empty for kinds that do not set it.
		string text = string.Empty;
		switch (_getItem.type)
		{
		case TreasureKind.card:
		case TreasureKind.card_rf:
		case TreasureKind.card_lb:
			text = "枚";
			// The count is shown only for more than one, e.g. val 1 hides _objItemNum and val 3
			// shows it.
			_objItemNum.SetActive(_getItem.val > 1);
			if (!showContents && _labelItemName != null)
			{
				_labelItemName.text = string.Empty;
			}
			break;
		case TreasureKind.fragment_item:
			text = "個";
			_objItemNum.SetActive(_getItem.val > 1);
			if (_labelItemName != null)
			{
				_labelItemName.text = "フラグメント";
			}
			break;
		// For plain items the count is shown by default. MONEY, GACHA_COIN, SHIMATORA_PT and
		// TOKEN_ITEM keep it visible even at val 1, and SHIMATORA_PT gets no suffix.
		case TreasureKind.item:
		{
			_objItemNum.SetActive(true);
			ItemCode itemCode = (ItemCode)item.id;
			if (itemCode == ItemCode.MONEY)
			{
				text = "マネー";
				break;
			}
			if (itemCode == ItemCode.GACHA_COIN)
			{
				text = "pts";
				break;
			}
			if (itemCode == ItemCode.SHIMATORA_PT)
			{
				break;
			}
			if (itemCode == ItemCode.TOKEN_ITEM)
			{
				text = "RM";
				break;
			}
			if (itemCode == ItemCode.GACHA_TICKET || itemCode == ItemCode.SEARCH_TICKET || itemCode == ItemCode.RAID_SKIP || (311001 <= (int)itemCode && (int)itemCode <= 311002))
			{
				text = "枚";
				_objItemNum.SetActive(_getItem.val > 1);
				break;
			}
			text = "個";
			_objItemNum.SetActive(_getItem.val > 1);
			break;
		}
		case TreasureKind.stone:
		case TreasureKind.potential_item:
			text = "個";
			_objItemNum.SetActive(_getItem.val > 1);
			break;
		case TreasureKind.weapon:
			text = "本";
			_objItemNum.SetActive(_getItem.val > 1);
			break;
		case TreasureKind.greatbattle_item:
		{
			// If the master lookup returns null, the suffix stays empty and _objItemNum keeps its
			// current active state. A TokenItem also leaves _objItemNum untouched.
			GreatBattle.MasterData.Item item2 = DataManager.greatBattle.GetItem(item.id);
			if (item2 != null)
			{
				GreatBattle.MasterData.ItemType type = item2.type;
				if (type == GreatBattle.MasterData.ItemType.TokenItem)
				{
					text = "pts";
					break;
				}
				text = "個";
				_objItemNum.SetActive(_getItem.val > 1);
			}
			break;
		}
		case TreasureKind.greatbattle_dice:
			text = "個";
			_objItemNum.SetActive(_getItem.val > 1);
			break;
		}
		// For example, val 5 gives "5" followed by the chosen suffix.
		_itemNumLabel.text = _getItem.val + text;
		EnableBG(setBG);
		_setBG = setBG;
		_animName = "TreasureBox00";
		// The treasure value minus one is clamped to 0..3. For example, a value of 2 gives index
		// 1, so the closed sprite is "com_gui_Tbox010" and the open sprite is "com_gui_Tbox011".
		// Values of 1 or less map to 0, and values of 5 or more map to 3.
		int treasure = Mathf.Clamp((int)item.treasure - 1, 0, 3);
		string text2 = "com_gui_Tbox0" + treasure;
		_spriteBoxClose.spriteName = text2 + "0";
		_spriteBoxOpen.spriteName = text2 + "1";
		_spriteSRank.enabled = (item.treasure == TreasureType.SBonus);
		// Stops the clip so the box does not animate before StartAnimation.
		_animation.Stop();
	}

	public void SetDepth(int depth)
	{
		UIPanel component = GetComponent<UIPanel>();
		if (component != null)
		{
			component.depth = depth;
		}
	}

	public ItemDetail GetTreasureItem()
	{
		return _getItem;
	}

	/// <summary>
	/// Defaults to letting a tap cut the animation short.
	/// </summary>
	public void StartAnimation(float delay)
	{
		StartAnimation(delay, true);
	}

	/// <summary>
	/// SetNextState is not the immediate variant, so the switch happens on the machine's own
	/// schedule. A delay of zero or less goes straight to AnimEffect.
	/// </summary>
	public void StartAnimation(float delay, bool stopOnTap)
	{
		_counter = delay;
		_stopOnTap = stopOnTap;
		if (delay <= 0f)
		{
			_stateMachine.SetNextState(State.AnimEffect);
		}
		else
		{
			_stateMachine.SetNextState(State.Delay);
		}
	}

	/// <summary>
	/// Plays the clip, moves its time to the clip length and calls Sample, so the final pose shows
	/// in this frame. The state then jumps to End without the jingle.
	/// </summary>
	public void SkipAnimation()
	{
		_objRoot.SetActive(true);
		EnableBG(_setBG);
		_animation.Play(_animName);
		AnimationState animationState = _animation[_animName];
		animationState.time = animationState.length;
		_animation.Sample();
		_stateMachine.SetNextStateImmediate(State.End);
	}

	public bool IsAnimationEnd()
	{
		return _stateMachine.CurrentState == State.End;
	}

	/// <summary>
	/// Null-safe because the fade sprite is optional in the prefab.
	/// </summary>
	private void EnableBG(bool b)
	{
		if (_spriteFadeBG != null)
		{
			_spriteFadeBG.cachedGameObject.SetActive(b);
		}
	}

	private void Update()
	{
		_stateMachine.Update();
	}

	private void ResetFlg()
	{
		_onClickScreen = false;
	}

	private void ST_LoadWait_Enter()
	{
	}

	/// <summary>
	/// ApplyTo is polled every frame until it reports the texture is available.
	/// </summary>
	private void ST_LoadWait()
	{
		if (TextureManager.ApplyTo(_texItem, _textureName))
		{
			_stateMachine.SetNextStateImmediate(State.PlayWait);
		}
	}

	/// <summary>
	/// Without auto-play the box waits here, and IsLoadDone stays true, until StartAnimation is
	/// called.
	/// </summary>
	private void ST_PlayWait()
	{
		if (_autoPlay)
		{
			_stateMachine.SetNextStateImmediate(State.AnimEffect);
		}
	}

	private void ST_Delay_Enter()
	{
		ResetFlg();
	}

	/// <summary>
	/// For example, a delay of 0.5 at 60 fps lasts about 30 frames before the animation starts.
	/// </summary>
	private void ST_Delay()
	{
		_counter -= Time.deltaTime;
		if (_counter <= 0f)
		{
			_stateMachine.SetNextStateImmediate(State.AnimEffect);
		}
	}

	private void ST_AnimEffect_Enter()
	{
		ResetFlg();
		_objRoot.SetActive(true);
		EnableBG(_setBG);
		_animation.Play(_animName);
		Sound.SE.PlaySE("JINGLE_ITEM_GET_OPEN");
	}

	/// <summary>
	/// The state ends when the clip stops. A tap is honoured only while the clip time is strictly
	/// between 0.317 and 2.183. The clip then jumps to 2.183 and the state becomes End while the
	/// clip keeps playing from there. The flag is not cleared, so a tap made before 0.317 takes
	/// effect once the time passes it.
	/// </summary>
	private void ST_AnimEffect()
	{
		if (!_animation.isPlaying)
		{
			_stateMachine.SetNextStateImmediate(State.End);
		}
		else if (_stopOnTap && _onClickScreen)
		{
			AnimationState animationState = _animation[_animName];
			float time = animationState.time;
			if (0.317f < time && time < 2.183f)
			{
				animationState.time = 2.183f;
				_stateMachine.SetNextStateImmediate(State.End);
			}
		}
	}

	/// <summary>
	/// True only while in PlayWait, so it becomes false again once the animation starts.
	/// </summary>
	public bool IsLoadDone()
	{
		return _stateMachine.CurrentState == State.PlayWait;
	}

	public bool IsLoadWait()
	{
		return _stateMachine.CurrentState == State.LoadWait;
	}

	public void OnClickScreen()
	{
		_onClickScreen = true;
	}
}
