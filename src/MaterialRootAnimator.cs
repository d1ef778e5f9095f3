/*
 * Each frame, writes color to the material color of every mesh and skinned mesh renderer in this
 * hierarchy, using renderer lists gathered by ResetMaterial.
 */
using UnityEngine;

public class MaterialRootAnimator : MonoBehaviour {
    public Color color;
    MeshRenderer[] _meshs;
    SkinnedMeshRenderer[] _skinMeshs;

    void Awake()
    {
        this.ResetMaterial();
    }

    public void ResetMaterial()
    {
        _meshs = GetComponentsInChildren<MeshRenderer>(true);
        _skinMeshs = GetComponentsInChildren<SkinnedMeshRenderer>(true);
        this.Update();
    }
	
	void Update () {
        if (_meshs != null)
        {
            foreach (var mesh in _meshs)
            {
                // Skips renderers destroyed since the lists were last gathered, because Unity
                // reports destroyed objects as null.
                if (mesh != null)
                {
                    mesh.material.color = color;
                }
            }
        }
        if (_skinMeshs != null)
        {
            foreach (var mesh in _skinMeshs)
            {
                if (mesh != null)
                {
                    mesh.material.color = color;
                }
            }
        }
	}
}
