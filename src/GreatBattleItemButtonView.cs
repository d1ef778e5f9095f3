using UnityEngine;
using UnityEngine.UI;
using System;
using GreatBattle;

public class GreatBattleItemButtonView : BaseObject
{
	/// <summary>
	/// アイテム数テキスト
	/// </summary>
	[SerializeField] private UILabel _itemNumLabel;

	/// <summary>
	/// ボタン
	/// </summary>
	[SerializeField] private UIButton _button;

	/// <summary>
	/// 獲得エフェクト
	/// </summary>
	[SerializeField] private GameObject _getEffect;

	/// <summary>
	/// プレイヤー情報
	/// </summary>
	Player _player;

	/// <summary>
	/// Desired enabled state, reapplied to the button every frame in Update.
	/// </summary>
	bool _enebled = true;


	/// <summary>
	/// 初期化する。
	/// </summary>
	/// <param name="player">プレイヤー情報</param>
	public void Initialize( Player player )
	{
		_player = player;

		SetItemCount();
	}

	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
		SetItemCount();
		// Reasserted each frame so other code toggling the button cannot keep it changed. Use
		// SetEnable instead.
		Enabled = _enebled;
	}

	/// <summary>
	/// ボタン有効無効
	/// </summary>
	public bool Enabled
	{
		get
		{
			return this._button.isEnabled;
		}
		set
		{
			this._button.isEnabled = value;
		}
	}

    /// <summary>
    /// ボタン有効無効
    /// </summary>
    public void SetEnable( bool enable )
    {
		_enebled = enable;
    }

	/// <summary>
	/// 所持アビリティ一覧ボタン押下時
	/// </summary>
	public void OnClick()
	{
        // An empty result falls back to a fixed "no abilities" message.
        string abilityNames = MetaDataManager.GetInstance().GetAbilityNames( GreatBattle.MetaDataManager.AbilityStatus.Available );
        if( abilityNames.IsNullOrEmpty() )
        {
            abilityNames = "決戦アビリティを\n所持していません。";
        }

        // アビリティ一覧ダイアログを生成
		GreatBattleItemDialog itemDialog = WidgetUtil.Create<GreatBattleItemDialog>( "2D_WC/Prefab/GreatBattle/GreatBattle_Item_Dialog" );
		// The dialog is view-only, so its result callback does nothing.
		itemDialog.Show( (bool index) => { return; }, GreatBattleItemDialog.Type.CheckItem, abilityNames );

		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
	}

	/// <summary>
	/// ボタンを表示する
	/// </summary>
	public void Show()
	{
		SetItemCount();
		this.gameObject.SetActive(true);
		_enebled = true;
	}

	/// <summary>
	/// ボタンを非表示にする
	/// </summary>
	public void Hide()
	{
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// アイテム数テキストにアイテム数をセットする
	/// </summary>
	private void SetItemCount()
	{
		int fieldCount = GreatBattle.MetaDataManager.GetInstance().GetAbilityCount();
		// Displayed as count over a fixed 3, for example "2/3".
		_itemNumLabel.text = fieldCount + "/3";
	}

	/// <summary>
	/// アイテム獲得時のエフェクト表示
	/// </summary>
	public void ItemGetEffect()
	{
		// Turning the effect off then on restarts it even if it is already active.
		_getEffect.SetActive (false);
		_getEffect.SetActive (true);
	}

}
