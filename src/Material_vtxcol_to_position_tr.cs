/*
 * Each frame, and also in edit mode, copies colour, vertex-displacement and offset-scale values
 * from the inspector fields into the renderer's material. Awake finds a MeshRenderer and a
 * SkinnedMeshRenderer and keeps each one's material. It then calls Update once, so the values are
 * set before the first frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Material_vtxcol_to_position_tr : MonoBehaviour {
	// 頂点カラーの赤チャンネルをローカル座標に変換するための係数
	public float VtxColorToPosition;

	// 頂点カラーのアルファチャンネルを変換するための係数
	public float VtxAlphaToHeight;

	// アタッチされたオブジェクトのマテリアル
	MeshRenderer _mesh;

	SkinnedMeshRenderer _skinMesh;

	Material _meshMaterial;

	Material _skinMeshMaterial;

	// マテリアルの色付けをデフォルトの色で初期化
	public Color MultipleColor = new Color(1, 1, 1, 1);

	public Color AddColor = new Color(0, 0, 0, 0);

	public float OffsetScale = 1f;

	void Awake() {
		_mesh = GetComponent<MeshRenderer>();
		_skinMesh = GetComponent<SkinnedMeshRenderer>();
		if (_mesh != null) {
			// Reading material gives this renderer its own material instance, so the writes below
			// do not touch the shared asset.
			_meshMaterial = _mesh.material;
		}
		if (_skinMesh != null) {
			_skinMeshMaterial = _skinMesh.material;
		}

		Update();
	}

	/// <summary>
	/// Each block is skipped when its renderer was not on the object at Awake.
	/// </summary>
	void Update() {
		if (_meshMaterial != null) {
			_meshMaterial.SetColor("_Color", MultipleColor);
			_meshMaterial.SetColor("_AddColor", AddColor);
			_meshMaterial.SetFloat("_VtxMove", VtxColorToPosition);
			_meshMaterial.SetFloat("_VtxHeight", VtxAlphaToHeight);
			_meshMaterial.SetFloat("_OffsetScale", OffsetScale);
		}

		if (_skinMeshMaterial != null) {
			_skinMeshMaterial.SetColor("_Color", MultipleColor);
			_skinMeshMaterial.SetColor("_AddColor", AddColor);
			_skinMeshMaterial.SetFloat("_VtxMove", VtxColorToPosition);
			_skinMeshMaterial.SetFloat("_VtxHeight", VtxAlphaToHeight);
			_skinMeshMaterial.SetFloat("_OffsetScale", OffsetScale);
		}
	}
}
