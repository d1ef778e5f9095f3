/*
 * Counts the treasure boxes collected in battle, by Normal, Silver and Gold. ProduceBox converts a
 * world point to GUI space and launches a TreasureIcon toward the matching counter. On arrival the
 * icon calls Add, which bumps the count, updates the label and replays that counter's tween.
 * IsEndEffect lets callers wait for the latest icon and tween.
 */
using UnityEngine;

/// <summary>
/// 戦闘中宝箱の情報を出す
/// </summary>
public class TreasureInfo : MonoBehaviour {
	[SerializeField]
	private Transform _normalPos;
	[SerializeField]
	private Transform _silverPos;
	[SerializeField]
	private Transform _goldPos;
	[SerializeField]
	private UILabel _normalNumLabel;
	[SerializeField]
	private UILabel _silverNumLabel;
	[SerializeField]
	private UILabel _goldNumLabel;
	[SerializeField]
	private GameObject _root;

    int _normalNum;
    int _silverNum;
    int _goldNum;

    TreasureIcon _lastTreasureIcon = null;
    UITweener _lastTween = null;

    /// <summary>
    /// 場所指定で宝箱製造.
    /// </summary>
    public void ProduceBox(Vector3 pos3d, TreasureType type) {

        // 送る先指定
        Vector3 targetPos2d = Vector3.zero;
        // Any type outside these three leaves the target at zero.
        switch (type) {
            case TreasureType.Normal:
                targetPos2d = _normalPos.localPosition;
                break;
            case TreasureType.Silver:
                targetPos2d = _silverPos.localPosition;
                break;
            case TreasureType.Gold:
                targetPos2d = _goldPos.localPosition;
                break;
        }

        // 生成データ.
        var pos2d = SingletonMonoBehaviour<CameraManager>.Instance.GetPositionWorldToGui(pos3d);
        // z is zeroed to keep the icon on the GUI plane.
        pos2d.z = 0.0f;
        // Only the newest icon is kept; earlier icons still fly, but IsEndEffect stops checking
        // them.
        _lastTreasureIcon = TreasureIcon.Create(_root);
        _lastTreasureIcon.SetIcon(pos2d, type);
        _lastTreasureIcon.MoveTo(targetPos2d);
    }
    
    /// <summary>
    /// 演出終了判定.
    /// </summary>
    public bool IsEndEffect() {
        // アイコンが動いているならブロック
        if (_lastTreasureIcon != null && _lastTreasureIcon.IsMove()) {
            return false;
        }

        // トゥイーンが動いているならブロック
        if (_lastTween != null && _lastTween.tweenFactor < 1.0f) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 敵を倒したときの増加.
    /// </summary>
    public void Add(TreasureType type) {
        // Clearing first means a type with no case leaves no tween to wait on.
        _lastTween = null;
        switch (type) {
            case TreasureType.Normal:
                _normalNum++;
                _normalNumLabel.text = _normalNum.ToString();
                _lastTween = _normalPos.GetComponent<UITweener>();
                break;
            case TreasureType.Silver:
                _silverNum++;
                _silverNumLabel.text = _silverNum.ToString();
                _lastTween = _silverPos.GetComponent<UITweener>();
                break;
            case TreasureType.Gold:
                _goldNum++;
                _goldNumLabel.text = _goldNum.ToString();
                _lastTween = _goldPos.GetComponent<UITweener>();
                break;
        }

        // The tween restarts from its beginning, so each arrival replays it even if the previous
        // one is still running.
        if (_lastTween != null) {
            _lastTween.ResetToBeginning();
            _lastTween.PlayForward();
        }
    }
}
