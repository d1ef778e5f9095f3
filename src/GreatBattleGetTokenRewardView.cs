/*
 * Shows one token reward earned at a battle level, with the item icon, name, count and level, and
 * chains to the next pending reward when tapped. Create instantiates the prefab and stores the
 * data before Unity calls Start, which draws it. End pulls the next reward from MetaDataManager
 * and hands the same callback on, so the callback runs only after a view finds no further reward.
 */
using System;
using UnityEngine;

public class GreatBattleGetTokenRewardView : BaseObject
{
	[SerializeField] private UISprite _spriteItem;
	[SerializeField] private TextureController _texCtr;
	[SerializeField] private UILabel _labelItemName;
	[SerializeField] private UILabel _labelItemNum;
    [SerializeField] private GameObject _PresentMessage;
    [SerializeField] private UILabel _labelPresentMsg;
	[SerializeField] private UILabel _labelBattleLevel;
	[SerializeField] private UILabel _labelBattleLevelEffect;

	private GreatBattle.MetaDataManager.ResponseDataTokenReward _reward;
	private System.Action _callback;

	public GreatBattleGetTokenRewardView()
	{

	}

	static public GreatBattleGetTokenRewardView Create(GreatBattle.MetaDataManager.ResponseDataTokenReward reward, System.Action callback = null)
	{
		GameObject go = GameObject.Instantiate(GreatBattle.ResourceManager.GetInstance().GetPrefabFromResouces(GreatBattle.ResourceManager.Prefab.GetTokenReward)) as GameObject;
		var ret = go.GetComponent<GreatBattleGetTokenRewardView>();
		return ret.SetData(reward, callback);
	}

	public GreatBattleGetTokenRewardView SetData(GreatBattle.MetaDataManager.ResponseDataTokenReward reward, System.Action callback)
	{
		_reward = reward;
		_callback = callback;
		return this;
	}

	private void Start()
	{
		var itemDetail = _reward.reward;
		var itemDetailParam = new ItemDetailParam();
		itemDetailParam.Refresh(itemDetail);	
		if(_labelItemName != null)
		{
			_labelItemName.text		= itemDetailParam._itemName;
		}
		if(_labelItemNum != null)
		{
			// The count is wrapped in NGUI italic markup, so a val of 3 shows "[i]×3[/i]".
			_labelItemNum.text		= "[i]×" + itemDetail.val + "[/i]";
		}
		// Both icon widgets are switched off first and only one is turned back on, with the asset
		// bundle texture taking precedence over the category sprite.
		_texCtr._uiTex.enabled	= false;
		_spriteItem.enabled		= false;
		if(itemDetailParam.IsExistAssetbundleTexture())
		{
			_texCtr._uiTex.enabled				= true;
			TextureManager.LoadTexture(itemDetailParam._assetbundlePath, itemDetailParam._assetbundleName);
			_texCtr.LoadWaitAndSet(itemDetailParam._assetbundleName);
		}
		else
		{
			_spriteItem.enabled					= true;
			_spriteItem.spriteName				= itemDetailParam._categoryIconLarge;
		}
		_labelBattleLevel.text = _reward.lv.ToString();
		_labelBattleLevelEffect.text = _reward.lv.ToString();
        // A pickup reward plays the clear jingle instead of the ordinary get sound.
        if (_reward.pickup_flag)
        {
            Sound.SE.PlaySE("JINGLE_GBT_CLEAR");
        }
        else
        {
            Sound.SE.PlaySE("SE_HANYOU_GET_02");
        }
	}

	public void OnClicked()
	{
		End();
	}

	private void End()
	{
		var nextData = GreatBattle.MetaDataManager.GetInstance().GetTokenReward();
		if(nextData != null)
		{
			// The next view gets the same callback, which is passed along the chain until no
			// reward is left.
			GreatBattle.ViewManager.GetInstance().AddModalView(GreatBattleGetTokenRewardView.Create(nextData, _callback).gameObject);
		}
		GameObject.Destroy(cachedGameObject);
		if(nextData == null && _callback != null)
		{
			_callback();
		}
	}
}
