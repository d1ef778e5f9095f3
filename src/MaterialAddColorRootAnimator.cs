/*
 * Each frame, applies addColor to the _AddColor property of every mesh and skinned mesh renderer
 * under this object. The renderer lists are captured once and only refreshed by ResetMaterial.
 */
using UnityEngine;

public class MaterialAddColorRootAnimator : MonoBehaviour {
    public Color addColor;
    MeshRenderer[] _meshs;
    SkinnedMeshRenderer[] _skinMeshs;

    void Awake()
    {
        this.ResetMaterial();
    }

    public void ResetMaterial()
    {
        // The true argument includes inactive children, so call ResetMaterial again after adding
        // or removing renderers.
        _meshs = GetComponentsInChildren<MeshRenderer>(true);
        _skinMeshs = GetComponentsInChildren<SkinnedMeshRenderer>(true);
        this.Update();
    }

    void Update()
    {
        if (_meshs != null)
        {
            foreach(var mesh in _meshs)
            {
                if (mesh != null)
                {
                    mesh.material.SetColor("_AddColor", addColor);
                }
            }
        }
        if (_skinMeshs != null)
        {
            foreach (var mesh in _skinMeshs)
            {
                if (mesh != null)
                {
                    mesh.material.SetColor("_AddColor", addColor);
                }
            }
        }
    }
}
