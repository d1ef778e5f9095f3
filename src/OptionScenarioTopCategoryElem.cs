/*
 * Shows one entry of the top category list. Refresh applies the label, enabled state and icon from
 * an ElemInfo. Child widgets are located in AwakeImpl, and the label, button and icon setters skip
 * a component that is missing.
 */
using UnityEngine;

/// <summary>
/// 一番最初の、どのコンテンツに入るかの要素を選択
/// ※非表示
/// </summary>
public class OptionScenarioTopCategoryElem : CommonScViewElemBase
{
	public const string kResPath = "2D_WC/Prefab/Option/Scenario/OptionScenarioTopCategoryElem";

	private UILabel _labelContent;

	private TextureController _texCtrIcon;

	private NGUIButtonColorRecursive _uiButton;
	
	/// <summary>
	/// カテゴリ情報より再設定
	/// </summary>
	public void Refresh(OptionScenarioTopCategoryList.ElemInfo info) {
		SetContent(info._content);
		EnableButton(info._enable);
		SetIcon(info._spriteName);
	}
	
	/// <summary>
	/// 表示内容設定
	/// </summary>
	public void SetContent(string sz) {
		if (_labelContent != null) {
			_labelContent.text = sz;
		}
	}
	
	/// <summary>
	/// ボタンを有効化する
	/// </summary>
	public void EnableButton(bool b) {
		if (_uiButton != null) {
			_uiButton.isEnabled = b;
		}
	}
	
	/// <summary>
	/// アイコン設定
	/// </summary>
	void SetIcon(string sz) {
		if (_texCtrIcon == null) {
			return;
		}
		// The texture widget is enabled and the icon requested before LoadWaitAndSet runs, and its
		// callback sizes the texture to pixel-perfect.
		_texCtrIcon._uiTex.enabled = true;
		TextureManager.LoadOptionTexture(sz);
		_texCtrIcon.LoadWaitAndSet(sz, OnTexStrLoadDone);
	}
	
	/// <summary>
	/// テクスチャ読み込み後コールバック
	/// </summary>
	void OnTexStrLoadDone() {
		UITexture uiTex = _texCtrIcon._uiTex;
		if (uiTex != null) {
			uiTex.MakePixelPerfect();
		}
	}
	
	protected override void AwakeImpl() {
		base.AwakeImpl();
		// References are resolved on wake, so the setters can use them from then on.
		_labelContent = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Label");
		_texCtrIcon   = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "btnBg/opt_gui_btn_00");
		_uiButton     = WidgetUtil.GetComponentInChildrenWarn<NGUIButtonColorRecursive>(this);
		_uiButton.UseCollisionControl(true);
	}
}
