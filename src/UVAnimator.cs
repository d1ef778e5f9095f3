/*
 * Applies a fixed texture offset and scale to one named texture property of one of the renderer's
 * materials. It reapplies them every frame, so values changed in the inspector show at once.
 */
using UnityEngine;

public class UVAnimator : MonoBehaviour
{
    [SerializeField, PropertyLabel("マテリアルID")]
    private int _targetId;

    [SerializeField, PropertyLabel("プロパティ名")]
    private string _targetName = "_MainTex";

    [SerializeField, PropertyLabel("オフセットU")]
    private float _offsetU;

    [SerializeField, PropertyLabel("オフセットV")]
    private float _offsetV;

    [SerializeField, PropertyLabel("スケールU")]
    private float _scaleU = 1;

    [SerializeField, PropertyLabel("スケールV")]
    private float _scaleV = 1;

    private Material _material;

    /// <summary>
    /// 指定したマテリアルIDの Material 変数を取得
    /// </summary>
    /// <returns>The material.</returns>
    /// <param name="index">マテリアルID</param>
    private Material GetMaterial(int index)
    {
        // Returns null when there is no Renderer or the index is past the last material; Update
        // then does nothing.
        Renderer renderer = this.GetComponent<Renderer>();
        if (renderer == null) return null;

        Material[] mats = renderer.materials;
        if (mats == null) return null;
        if (mats.Length <= index) return null;

        return mats[index];
    }

    public void ResetMaterial()
    {
        // Call again after changing _targetId or the renderer's materials, since the material is
        // cached.
        _material = this.GetMaterial(_targetId);
    }

    void Awake()
    {
        this.ResetMaterial();
        // Applies the values once before the first frame.
        this.Update();
    }

    void Update()
    {
        if (_material == null) return;

        var offset = new Vector2(_offsetU, _offsetV);
        var scale = new Vector2(_scaleU, _scaleV);
        _material.SetTextureOffset(_targetName, offset);
        _material.SetTextureScale(_targetName, scale);
    }
}
