/*
 * Sends four alpha parameters and a texture scale/offset vector to the material of this object's
 * MeshRenderer and/or SkinnedMeshRenderer on every frame. Awake caches the renderer materials and
 * applies the values once before the first frame.
 */
using UnityEngine;

public class textModifyColor : MonoBehaviour
{
	public float AlphaIntencity = 1.0f;
	public float AlphaScale = 1.0f;
	public float AlphaOffset = 0.0f;
	public float AlphaShift = 0.03f;
	public Vector4 TextureUVs = new Vector4( 1.0f, 1.0f, 0.0f, 0.0f );
    
    private MeshRenderer _mesh = null;
    private SkinnedMeshRenderer _skinMesh = null;
    private Material _meshMaterial = null;
    private Material _skinMeshMaterial = null;

    // Use this for initialization
    void Awake()
	{
		// メッシュを取得
		_mesh = this.gameObject.GetComponent< MeshRenderer >();
		_skinMesh = this.gameObject.GetComponent< SkinnedMeshRenderer >();

		// 変更するマテリアルを決定
		if(_mesh!=null){
			// Renderer.material gives this renderer its own instance, so other users of the shared
			// material are not affected.
			_meshMaterial = _mesh.material;
		}
		if(_skinMesh!=null){
			_skinMeshMaterial = _skinMesh.material;
		}

		// 更新処理を有効にする
		Update();
	}

    void Update()
    {
        // 設定したパラメータをシェーダに送る
        if( _mesh != null )
        {
            _meshMaterial.SetFloat("_AInt", AlphaIntencity);
            _meshMaterial.SetFloat("_AScl", AlphaScale);
            _meshMaterial.SetFloat("_AOfs", AlphaOffset);
            _meshMaterial.SetFloat("_ASft", AlphaShift);
            // _MainTex_ST holds texture tiling in xy and offset in zw; the default (1,1,0,0) means
            // no scaling and no shift. Sending it every frame replaces any tiling or offset set
            // elsewhere on this material.
            _meshMaterial.SetVector("_MainTex_ST", TextureUVs);
        }
        if( _skinMesh != null )
        {
            // The skinned renderer gets the same five values when it is present.
            _skinMeshMaterial.SetFloat("_AInt", AlphaIntencity);
            _skinMeshMaterial.SetFloat("_AScl", AlphaScale);
            _skinMeshMaterial.SetFloat("_AOfs", AlphaOffset);
            _skinMeshMaterial.SetFloat("_ASft", AlphaShift);
            _skinMeshMaterial.SetVector("_MainTex_ST", TextureUVs);
        }
    }
}
