/*
 * Assigns render queues to the mesh renderers under the listed parents whose shader name starts
 * with the base name, ordered by their depth from this camera. updateMeshData collects the
 * renderers and must run again if the meshes change. updateRenderQueue sorts them and hands out
 * descending queues, either on each pre-render or when called.
 */
using UnityEngine;
using System.Collections.Generic;

public class OutlineZOrder : MonoBehaviour{
	public int	_baseRenderQueue = 2999;
	public int	_minRenderQueue = 2900;
	public float _outlineZOffset = 0.01f;
    public bool _updatePreRender;
	public string _baseShaderName = "WC/MapStructure";
	public string _outlineShaderSuffix = "Outline";
	public GameObject[] _meshParents;
	
	private Camera _camera;
	private List<OutlineSortParams> _sortParamList;
	
	void Awake() {
		_camera = this.GetComponent<Camera>();
		updateMeshData();
	}
	
	public void updateMeshData() {
		_sortParamList = new List<OutlineSortParams>();
		if (_meshParents != null) {
	        foreach (GameObject meshParent in _meshParents) {
		        MeshRenderer[] meshes = meshParent.GetComponentsInChildren<MeshRenderer>();
		        if (meshes != null) {
			        foreach (MeshRenderer mesh in meshes) {
				        string shader_name = mesh.material.shader.name;
				        if (shader_name.IndexOf(_baseShaderName) == 0) {
					        // Outline meshes get a small depth bias, so they sort as slightly
					        // farther than a base mesh at the same depth.
					        float z_offset = shader_name.Contains(_outlineShaderSuffix) ? _outlineZOffset : 0f;
					        _sortParamList.Add(new OutlineSortParams() { _meshRenderer = mesh, _z_offset = z_offset});
				        }
			        }
		        }
	        }
        }
	}
	
    void OnPreRender() {
        if (_updatePreRender) {
            updateRenderQueue();
        }
    }
	
    public void updateRenderQueue() {
        if (_camera) {
	        _sortParamList.ForEach(
		        sort_params => {
			        Vector3 pos_world = sort_params._meshRenderer.transform.position;
			        Vector3 pos_view = _camera.WorldToViewportPoint(pos_world);
			        sort_params._z = pos_view.z;
		        }
	        );

	        _sortParamList.Sort(
		        (OutlineSortParams x, OutlineSortParams y) => 
		        x._z == y._z && x._z_offset == y._z_offset ? 0 : x._z + x._z_offset - (y._z + y._z_offset) > 0f ? 1 : -1
	        );
	        
	        int render_queue = _baseRenderQueue;
	        _sortParamList.ForEach(
		        sort_params => {
			        // The nearest mesh comes first: depths 5, 5.01 (outline) and 8 get 2999, 2998
			        // and 2997. From the 100th mesh on, all share the 2900 floor.
			        sort_params._meshRenderer.material.renderQueue = System.Math.Max(render_queue, _minRenderQueue);
			        render_queue--;
		        }
	        );
        }
    }
}

/// <summary>
/// A class rather than a struct, so the _z set inside the ForEach lambda stays in the list's
/// element.
/// </summary>
internal class OutlineSortParams {
	public MeshRenderer _meshRenderer;
	public float _z;
	public float _z_offset;
}
