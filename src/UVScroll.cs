/*
 * Scrolls the texture offset of one material on this object's Renderer. Awake or Init picks the
 * material by index, and ResetAnimation loads the start-delay and duration timers. Each tick,
 * UpdateImpl waits out the delay, counts the duration down when it is positive, then moves the
 * offset and writes it to the targetName property. When isPausable, the tick runs in Update on
 * PauseManager.GetDeltaTime; otherwise it runs in FixedUpdate on Time.fixedDeltaTime.
 */
using UnityEngine;

public class UVScroll : MonoBehaviour
{
    [SerializeField, PropertyLabel("マテリアルID")] int targetId;
    [SerializeField, PropertyLabel("プロパティ名")] string targetName = "_MainTex";
    [SerializeField, PropertyLabel("スクロール速度(U)")]  float scrollSpeedU = -0.2f;
    [SerializeField, PropertyLabel("スクロール速度(V)")]  float scrollSpeedV = 0.03f;
    [SerializeField, PropertyLabel("スクロール時間(0:無限)")] float duration = 0f;
    [SerializeField, PropertyLabel("開始時間オフセット")] float startDelay = 0f;    
    [SerializeField, PropertyLabel("OnEnable時にリセット")] bool _onEnableResetTimecount = false;
    [SerializeField, PropertyLabel("ポーズ無効")] bool isAuto = true;

    /// <summary>
    /// One flag, inverted, chooses which clock drives the scroll.
    /// </summary>
    public bool isPausable { get { return !isAuto; } set { isAuto = !value; } }

    Material _material = null;
    Vector2 _offset = Vector2.zero;

    float _delayTimer = 0f;
    float _playTimer = 0f;

    Material GetMaterial(int index)
    {
        var r = GetComponent<Renderer>();
        if (r == null) { return null; }

        // Renderer.materials gives this renderer its own material instances, so the scroll does
        // not move other objects that share the material.
        var ms = r.materials;
        if (ms == null) { return null; }

        if (ms.Length <= index)
        {
            return null;
        }

        return ms[index];
    }

    public void Init(
        int materialIndex, Vector2 scrollSpeed,
        float duration = 0f, float startDelay = 0f)
    {
        this.targetId = Mathf.Max(materialIndex, 0);
        this.scrollSpeedU = scrollSpeed.x;
        this.scrollSpeedV = scrollSpeed.y;
        this.duration = duration;
        this.startDelay = startDelay;
        this._material = GetMaterial(materialIndex);

        ResetAnimation();
    }

    public void ResetAnimation()
    {
        _offset = Vector2.zero;
        _delayTimer = Mathf.Max(0f, startDelay);
        // A duration of 0 leaves the timer at 0, but UpdateImpl checks the timer only when
        // duration is above 0, so 0 scrolls without end.
        _playTimer = Mathf.Max(0f, duration);
    }

    void Awake()
    {
        _material = GetMaterial(targetId);
        ResetAnimation();
    }

    void OnEnable()
    {
        if (_onEnableResetTimecount)
        {
            ResetAnimation();
        }
    }

    void Update()
    {
        
        if (isPausable) { UpdateImpl(PauseManager.GetDeltaTime()); }
    }

    void FixedUpdate()
    {
        if (!isPausable) { UpdateImpl(Time.fixedDeltaTime); }
    }

    void UpdateImpl(float elapsed)
    {
        if (_material == null) { return; }

        // Example: delay 0.5 with 0.2 s ticks gives 0.3, then 0.1, then -0.1, and that third tick
        // scrolls by the full 0.2, because the overshoot is not subtracted.
        if (0f < _delayTimer)
        {
            _delayTimer -= elapsed;
            if (0f < _delayTimer) { return; }
        }

        // When the duration is used up, the offset freezes where it is until ResetAnimation runs
        // again.
        if (0f < duration)
        {
            _playTimer = Mathf.Max(0f, _playTimer - elapsed);
            if (_playTimer <= 0f) { return; }
        }

        _offset += new Vector2(scrollSpeedU, scrollSpeedV) * elapsed;
        // Repeat wraps into [0,1); for example, an x of -0.05 becomes 0.95.
        _offset.x = Mathf.Repeat(_offset.x, 1f);
        _offset.y = Mathf.Repeat(_offset.y, 1f);
        _material.SetTextureOffset(targetName, _offset);
    }
}
