/*
 * Each frame, writes color to the material color of this object's mesh renderer or skinned mesh
 * renderer, and once in Awake before the first frame.
 */
using UnityEngine;

public class MaterialAnimator : MonoBehaviour {
    public Color color;
    MeshRenderer _mesh;
    SkinnedMeshRenderer _skinMesh;

	void Awake()
	{
        _mesh = GetComponent<MeshRenderer>();
        _skinMesh = GetComponent<SkinnedMeshRenderer>();
        this.Update();
	}
	
	void Update () {
        if(_mesh != null)
        {
            _mesh.material.color = color;
        }
        if (_skinMesh != null)
        {
            _skinMesh.material.color = color;
        }
	}
}
