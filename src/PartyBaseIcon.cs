/*
 * Base for party icons that load a texture by id and icon type and apply it once it is available.
 * RequestLoadTexture maps the id to a file name and asks TextureManager to load the texture if it
 * is absent. It then runs LoadIcon, which polls each frame until the texture applies and then
 * calls LoadIconFinished for subclasses. The stored name and the finished flag let a repeated
 * request for the same texture resume an interrupted load instead of starting over.
 */
using System;
using System.Collections;
using UnityEngine;

public class PartyBaseIcon : BaseObject
{
	protected string _texName = string.Empty;
	public UITexture _iconTexture;
	protected bool _touchEnable;
	protected IEnumerator _coLoadMethod;
	/// <summary>
	/// This is set false when a new name is requested and true only after LoadIcon has applied the
	/// texture.
	/// </summary>
	private bool _loadFinished;

	protected enum IconType
	{
		Ability,
		Card,
		Weapon,
		Material,
		Fragment
	}

	private string GetIconTextureName(int id, IconType type)
	{
		switch (type)
		{
		case IconType.Ability:
			return TextureManager.GetAbilityIconFileName(id);
		case IconType.Card:
			return TextureManager.GetHeroIconFileName(id);
		case IconType.Weapon:
			return TextureManager.GetWeaponIconFileName(id);
		case IconType.Material:
			return TextureManager.GetMaterialIconFileName(id);
		case IconType.Fragment:
			return TextureManager.GetHeroFragmentFileName(id);
		}
		// An unknown type yields an empty name, which RequestLoadTexture never treats as something
		// to resume.
		return string.Empty;
	}

	private void LoadIconTexture(IconType type)
	{
		if (!TextureManager.Exists(_texName))
		{
			switch (type)
			{
			case IconType.Ability:
				TextureManager.LoadAbilityIconTexture(_texName);
				break;
			case IconType.Card:
				TextureManager.LoadHeroIconTexture(_texName);
				break;
			case IconType.Weapon:
				TextureManager.LoadWeaponIconTexture(_texName);
				break;
			case IconType.Material:
				TextureManager.LoadMaterialIconTexture(_texName);
				break;
			case IconType.Fragment:
				TextureManager.LoadHeroFragmentTexture(_texName);
				break;
			}
		}
	}

	protected void RequestLoadTexture(int id, IconType type)
	{
		// Coroutines cannot start on an inactive object, so a request made while hidden is
		// dropped. Callers such as FragmentIcon.LoadResume request again later.
		if (base.gameObject.activeInHierarchy)
		{
			string iconTextureName = GetIconTextureName(id, type);
			if (!iconTextureName.Equals(_texName))
			{
				_loadFinished = false;
				_texName = iconTextureName;
				// The old image is cleared and any running poll is stopped before polling for the
				// new name starts.
				PartyTextureUtil.Default(_iconTexture, null, null);
				LoadIconTexture(type);
				StopCoroutines();
				_coLoadMethod = LoadIcon();
				StartCoroutine(_coLoadMethod);
			}
			else if (_texName.Length > 0 && !_loadFinished)
			{
				// For the same name that has not yet been applied, loading is requested again and
				// the stored enumerator continues from where it stopped.
				LoadIconTexture(type);
				StartCoroutine(_coLoadMethod);
			}
		}
	}

	protected IEnumerator LoadIcon()
	{
		bool exists = false;
		while (!exists)
		{
			// The loop tries once per frame until ApplyTo reports the named texture as applied.
			exists = PartyTextureUtil.ApplyTo(_iconTexture, _texName);
			yield return null;
		}
		_loadFinished = true;
		LoadIconFinished();
		yield return null;
	}

	public void StopCoroutines()
	{
		if (_coLoadMethod != null)
		{
			StopCoroutine(_coLoadMethod);
		}
	}

	public void SetWidgetParam(int w, int h, int depth)
	{
		_iconTexture.SetDimensions(w, h);
		_iconTexture.depth = depth;
	}

	public void Hide(bool flag)
	{
		base.gameObject.SetActive(!flag);
	}

	public void SetColor(Color color)
	{
		_iconTexture.color = color;
	}

	private void OnDestroy()
	{
		StopCoroutines();
	}

	protected virtual void LoadIconFinished()
	{
	}
}
