/*
 * Runs the scenario-ending screen. Create adds the prefab under a parent, and Awake hides the
 * root, puts the hero name into the label, and starts texture, voice and BGM loads, each polled by
 * a coroutine. Callers poll IsLoadFinished, then PlayStart shows the root and plays
 * "ScenarioEnd_in", and IsPlayEnd reports when that clip stops. While it plays, Update watches
 * three marker objects and starts or stops sound once for each. Clear releases the loaded
 * textures.
 */
using System.Collections;
using Drama;
using UnityEngine;

public class PanelScenarioEnd : MonoBehaviour
{
	/// <summary>
	/// Names pair with _items and _bgs by index; names past the end of those arrays are not loaded.
	/// </summary>
	private readonly string[] _dramaItemArray = new string[9] { "drama_end_item_001", "drama_end_item_002", "drama_end_item_003", "drama_end_item_004", "drama_end_item_005", "drama_end_item_006", "drama_end_item_007", "drama_end_item_008", "drama_end_item_000" };

	private readonly string[] _bgItemArray = new string[4] { "eventbg_67", "eventbg_88", "eventbg_40", "eventbg_55" };

	private const int _liveId = 98;

	private const string _bgm = "BGM_SCENARIOEND_02";

	private const string kResPath = "2D_WC/Prefab/Common/Panel_ScenarioEnd";

	public UITexture[] _items;

	public UITexture[] _bgs;

	public UILabel _label;

	public Animation _anim;

	public GameObject _rootObj;

	public GameObject _objDramaBGM;

	public GameObject _objEndingBGM;

	public GameObject _objEndingVoice;

	/// <summary>
	/// One flag for each marker object, so each sound action happens only once.
	/// </summary>
	private bool _bDramaBgmChecked;

	private bool _bEndingBgmChecked;

	private bool _bEndingVoiceChecked;

	private int _loadedTexNum;

	private int _loadTexNumMax;

	private bool _playStart;

	private bool _bVoiceLoadFinished;

	private bool _bBgmLoadFinished;

	public static PanelScenarioEnd Create(GameObject objParent)
	{
		GameObject gameObject = NGUITools.AddChild(objParent, LoadUtil.ResourcesLoad("2D_WC/Prefab/Common/Panel_ScenarioEnd") as GameObject);
		return gameObject.GetComponent<PanelScenarioEnd>();
	}

	private void Awake()
	{
		_rootObj.SetActive(false);
		_objDramaBGM.SetActive(true);
		_objEndingBGM.SetActive(false);
		_objEndingVoice.SetActive(false);
		// Replaces the placeholder run in the label's text with the player's hero name.
		string text = _label.text.Replace("※※※※※※※", DataManager.user.player.heroName);
		_label.text = text;
		int layer = LayerMask.NameToLayer("Event");
		GameObjectExtensions.SetLayerRecursively(_rootObj, layer);
		LoadTexture();
		LoadVoice();
		LoadBgm();
	}

	private void Update()
	{
		// The drama BGM marker is set active in Awake, so BGM stops only when something later
		// turns it off.
		if (!_bDramaBgmChecked && !_objDramaBGM.activeSelf)
		{
			Sound.BGM.Stop();
			_bDramaBgmChecked = true;
		}
		if (!_bEndingBgmChecked && _objEndingBGM.activeSelf)
		{
			Sound.BGM.Play("BGM_SCENARIOEND_02");
			_bEndingBgmChecked = true;
		}
		if (!_bEndingVoiceChecked && _objEndingVoice.activeSelf)
		{
			Sound.Voice.PlayVoice(98, SoundConstants.RewriterVoice.character_9);
			_bEndingVoiceChecked = true;
		}
	}

	private void LoadBgm()
	{
		Sound.BGM.LoadBGM("BGM_SCENARIOEND_02");
		StartCoroutine(CoLoadBgm());
	}

	private IEnumerator CoLoadBgm()
	{
		bool finished = false;
		// Polls once per frame and keeps going as long as the load has not finished.
		while (!finished)
		{
			finished = Sound.BGM.IsFinishLoadBGM("BGM_SCENARIOEND_02");
			yield return null;
		}
		_bBgmLoadFinished = true;
		yield return null;
	}

	private void LoadVoice()
	{
		Sound.Voice.LoadVoice(98);
		StartCoroutine(CoLoadVoice());
	}

	private IEnumerator CoLoadVoice()
	{
		bool finished = false;
		while (!finished)
		{
			finished = Sound.Voice.IsFinishLoadVoice(98);
			yield return null;
		}
		_bVoiceLoadFinished = true;
		yield return null;
	}

	private void LoadTexture()
	{
		_loadedTexNum = 0;
		_loadTexNumMax = 0;
		// Starts one load and coroutine for each name that has a texture slot, e.g. 9 names with 6
		// items gives 6; _loadTexNumMax counts those coroutines.
		for (int i = 0; i < _dramaItemArray.Length; i++)
		{
			if (i < _items.Length)
			{
				_loadTexNumMax++;
				TextureManager.LoadDramaItemTexture(_dramaItemArray[i]);
				StartCoroutine(CoLoadTexture(_items[i], _dramaItemArray[i]));
			}
		}
		for (int j = 0; j < _bgItemArray.Length; j++)
		{
			if (j < _bgs.Length)
			{
				_loadTexNumMax++;
				TextureManager.LoadEventBGTexture(_bgItemArray[j]);
				StartCoroutine(CoLoadTexture(_bgs[j], _bgItemArray[j]));
			}
		}
	}

	private IEnumerator CoLoadTexture(UITexture tex, string name)
	{
		Drama.TextureResource tmp = null;
		// Waits until the resource exists, then applies it and counts one more texture as done.
		while (tmp == null)
		{
			tmp = DramaUtil.GetTextureResource(name);
			yield return null;
		}
		DramaUtil.ApplyToTextureResource(tex, tmp, true);
		_loadedTexNum++;
		yield return null;
	}

	public bool IsLoadFinished()
	{
		// True only when every started texture has been applied and both audio loads are done;
		// with no texture slots, 0 equals 0.
		return _loadedTexNum == _loadTexNumMax && _bVoiceLoadFinished && _bBgmLoadFinished;
	}

	public void PlayStart()
	{
		// Repeated calls do nothing, so the clip is not restarted.
		if (!_playStart)
		{
			_rootObj.SetActive(true);
			_playStart = true;
			_anim.Play("ScenarioEnd_in");
		}
	}

	public bool IsPlayStart()
	{
		return _playStart;
	}

	public bool IsPlayEnd()
	{
		// False before PlayStart, since the clip has not been started yet.
		return _playStart && !_anim.IsPlaying("ScenarioEnd_in");
	}

	public void Clear()
	{
		for (int i = 0; i < _items.Length; i++)
		{
			_items[i].ClearTextureResource();
		}
		for (int j = 0; j < _bgs.Length; j++)
		{
			_bgs[j].ClearTextureResource();
		}
	}
}
