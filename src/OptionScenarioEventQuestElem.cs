/*
 * Shows one episode node in an event's story list. Refresh shifts the node up or down by the
 * parity of num and caches the info. It then either shows the complete group or fills the normal
 * group with an episode label, a title, a background sprite, animations and a font colour chosen
 * from the mode. The background comes from s_bgName by the mode's integer value, so that array's
 * order has to follow DispOptionScenarioQuest.Mode. Clicks play a sound and return the cached
 * DispOptionScenarioQuest, so the callback receives whatever the last Refresh supplied.
 */
using System;
using UnityEngine;

/// <summary>
/// イベントでの、話一覧で使う、一つの話を表現したもの
/// </summary>
public class OptionScenarioEventQuestElem : BaseObject 
{
	/// <summary>
	/// 中央に寄せる時の差分ｙ
	/// </summary>
	const float kOffsetY = -40.0f;

	/// <summary>
	/// リソースパス
	/// </summary>
	public const string kResPath = "2D_WC/Prefab/Option/Scenario/OptionScenarioEventQuestElem";

	/// <summary>
	/// Anchor
	/// </summary>
	[SerializeField]
	Transform _anchor = null;

	/// <summary>
	/// ボタン
	/// </summary>
	[SerializeField]
	BoxCollider _btnCol = null;

	/// <summary>
	/// null_comlete
	/// </summary>
	[SerializeField]
	GameObject _goNullComplete = null;

	/// <summary>
	/// null_normal
	/// </summary>
	[SerializeField]
	GameObject _goNullNormal = null;

	/// <summary>
	/// 選択項目回転アニメーション
	/// </summary>
	[SerializeField]
	GameObject _animCtrPlay = null;

	/// <summary>
	/// 通りかかったのアニメーション
	/// </summary>
	[SerializeField]
	GameObject _animCtrNow = null;

	/// <summary>
	/// 話数ラベル
	/// </summary>
	[SerializeField]
	UILabel _labelEpisodeNum = null;

	/// <summary>
	/// タイトル
	/// </summary>
	[SerializeField]
	UILabel _labelTitle = null;

	/// <summary>
	/// 背景のスプライト
	/// </summary>
	[SerializeField]
	UISprite _spriteIcon = null;

	/// <summary>
	/// キャッシュ
	/// </summary>
	DispOptionScenarioQuest _cachedDiInfo = null;
	
	/// <summary>
	/// エピソードに対してのIndex
	/// </summary>
	int _index = 0;
	
	/// <summary>
	/// クリック
	/// </summary>
	System.Action<DispOptionScenarioQuest> _onClickCallback;
    
    //背景画像
    private readonly static string[] s_bgName =
    {
		"story_block_gr", "story_block", "story_block_gr", "story_block", "story_block_complete", null
	};

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(int idx, System.Action<DispOptionScenarioQuest> onClickCallback) {
		_index = idx;
		_onClickCallback = onClickCallback;
	}

	/// <summary>
	/// 更新
	/// </summary>
	public void Refresh(DispOptionScenarioQuest info, int num, int quest_id = -1) {
		var localpos = _anchor.localPosition;
		// Rows alternate by parity to form a zigzag: an even num puts the anchor at y -40 and an
		// odd one at +40, so num 3 gives +40.
		localpos.y = (num % 2) == 0 ? kOffsetY : 40.0f ;
		TransformExtension.SetLocalPositionY(_anchor, localpos.y);

		_cachedDiInfo = info;

		// Complete rows only swap the visible groups; labels, background and collider keep
		// whatever an earlier Refresh set.
		if (info._mode == DispOptionScenarioQuest.Mode.Complete) {
			RefreshComplete();

		} 
		else {
			RefreshNormal(info, num, quest_id);

		}
			
	}

	/// <summary>
	/// null_complete表示
	/// </summary>
	void RefreshComplete() {
		WidgetUtil.SafeSetActive(_goNullComplete, true);
		WidgetUtil.SafeSetActive(_goNullNormal, false);
	}

	/// <summary>
	/// null_normal表示
	/// </summary>
	/// <param name="info">情報</param>
	/// <param name="num">index</param>
	/// <param name="quest_id">クエストid</param>
	void RefreshNormal(DispOptionScenarioQuest info, int num, int quest_id = -1) {
		WidgetUtil.SafeSetActive(_goNullComplete, false);
		WidgetUtil.SafeSetActive(_goNullNormal, true);
		DispOptionScenarioQuest.Mode mode = info._mode;
		//ボタンのon/off
		if(_btnCol) {
			// Only Active rows keep their collider enabled.
			_btnCol.enabled = (mode == DispOptionScenarioQuest.Mode.Active);
		}

		string story_count_text = null;
		if(info._epiType == DispOptionScenarioQuest.EpisodeType.OP){
			story_count_text = "OP";
		} else if(info._epiType == DispOptionScenarioQuest.EpisodeType.ED){
			story_count_text = "ED";
		} else {
			// Numbered episodes show the index plus the unit, or 話 when _unit is null, so 3 with
			// no unit gives 3話.
			story_count_text = info._storyIdx.ToString() + (info._unit!=null ? info._unit : "話");
		}
		//テキスト設定
		WidgetUtil.SafeSetLabel(_labelEpisodeNum, story_count_text);
		WidgetUtil.SafeSetLabel(_labelTitle, info._storyTitle);

		// The play animation marks Active rows and the now animation marks the Next row.
		_animCtrPlay.SetActive(mode == DispOptionScenarioQuest.Mode.Active);
		_animCtrNow.SetActive(mode == DispOptionScenarioQuest.Mode.Next);
		
		//背景切り替え
		_spriteIcon.spriteName = s_bgName[(int)mode];

        //文字色切り替え
        Color fontColor = Color.white;
        // Deactive and New rows use the muted colour 106/157/194, and all other modes keep white.
        if (mode == DispOptionScenarioQuest.Mode.Deactive || mode == DispOptionScenarioQuest.Mode.New)
        {
            fontColor = MapUtil.GetFloatColor(106, 157, 194);
        }
		WidgetUtil.SafeSetColorWidget(_labelEpisodeNum, fontColor);
		WidgetUtil.SafeSetColorWidget(_labelTitle, fontColor);
	}

	/// <summary>
	/// クリック戻し
	/// </summary>
	void OnClickElem() {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
        if (_onClickCallback != null) {
			// Passes the cached info from the last Refresh rather than the index.
			_onClickCallback.Invoke(_cachedDiInfo);
		}
	}

	/// <summary>
	/// This is editor-time binding by child path; the click handler goes on the child named btn.
	/// </summary>
	void Reset() {

		_anchor = WidgetUtil.FindTransform( cachedTransform, "Anchor" );

		_btnCol = WidgetUtil.FindChildByPath<BoxCollider>(cachedTransform, "Anchor/null_normal/btn");

		_goNullComplete = WidgetUtil.FindChildGameObject(cachedGameObject, "null_complete");

		_goNullNormal = WidgetUtil.FindChildGameObject(cachedGameObject, "null_normal");

		_animCtrPlay = WidgetUtil.FindChildGameObject(cachedGameObject, "anim_play");

		_animCtrNow = WidgetUtil.FindChildGameObject(cachedGameObject, "anim_capture");
		
		_labelEpisodeNum = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Anchor/null_normal/episodeNum");

		_labelTitle = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Anchor/null_normal/Name");

		_spriteIcon = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Anchor/null_normal/spriteIcon");

		GameObject btn = WidgetUtil.FindChildGameObject(cachedGameObject, "btn");
		RegisterEventTrigger.ClearAndSetClick(btn, new EventDelegate(OnClickElem));

	}
}
