/*
 * Each frame, pushes addColor into the _AddColor property of this object's mesh renderer or
 * skinned mesh renderer material, and once more in Awake.
 */
using UnityEngine;

public class MaterialAddColorAnimator : MonoBehaviour
{
    public Color addColor;
    MeshRenderer _mesh;
    SkinnedMeshRenderer _skinMesh;

    void Awake()
    {
        // Replaces any value set in the inspector with black at startup.
        addColor = Color.black;
        _mesh = GetComponent<MeshRenderer>();
        _skinMesh = GetComponent<SkinnedMeshRenderer>();
        this.Update();
    }

    void Update()
    {
        if (_mesh != null)
        {
            _mesh.material.SetColor("_AddColor", addColor);
        }
        if (_skinMesh != null)
        {
            _skinMesh.material.SetColor("_AddColor", addColor);
        }
    }
}
