/*
 * Applies a loaded material's main and chroma textures to a UITexture once the material becomes
 * available. LoadWaitAndSet only records the name and switches to Loading. Update then polls
 * TextureManager every frame; on success it builds a new material from the UITexture's current
 * one, copies both textures in, assigns it and moves to End, so polling stops.
 */
using UnityEngine;

public class ChromaPackMaskShaderHelper : BaseObject
{
	enum State
	{
		Idle,
		Loading,
		End,
	}

	[SerializeField]
	UITexture	_uiTex;

	State		_state;
	string		_matName;
	

	#region public
	/// <summary>
	/// Calling again with another name restarts the wait, even after an earlier load has finished.
	/// </summary>
	public void LoadWaitAndSet(string texName)
	{
		_matName = texName;
		_state = State.Loading;
	}
	#endregion


	#region private
	void Update()
	{
		switch (_state)
		{
			case State.Loading:
			{
				if (TextureManager.DoesMaterialExist(_matName))
				{
					Material matBuf = TextureManager.GetMaterial(_matName);
					_state = State.End;
						
					// マテリアルインスタンスをここで生成し（新規テクスチャ作成時と同じ処理）、
					// それのメインテクスチャとクロマテクスチャを個別に設定しなおす。
					
					
					Material	matIns = new Material(_uiTex.material);			// マテリアルインスタンスNew
					Texture		main = matBuf.GetTexture("_MainTex");
					Texture		chroma = matBuf.GetTexture("_ChromaTex");

					matIns.SetTexture("_MainTex", main);
					matIns.SetTexture("_ChromaTex", chroma);


					
					
					_uiTex.material = matIns;
				}
			}
			break;
		}
	}
	#endregion
}
