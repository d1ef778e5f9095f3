/*
 * Drives a wave shader from inspector values. Awake caches the material instance of this object's
 * mesh renderer and skinned mesh renderer. Update then copies the thirteen wave floats and the
 * tint into each cached material every frame. Fields with X, Y and Z prefixes feed the per-axis
 * length, amplitude and speed properties. The other fields feed the shared taper, step, offset and
 * colour scale properties.
 */
using UnityEngine;

public class Material_flag_vtxc_op : MonoBehaviour {
    public float XWaveLength = 1.0f;
    public float XWaveAmplitude = 1.0f;
    public float XWaveSpeed = 1.0f;
    public float YWaveLength = 1.0f;
    public float YWaveAmplitude = 1.0f;
    public float YWaveSpeed = 1.0f;
    public float ZWaveLength = 1.0f;
    public float ZWaveAmplitude = 1.0f;
    public float ZWaveSpeed = 1.0f;
    public float WaveTaper = 1.0f;
    public float WaveStep = 1.0f;
    public float WaveOffset = 1.0f;
    public float WaveColorScale = 1.0f;
    public Color Color = new Color(1, 1, 1, 1);

    MeshRenderer _mesh;
    SkinnedMeshRenderer _skinMesh;
    /// <summary>
    /// Reading renderer.material creates a per-renderer copy, so caching it here fetches that copy
    /// only once, and these edits do not reach the shared material.
    /// </summary>
    Material _meshMaterial;
    Material _skinMeshMaterial;

    void Awake()
    {
        _mesh = this.GetComponent<MeshRenderer>();
        _skinMesh = this.GetComponent<SkinnedMeshRenderer>();
        if (_mesh != null)
        {
            _meshMaterial = _mesh.material;
        }
        if (_skinMesh != null)
        {
            _skinMeshMaterial = _skinMesh.material;
        }
        // Pushes the values immediately, so the first rendered frame already uses them rather than
        // the material's own defaults.
        this.Update();
    }

    void Update()
    {
        // A null material means that renderer type is absent on this object, so its block is
        // skipped.
        if (_meshMaterial != null)
        {
            _meshMaterial.SetFloat("_WvLenX", XWaveLength);
            _meshMaterial.SetFloat("_WvAmpX", XWaveAmplitude);
            _meshMaterial.SetFloat("_WvSpdX", XWaveSpeed);
            _meshMaterial.SetFloat("_WvLenY", YWaveLength);
            _meshMaterial.SetFloat("_WvAmpY", YWaveAmplitude);
            _meshMaterial.SetFloat("_WvSpdY", YWaveSpeed);
            _meshMaterial.SetFloat("_WvLenZ", ZWaveLength);
            _meshMaterial.SetFloat("_WvAmpZ", ZWaveAmplitude);
            _meshMaterial.SetFloat("_WvSpdZ", ZWaveSpeed);
            _meshMaterial.SetFloat("_WvTap", WaveTaper);
            _meshMaterial.SetFloat("_WvStep", WaveStep);
            _meshMaterial.SetFloat("_WvOffs", WaveOffset);
            _meshMaterial.SetFloat("_WvColScl", WaveColorScale);
            _meshMaterial.SetColor("_Color", Color);
        }
        // When the object has both renderer types, both blocks run and write identical values to
        // each material.
        if (_skinMeshMaterial != null)
        {
            _skinMeshMaterial.SetFloat("_WvLenX", XWaveLength);
            _skinMeshMaterial.SetFloat("_WvAmpX", XWaveAmplitude);
            _skinMeshMaterial.SetFloat("_WvSpdX", XWaveSpeed);
            _skinMeshMaterial.SetFloat("_WvLenY", YWaveLength);
            _skinMeshMaterial.SetFloat("_WvAmpY", YWaveAmplitude);
            _skinMeshMaterial.SetFloat("_WvSpdY", YWaveSpeed);
            _skinMeshMaterial.SetFloat("_WvLenZ", ZWaveLength);
            _skinMeshMaterial.SetFloat("_WvAmpZ", ZWaveAmplitude);
            _skinMeshMaterial.SetFloat("_WvSpdZ", ZWaveSpeed);
            _skinMeshMaterial.SetFloat("_WvTap", WaveTaper);
            _skinMeshMaterial.SetFloat("_WvStep", WaveStep);
            _skinMeshMaterial.SetFloat("_WvOffs", WaveOffset);
            _skinMeshMaterial.SetFloat("_WvColScl", WaveColorScale);
            _skinMeshMaterial.SetColor("_Color", Color);
        }
    }
}
