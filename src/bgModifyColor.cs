/*
 * Pushes nine public shading parameters into the material of this object's MeshRenderer,
 * SkinnedMeshRenderer or both on every frame, so changing a field from the inspector or from code
 * shows on the next frame. Awake caches each renderer and its material, then calls Update once so
 * the values are applied before the first rendered frame.
 */
using UnityEngine;

public class bgModifyColor : MonoBehaviour
{
	public float Hue = 0.0f;
	public float Saturation = 1.0f;
	public float Hightness = 0.0f;
	public float Contrast = 0.0f;
	public Color ModColor = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
	public Color AddColor = new Color( 0.0f, 0.0f, 0.0f, 0.0f );
	public float LerpSubTexture = 0.0f;
	public float ModSubTexture = 1.0f;
	public float AddSubTexture = 0.0f;

    private MeshRenderer _mesh = null;
    private SkinnedMeshRenderer _skinMesh = null;
    private Material _meshMaterial = null;
    private Material _skinMeshMaterial = null;

    // Use this for initialization
    void Awake()
	{
		// メッシュを取得
		_mesh = this.gameObject.GetComponent< MeshRenderer >();
		_skinMesh = this.gameObject.GetComponent<SkinnedMeshRenderer>();

		// 変更するマテリアルを決定
		if(_mesh!=null){
			// Renderer.material returns a material instance owned by this renderer, so these
			// settings do not reach other objects that use the shared material.
			_meshMaterial = _mesh.material;
		}
		if(_skinMesh!=null){
			_skinMeshMaterial = _skinMesh.material;
		}

		// 更新処理を有効にする
		Update();
	}

    // Update is called once per frame
    void Update()
    {
        // 設定したパラメータをシェーダに送る

        if( _mesh != null )
        {
            // A renderer found in Awake always has its material cached there, so testing the
            // renderer is enough. All values are sent every frame, even when they have not
            // changed.
            _meshMaterial.SetFloat("_hue", Hue);
            _meshMaterial.SetFloat("_sat", Saturation);
            _meshMaterial.SetFloat("_bgh", Hightness);
            _meshMaterial.SetFloat("_con", Contrast);
            _meshMaterial.SetColor("_mcol", ModColor);
            _meshMaterial.SetColor("_acol", AddColor);
            _meshMaterial.SetFloat("_texlerp", LerpSubTexture);
            _meshMaterial.SetFloat("_texmod", ModSubTexture);
            _meshMaterial.SetFloat("_texadd", AddSubTexture);
        }
        if( _skinMesh != null )
        {
            // When both renderers are present, both materials get identical values.
            _skinMeshMaterial.SetFloat("_hue", Hue);
            _skinMeshMaterial.SetFloat("_sat", Saturation);
            _skinMeshMaterial.SetFloat("_bgh", Hightness);
            _skinMeshMaterial.SetFloat("_con", Contrast);
            _skinMeshMaterial.SetColor("_mcol", ModColor);
            _skinMeshMaterial.SetColor("_acol", AddColor);
            _skinMeshMaterial.SetFloat("_texlerp", LerpSubTexture);
            _skinMeshMaterial.SetFloat("_texmod", ModSubTexture);
            _skinMeshMaterial.SetFloat("_texadd", AddSubTexture);
        }
    }
}
