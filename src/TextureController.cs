/*
 * Applies a named texture to a UITexture once TextureManager has it, then runs an optional
 * callback. The component stays disabled except while loading, so Update polls only after
 * LoadWaitAndSet. SetMainTexture sets or clears the texture directly, and the Mode decides whether
 * clearing drops the material.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(UITexture))]
public class TextureController : BaseObject {
	
	public UITexture	_uiTex;
	[SerializeField]
	private	Mode	_mode;

	private	State	_state;
	private	string	_texName;
	
	System.Action	_onLoadDone;


	public	bool	IsLoadDone(){
		return _state == State.End;
	}

	public	void	LoadWaitAndSet( string texName, System.Action onLoadDone = null ){

		// ロード後にテクスチャ最適化
		_texName		= texName;
		// A new call replaces the name and callback of any load still pending.
		_onLoadDone		= onLoadDone;
		_state			= State.Loading;

		//ロード中は回す
		enabled			= true;
	}

	public	void	SetMainTexture( Texture tex ){

		if( _uiTex == null )	return;
		
		if( tex != null ){
			if( _uiTex.material != null ){
				_uiTex.material.mainTexture = tex;
			}
			else	_uiTex.mainTexture = tex;
		}
		else{
			// True for Normal with a material and for ForceApplyMaterial, and both remove the
			// material. UseCustomMaterial with a material clears only its texture, and Normal
			// without one clears mainTexture.
			bool isForceApplyUITexture	= (_mode == Mode.Normal 
			                               && _uiTex.material != null )
										|| _mode == Mode.ForceApplyMaterial;
			if( isForceApplyUITexture ){
				_uiTex.material		= null;
			}
			else if( _uiTex.material != null ){
				_uiTex.material.mainTexture = null;
			}
			else{
				_uiTex.mainTexture = null;
			}
		}
	}

	public	void	EnableUITexture( bool b ){
		if( _uiTex != null ){
			_uiTex.enabled	= b;
		}
	}

	/// <summary>
	/// ロードが完了しているかを返す
	/// </summary>
	/// <returns>
	///	true	: ロード終了済み
	///	false	: ロード中
	/// </returns>
	public bool HasLoadDone()
	{
		return _state == State.End;
	}


	void Awake () {
		if( _uiTex == null ){
			_uiTex		= GetComponent<UITexture>();
		}
		_state			= State.None;

		enabled			= false; // OnEnable() / OnDisableのみ呼ぶ
		
		if( _uiTex != null
		   && _uiTex.material != null ){
			// Any material on the prefab switches the mode to UseCustomMaterial, overriding a
			// serialized ForceApplyMaterial.
			_mode		= Mode.UseCustomMaterial;
		}
	}
	
	void Update()
	{
		switch( _state )
		{
		case State.Loading:

			// notLoad もしくは loading
			if( TextureManager.DoesExistMaterialOrTexture( _texName ) ){

				// ロードが完了した場合には最適化を行いingameclient系のクラスに渡す
				bool	isForceApply	= _mode == Mode.ForceApplyMaterial;
				// If ApplyTo fails, the state stays Loading and the next frame tries again.
				if( TextureManager.ApplyTo( _uiTex, _texName, isForceApply ) ){

					// Done before the callback, so a new LoadWaitAndSet call made inside the
					// callback keeps its Loading state.
					enabled			= false;
					_state			= State.End;

					if( _onLoadDone != null )
						_onLoadDone();
				}
			}
			break;

		default:
		case State.None:
		case State.End:
			break;
		}
	}

	#region MMM
	private	enum Mode{
		Normal 				= 0,
		UseCustomMaterial	= 1,	// prefabに最初から設定されているMaterialを使う
		ForceApplyMaterial	= 2,
	}
	private	enum State{
		None,
		Loading,
		End,
	}
	#endregion
}
