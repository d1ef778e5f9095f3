/*
 * Gives the attached UITexture a copy of its material that uses a shader loaded from Resources. It
 * then scrolls a wave position each frame through the _SawtoothWaveParams vector.
 */
using UnityEngine;

public class SawtoothWave : MonoBehaviour {

	public float	_scrollSpeed = 0.4f;
	public float	_vScale = 0.02f;
	public float	_hScale = 0.1f;
	public int		_waveNum = 1;
	public float	_scrollHeight = 1.5f;
	
	private float	scroll;
	private UITexture _uiTex;

	// Use this for initialization
	void Awake () {
		// 設定uiTex
		_uiTex			= GetComponent<UITexture>();

		// shaderセット
		if (_uiTex != null) {
			Shader		targetShader	= Resources.Load("Shader/WC/SawtoothWaveShader") as Shader;
			Material	mat				= new Material( targetShader );
			mat.CopyPropertiesFromMaterial( _uiTex.material );

			UpdateMaterialParam( mat, 0.0f );
			
			_uiTex.material = mat;
		}
	}
	
	void OnDestroy(){
	}

	/// <summary>
	/// 波の設定内容をマテリアルに反映する
	/// </summary>
	/// <param name="material"></param>
	private void UpdateMaterialParam(Material material, float vposition =0.0f) {
		// x: vertical_position
		// y: vertical_scale
		// z: horizontal_scale
		// w: wave_num
		material.SetVector("_SawtoothWaveParams", new Vector4(vposition, _vScale, _hScale, _waveNum));
	}

	// Update is called once per frame
	void Update () {
		scroll += Time.deltaTime * _scrollSpeed;

		// scroll wraps to 0 at _scrollHeight. With speed 0.4 and height 1.5 a cycle lasts 3.75
		// seconds, and the position 1 - scroll runs from 1 down to -0.5.
		if (scroll >= _scrollHeight) {
			scroll		= 0.0f;
		}

		// Updates the draw call's dynamic material, and skips frames before a draw call exists.
		var	drawMaterial	= _uiTex != null && _uiTex.drawCall != null? _uiTex.drawCall.dynamicMaterial : null;
		if( drawMaterial ){
			UpdateMaterialParam( drawMaterial, 1.0f - scroll );
		}
	}
}
