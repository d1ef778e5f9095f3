/*
 * Pushes three inspector values, MainColor, SubColor and Threshold, into the _Color, _SubColor and
 * _Thres properties of the material on this object's MeshRenderer, SkinnedMeshRenderer, or both.
 * It does this every frame, so edits take effect immediately.
 */
using UnityEngine;

public class Material_mask_thr : MonoBehaviour
{
    public Color MainColor = new Color(1, 1, 1, 1);
    public Color SubColor = new Color(1, 1, 1, 1);
    public float Threshold;

    private MeshRenderer _mesh;
    private SkinnedMeshRenderer _skinMesh;

    private Material _meshMaterial;
    private Material _skinMeshMaterial;

    void Awake()
    {
        _mesh = GetComponent<MeshRenderer>();
        _skinMesh = GetComponent<SkinnedMeshRenderer>();

        if (_mesh != null)
        {
            // Reading .material gives this renderer its own material instance, so the values do
            // not reach other objects sharing the asset.
            _meshMaterial = _mesh.material;
        }
        if (_skinMesh != null)
        {
            _skinMeshMaterial = _skinMesh.material;
        }

        // Calling Update here applies the values before the first frame is drawn.
        Update();
    }

    void Update()
    {
        if (_meshMaterial != null)
        {
            _meshMaterial.SetColor("_Color", MainColor);
            _meshMaterial.SetColor("_SubColor", SubColor);

            _meshMaterial.SetFloat("_Thres", Threshold);
        }
        if (_skinMeshMaterial != null)
        {
            _skinMeshMaterial.SetColor("_Color", MainColor);
            _skinMeshMaterial.SetColor("_SubColor", SubColor);

            _skinMeshMaterial.SetFloat("_Thres", Threshold);
        }
    }
}
