/*
 * A tap-to-close popup that shows one bundle texture. Create instantiates the prefab and keeps its
 * root in a static field. Show registers the click handler, starts the texture load and runs a
 * coroutine that polls until the texture is applied, then reveals the background, plays the tween
 * and allows closing. A tap or the Android back key closes it once, destroying the window and
 * calling the callback with true.
 */
using System;
using System.Collections;
using UnityEngine;

public class PanelFirstDescTexture : MonoBehaviour
{
	public GameObject _nullTap;
	public GameObject _objTween;
	public BoxCollider _collider;
	public UITexture _texture;
	public UISprite _bg;
	public UITweener _tween;
	public UIEventTrigger _evTrigger;
	private GameObject _objTapWindow;
	private GameObject _objPrefab;
	private string _textureName;
	private bool _onTapClose;
	private bool _onTapEnable;
	private Action<bool> _callback;

	/// <summary>
	/// Shared by all instances. Create overwrites it without destroying an earlier window, so only
	/// the most recent window can be removed by Hide.
	/// </summary>
	private static GameObject _window = null;

	public static PanelFirstDescTexture Create()
	{
		string path = "2D_WC/Prefab/Common/Panel_FirstDescTexture";
		UnityEngine.Object original = SingletonMonoBehaviour<ResourceManager>.Instance.Load(path, false) as GameObject;
		PanelFirstDescTexture._window = UnityEngine.Object.Instantiate(original) as GameObject;
		return PanelFirstDescTexture._window.GetComponentInChildren<PanelFirstDescTexture>();
	}

	public void Show(Action<bool> callback, string texName)
	{
		this._callback = callback;
		this._textureName = texName;
		this._objTween.SetActive(false);
		this._bg.enabled = false;
		// Each Show call adds another delegate; _onTapClose keeps repeated clicks to one close.
		this._evTrigger.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.EventClickClose)));
		TextureManager.LoadTexture("Bundle/DramaItem", this._textureName);
		// The coroutine is started by name, so the string must match the method LoadTexture.
		base.StartCoroutine("LoadTexture");
	}

	/// <summary>
	/// The back key has no effect until loading finishes, because EventClickClose checks
	/// _onTapEnable.
	/// </summary>
	private void Update()
	{
		if (SequenceManager.IsAndroidBack(false) && !SequenceManager.GetBlockFlag(false))
		{
			this.EventClickClose();
		}
	}

	/// <summary>
	/// Polls once per frame and never finishes if the texture is never applied.
	/// </summary>
	private IEnumerator LoadTexture()
	{
		bool exist = false;
		while (!exist)
		{
			exist = TextureManager.ApplyTo(this._texture, this._textureName, true);
			yield return null;
		}
		this._bg.enabled = true;
		this._onTapEnable = true;
		this._objTween.SetActive(true);
		// ResetToBeginning after PlayForward rewinds the now-enabled tween so that it plays from
		// its start.
		this._tween.PlayForward();
		this._tween.ResetToBeginning();
		yield return null;
	}

	private void Hide()
	{
		if (PanelFirstDescTexture._window != null)
		{
			UnityEngine.Object.Destroy(PanelFirstDescTexture._window.gameObject);
			PanelFirstDescTexture._window = null;
		}
	}

	/// <summary>
	/// Needs loading to be finished and allows only one close; the window is destroyed before the
	/// callback runs.
	/// </summary>
	private void EventClickClose()
	{
		if (this._onTapEnable && !this._onTapClose)
		{
			this._onTapClose = true;
			this.Hide();
			if (this._callback != null)
			{
				this._callback(true);
			}
		}
	}
}
