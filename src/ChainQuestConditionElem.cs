/*
 * Shows one unlock condition. Refresh sets the thumbnail and tints it white when cleared or grey
 * when not. It fills the label and enables the collider only for chara-type conditions. A tap
 * plays a sound and passes the stored condition to the callback given to Refresh, so Refresh must
 * run before any tap can reach a callback.
 */
using UnityEngine;

/// <summary>
/// チェーンストーリー画面で、解放条件のヒーロー1人を表示するコンポーネント
/// </summary>
public class ChainQuestConditionElem : BaseObject
{
	public const string kResPath = "2D_WC/Prefab/Map/ChainStory/ChainQuestConditionElem";

	[SerializeField] UITexture _tex;
	[SerializeField] TextureController _texCtr;
	[SerializeField] UILabel _labelCond;
	[SerializeField] Collider _btnCol;

	QDCondition _qdCondition;
	System.Action<QDCondition> _onClickCallback;

	public void Refresh(QDCondition cond, bool bClear, System.Action<QDCondition> onClickCallback)
	{
		_qdCondition = cond;
		_onClickCallback = onClickCallback;

		//キャラサムネ
		ChainStoryUtil.SetConditionTexture(_texCtr, cond);

		//グレーアウトとか
		WidgetUtil.SafeSetColorWidget(_tex, bClear ? Color.white : Color.grey);

		//テキスト
		WidgetUtil.SafeSetLabel(_labelCond, cond.GetConditionStrWhenChainStoryScene());

		//当たり判定
		_btnCol.enabled = (cond.type == QDCondition.Type.chara);
	}

	void OnClickBtn()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

		//キャラ詳細でハテナボタンがあるので
		if ( _onClickCallback != null )
		{
			_onClickCallback(_qdCondition);
		}
	}

	void Reset()
	{
		_tex = GetComponentInChildren<UITexture>();
		_texCtr = GetComponentInChildren<TextureController>();
		_labelCond = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "LabelCondition");
		_btnCol = GetComponent<Collider>();

		// Fills the serialized references by searching this object and its children, and makes a
		// tap on this GameObject call OnClickBtn.
		RegisterEventTrigger.ClearAndSetClick(cachedGameObject, new EventDelegate(OnClickBtn));
	}
}
