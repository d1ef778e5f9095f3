/*
 * Core filter button whose SetInfo also shows a core image, applying it at once when the texture
 * exists and otherwise requesting it and polling each frame in a coroutine until it can be
 * applied.
 */
using UnityEngine;
using System.Collections;

public class PartyFilterCoreBtn : PartySortBtnBase
{
	private const string _spriteNameOn = "sort_btn_yellow";
	private const string _spriteNameOff = "sort_btn_gray";
	private const string _spriteNameNone = "sort_btn_void";

	public UITexture _coreTex;
	private string _texName = string.Empty;

	public void SetInfo(GameObject owner, int btnIdx, string str, string funcStr, bool isSelected, bool isToggle)
	{
		// Stops a load started by an earlier SetInfo so that it cannot later overwrite this
		// button's texture.
		StopCoroutine("LoadCoreTexture");
		Initialize(owner, isToggle, funcStr, _spriteNameOn, _spriteNameOff, _spriteNameNone);
		ChangeSelected(isSelected);

		BtnIdx = btnIdx;
		_btnTxt.text = str;

		// コア画像
		switch (btnIdx)
		{
			// Index 7 uses the small core image for id 9999; any other index n uses core id (n +
			// 1) * 10, e.g. index 2 gives 30.
			case 7: _texName = TextureManager.GetCoreSmallFileName(9999); break;
			default:
				_texName = TextureManager.GetCoreFileName((btnIdx + 1) * 10);
				break;
		}

		// 画像ロード
		if (TextureManager.Exists(_texName))
		{
			PartyTextureUtil.ApplyTo(_coreTex, _texName);
		}
		else
		{
			TextureManager.LoadCoreTexture(_texName);
			StartCoroutine("LoadCoreTexture");
		}
	}

	/// <summary>
	/// Tries ApplyTo once per frame and ends as soon as it reports success.
	/// </summary>
	private IEnumerator LoadCoreTexture()
	{
		bool exists = false;
		while (exists == false)
		{
			exists = PartyTextureUtil.ApplyTo(_coreTex, _texName);
			yield return null;
		}
		yield return null;
	}
}
