/*
 * Flies a treasure box icon from a screen point to its counter in TreasureInfo, bowing sideways
 * and swelling on the way, then adds to that counter and destroys itself. Create spawns it,
 * SetIcon places it and plays its clip, and MoveTo sets up the flight and hides the sprite for 2
 * s. Update waits out _waitTime, then _moveWaitTime and the clip, before each step.
 */
using UnityEngine;

public class TreasureIcon : MonoBehaviour {
    public UISprite _iconSprite;

    public Animation _animation;

    Transform       _myTrans = null;
    Vector3         _startPos;
    Vector3         _currentPos;
    Vector3         _targetPos;

    Vector3         _moveSpeed;

    float           _moveTime = 0.0f;
    float           _moveTimeMax = 0.0f;
    Vector3         _moveRandom;
    bool            _moveIcon;
    float           _moveWaitTime = 0.0f;
    float           _waitTime = 0.0f;

    TreasureType    _type;

    /// <summary>
    /// 生成.
    /// </summary>
    public static TreasureIcon Create(GameObject parent) {
        // Loads the prefab through ResourceManager and attaches it as a child of parent with
        // NGUITools.
        const string file = "2D_WC/Prefab/Battle/TreasureIcon";
        GameObject go = NGUITools.AddChild(parent, SingletonMonoBehaviour<ResourceManager>.Instance.Load(file, false) as GameObject);
        go.name = "TreasureIcon";
        return go.GetComponent<TreasureIcon>();
    }

    void Update() {
        // _waitTime counts down every frame; once it is no longer positive, the sprite is shown
        // every frame.
        _waitTime -= PauseManager.GetDeltaTime();
        if (_waitTime > 0) {
            return;
        }

        _iconSprite.gameObject.SetActive(true);

        if (_moveIcon == true) {
            if (_moveWaitTime > 0.0f) {
                _moveWaitTime -= PauseManager.GetDeltaTime();

            } else if (_animation.isPlaying == false) {
                UpdateMoveAnimation();
            }
        }
    }

    /// <summary>
    /// アイコンの準備.
    /// </summary>
    public void SetIcon(Vector3 position, TreasureType type) {
        _myTrans = transform;
        _myTrans.position = position;
        // The local position is read back after setting the world position, because MoveTo and the
        // flight work in the parent's local space.
        _currentPos = _myTrans.localPosition;
        _type = type;

        // 種別
        _iconSprite.spriteName = type.GetIconName();

        _moveWaitTime = 0.0f;

        _animation.Play();
    }

    /// <summary>
    /// 時間設定.
    /// </summary>
    public void SetWaitTime(float waittime) {
        _moveWaitTime = waittime;
    }

    /// <summary>
    /// ターゲット指定.
    /// </summary>
    public void MoveTo(Vector3 targetPos2d) {
        // Within 1 unit of the target, the icon just snaps there and no flight starts, so
        // _moveIcon stays false.
        Vector3 sub = _currentPos - targetPos2d;
        float sub_length = sub.magnitude;

        if (sub_length < 1.0f) {
            _myTrans.localPosition = targetPos2d;
            return;
        }

        _targetPos = targetPos2d;
        _startPos = _currentPos;
        // _moveRandom is perpendicular to the path in the XY plane and a tenth of its length: a
        // move of (100,0,0) gives (0,10,0). Scaled by sin, it bows the path most at mid-flight and
        // returns to zero on arrival.
        _moveRandom = Vector3.Cross(_targetPos - _startPos, new Vector3(0, 0, -1.0f)) * 0.1f;
        _moveTime = _moveTimeMax = 0.75f;
        _moveSpeed.x = Screen.width * ((_targetPos.x - _currentPos.x) / (Screen.width * 0.5f));
        _moveSpeed.y = Screen.height * ((_targetPos.y - _currentPos.y) / (Screen.height * 0.5f));

        _moveIcon = true;
        _waitTime = 2;

        _iconSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// 移動アニメーション.
    /// </summary>
    private void UpdateMoveAnimation() {
        _moveTime -= PauseManager.GetDeltaTime();
        // The squared elapsed fraction eases the motion; scale peaks at 3 when timeRate is 0.5.
        float timeRate = 1.0f - (_moveTime / _moveTimeMax);
        timeRate *= timeRate;
        float sin = Mathf.Sin(Mathf.PI * timeRate);
        // ease in - out
        float linear = Mathf.Cos(Mathf.PI * 0.5f * timeRate);
        // 拡縮
        Vector3 scale = Vector3.one * (1.0f + 2.0f * sin);
        // linear 補間
        _currentPos = linear * _startPos + (1.0f - linear) * _targetPos + _moveRandom * sin;

        //  停止
        if (timeRate >= 1.0f) {
            _currentPos = _targetPos;
            scale = Vector3.one;

            _moveIcon = false;
            //ぽこんとしても大丈夫なようにカメラをゆらしておく
            SingletonMonoBehaviour<CameraManager>.Instance.SetShake(0.2f, 0.5f);

            _iconSprite.depth -= 50000;

            // Arrival credits TreasureInfo with this type; the return skips writing the transform
            // after Destroy.
            SingletonMonoBehaviour<InterfaceManager>.Instance.GetTreasureInfo().Add(_type);

            Destroy(gameObject);
            return;
        }
        _myTrans.localPosition = _currentPos;
        _myTrans.localScale = scale;
    }

    /// <summary>
    /// 移動中かどうか
    /// </summary>
    public bool IsMove() {
        // True from MoveTo until arrival; TreasureInfo.IsEndEffect polls it.
        return _moveIcon;
    }
}
