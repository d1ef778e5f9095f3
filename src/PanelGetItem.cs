/*
 * Shows one obtained item in a panel prefab loaded from Resources. Create instantiates the prefab
 * under a parent, and Refresh fills in the item name, the count, the icon and an optional reward
 * message. The icon comes either from an asset bundle texture or from a category sprite, never
 * both. Update counts elapsed time and a tap on the background sets a flag. The caller polls
 * IsEffectEnd, which needs both, and then calls DestroyEffect. Reset wires the serialized
 * references and the background click in the editor.
 */
using UnityEngine;

public class PanelGetItem : BaseObject
{
	public enum MsgType
	{
		None = -1,
		Unknown,
		Main,
		FreeOrBoss,
		HeroQuest,
		Raid,
		Subjugation,
		DailyBattle,
		ChainStorySpBonus,
		GreatBattleLvReward,
		Limited,
		FortuneTelling,
	}

	private const string kResPath = "2D_WC/Prefab/Map/Panel_GetItem";

	[SerializeField]
	private UISprite _spriteItem;

	[SerializeField]
	private TextureController _texCtr;

	[SerializeField]
	private UILabel _labelItemName;

	[SerializeField]
	private UILabel _labelItemNum;

	// BLINC回収結果

	[SerializeField]
	private GameObject _PresentMessage;
	[SerializeField]
	private UILabel _labelPresentMsg;

	private bool _onClickScreen;

	private float _cancelTimer;

	/// <summary>
	/// Indexed by (int)MsgType, so the entry order must match the enum from Unknown (0) onward;
	/// None (-1) is never used as an index.
	/// </summary>
	private static readonly string[] s_msgArr = new string[]
	{
		"クリア報酬を獲得しました",		// Unknown
		"メインストーリークリアの報酬を獲得しました",		// Main
		"初回クリアの報酬を獲得しました",		// FreeOrBoss
		"列伝ストーリークリアの報酬を獲得しました",		// HeroQuest
		"初回クリアの報酬を獲得しました",		// Raid
		"初回クリアの報酬を獲得しました",		// Subjugation
		"初回クリアの報酬を獲得しました", // DailyBattle
		"特別報酬を獲得しました", // ChainStorySpBonus
		"大決戦達成報酬メッセージ", // GreatBattleLvReward
		"ストーリークリアの報酬を獲得しました", // Limited
		"占いの館の報酬です", // FortuneTelling
	};

	public static PanelGetItem Create(GameObject goParent)
	{
		var goTarget = NGUITools.AddChild(goParent, Resources.Load(kResPath) as GameObject);
		goTarget.name = "Panel_GetItem";

		// Unity's GetComponent gives null if the instantiated prefab has no PanelGetItem
		// component.
		return goTarget.GetComponent<PanelGetItem>();
	}

	public void SetDepth(int depth)
	{
		var panel = base.GetComponent<UIPanel>();
		panel.depth = depth;
	}

	public void Refresh(ItemDetail item, MsgType msgType, bool isPresentMessage = false)
	{
		var dip = new ItemDetailParam();
		dip.Refresh(item);

		if (_labelItemName != null)
		{
			_labelItemName.text = dip._itemName;
		}
		if (_labelItemNum != null)
		{
			// A value of 3 gives "[i]×3[/i]", with NGUI italic markup around the count.
			_labelItemNum.text = "[i]×" + item.val + "[/i]";
		}

		// AssetBundleのテクスチャ
		// 全アイテムのアイコンを先に読み込むとメモリーが増え過ぎてクラッシュするので
		// TextUploaderを殺して読み込んでいる。その副作用が、
		// UnloadAssetすると表示できなくなる。
		_texCtr._uiTex.enabled = false;
		// Both icon widgets are hidden first, so only the chosen one shows, even when Refresh runs
		// again on the same panel.
		_spriteItem.enabled = false;
		if (dip.IsExistAssetbundleTexture() == true)
		{
			_texCtr._uiTex.enabled = true;
			TextureManager.LoadTexture(dip._assetbundlePath, dip._assetbundleName);
			_texCtr.LoadWaitAndSet(dip._assetbundleName, null);
		}
		else
		{
			_spriteItem.enabled = true;
			_spriteItem.spriteName = dip._categoryIconLarge;
		}

		// BLINC回収結果
		var canDisp = msgType != MsgType.None || isPresentMessage;
		_PresentMessage.SetActive(canDisp);
		if (canDisp == true)
		{
			string str = string.Empty;
			if (msgType != MsgType.None)
			{
				str = s_msgArr[(int)msgType];
			}
			if (isPresentMessage == true)
			{
				if (msgType != MsgType.None)
				{
					str += "\n";
				}
				str += "プレゼントBOXに送られました";
			}
			WidgetUtil.SafeSetLabel(_labelPresentMsg, str);
		}
	}

	public void PlayEffect()
	{
		Sound.SE.PlaySE("SE_HANYOU_GET_02");
	}

	public bool IsEffectEnd()
	{
		// Both conditions are needed: a tap in the first second ends the effect only once the
		// timer passes 1.0, and the timer alone never ends it.
		return _cancelTimer > 1.0f && _onClickScreen == true;
	}

	public void DestroyEffect()
	{
		NGUITools.Destroy(this.gameObject);
	}

	private void Update()
	{
		// Counts up from the first Update; this class never resets it.
		_cancelTimer += Time.deltaTime;
	}

	private void OnClickScreen()
	{
		_onClickScreen = true;
	}

	private void Reset()
	{
		_spriteItem = WidgetUtil.FindChildByPath<UISprite>(cachedTransform,
			"Null_GetItem/Null_ItemPic/ItemPic");
		_texCtr = WidgetUtil.FindChildByPath<TextureController>(cachedTransform,
			"Null_GetItem/Null_ItemPic/TextureItem");
		_labelItemName = WidgetUtil.FindChildByPath<UILabel>(cachedTransform,
			"Null_GetItem/ItemInfo");
		_labelItemNum = WidgetUtil.FindChildByPath<UILabel>(cachedTransform,
			"Null_GetItem/Label_ItemNum");

		var goFadeBG = WidgetUtil.FindChildGameObject(cachedGameObject, "Fade_BG");
		// A tap on the full-screen fade background sets the flag that IsEffectEnd reads.
		RegisterEventTrigger.ClearAndSetClick(goFadeBG,
			new EventDelegate(OnClickScreen));

		/// BLINC回収結果
		_PresentMessage = WidgetUtil.FindChildGameObject(cachedGameObject, "Null_Message");
		_PresentMessage.SetActive(false);
		_labelPresentMsg = WidgetUtil.FindChildByPath<UILabel>(cachedTransform,
			"Null_Message/LabelMessage");
	}
}
