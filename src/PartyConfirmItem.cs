/*
 * Shows one party slot on a confirmation screen: a revenant icon with its level label and a
 * job-coloured line, plus a rewriter icon. Initialize resets both ids and calls SetCardInfo, which
 * stops running loaders, fills labels and colours from the member data, and then starts texture
 * loading only when the GameObject is active. Each icon remembers the file name it last requested
 * and whether that load finished, so a repeated request for the same file does nothing or resumes
 * the stored loader. DeleteResource clears the textures and names so the next request loads from
 * scratch.
 */
using System.Collections;
using UnityEngine;

public class PartyConfirmItem : BaseObject
{
	[SerializeField]
	private UISprite _spriteJobLine;

	[SerializeField]
	private UITexture _textureRevenant;

	[SerializeField]
	private UILabel _labelRevenantLevel;

	[SerializeField]
	private GameObject _conditions;

	[SerializeField]
	private UITexture _textureRewriter;

	[SerializeField]
	private UIWidget _widgetSpEffect;

	/// <summary>
	/// Indexed by the hero's job_type, so job_type 1 gives the (80, 173, 255) colour; values
	/// outside 0..2 fall back to white in SetRevenantInfo.
	/// </summary>
	private static readonly Color[] s_jobColorArr = new Color[3]
	{
		MapUtil.GetFloatColor(byte.MaxValue, 68, 68),
		MapUtil.GetFloatColor(80, 173, byte.MaxValue),
		MapUtil.GetFloatColor(byte.MaxValue, 249, 72)
	};

	/// <summary>
	/// Last requested file name; empty means a later call with a valid id always starts a fresh
	/// load.
	/// </summary>
	private string _rewriterTexName;

	private string _revenantTexName;

	private IEnumerator _coLoadHero;

	private IEnumerator _coLoadChara;

	private int _rewriterId;

	private int _revenantId;

	/// <summary>
	/// Set only by the loader coroutines once ApplyTo succeeds; false while the name still matches
	/// means a stopped load that should be resumed.
	/// </summary>
	private bool _isRevenantLoadDone;

	private bool _isRewriterLoadDone;

	public int rewriterId => _rewriterId;

	public int revenantId => _revenantId;

	private void Awake()
	{
		_rewriterTexName = string.Empty;
		_revenantTexName = string.Empty;
	}

	public void Initialize(GameObject owner, PartyManager.MemberData memberData, bool showSpEffect)
	{
		// With null member data the ids stay -1, which SetRevenantTexture and SetRewriterTexture
		// treat as nothing to load.
		_rewriterId = -1;
		_revenantId = -1;
		SetCardInfo(memberData, showSpEffect);
	}

	public void SetInvalid(bool flag)
	{
		_conditions.SetActive(flag);
		// The companion icon is hidden while the slot is invalid and shown otherwise.
		_textureRevenant.gameObject.SetActive(!flag);
	}

	private void SetCardInfo(PartyManager.MemberData memberData, bool showSpEffect)
	{
		// Stops both loaders first so a second loader is never started on a widget while an
		// earlier one is still polling.
		StopCoroutines();
		_textureRevenant.color = PartyConstants.kColorWhite;
		// A null member clears only names and the line colour; textures and widgets keep their
		// previous state and no load is started.
		if (memberData == null)
		{
			_rewriterTexName = string.Empty;
			_revenantTexName = string.Empty;
			_spriteJobLine.color = Color.white;
		}
		else
		{
			SetRewriterInfo(memberData);
			SetRevenantInfo(memberData, showSpEffect);
			// Runs after both setters because it reads the ids they have just written.
			SetCardTex(show: true);
		}
	}

	private void SetRewriterInfo(PartyManager.MemberData memberData)
	{
		if (memberData._charaInfo != null)
		{
			_textureRewriter.gameObject.SetActive(value: true);
			_rewriterId = memberData._charaInfo.ID;
		}
		else
		{
			_rewriterTexName = string.Empty;
			_textureRewriter.gameObject.SetActive(value: false);
			_rewriterId = -1;
		}
	}

	private void SetRevenantInfo(PartyManager.MemberData memberData, bool showSpEffect)
	{
		if (memberData._cardInfo != null)
		{
			_revenantId = memberData._cardInfo.ID;
			// Only Chara cards look up hero parameters; other card types show "--" and a white
			// line.
			if (memberData._cardInfo.type == CardType.Chara)
			{
				heroCharaParameter heroParameter = DataManager.hero.get(_revenantId);
				_labelRevenantLevel.text = PartyLevelUtil.GetColoredStringLvNow(memberData._cardInfo);
				int job_type = (int)heroParameter.job_type;
				if (job_type >= 0 && job_type < s_jobColorArr.Length)
				{
					_spriteJobLine.color = s_jobColorArr[job_type];
				}
				else
				{
					_spriteJobLine.color = Color.white;
				}
			}
			else
			{
				_labelRevenantLevel.text = "--";
				_spriteJobLine.color = Color.white;
			}
			WidgetUtil.SafeSetActive(_widgetSpEffect, showSpEffect);
		}
		else
		{
			PartyTextureUtil.Default(_textureRevenant, TextureManager.GetBlankRevenantIconTex(), null);
			_revenantTexName = string.Empty;
			_revenantId = -1;
			_labelRevenantLevel.text = "--";
			_spriteJobLine.color = Color.white;
			WidgetUtil.SafeSetActive(_widgetSpEffect, b: false);
		}
	}

	private void SetRevenantTexture(int id)
	{
		// Skips ids of zero or below, including the -1 reset value.
		if (id <= 0)
		{
			return;
		}
		string heroIconFileName = TextureManager.GetHeroIconFileName(id);
		if (!heroIconFileName.Equals(_revenantTexName))
		{
			_isRevenantLoadDone = false;
			_revenantTexName = heroIconFileName;
			// Shows the blank icon while the new file loads; loading is requested only if
			// TextureManager does not already hold it.
			PartyTextureUtil.Default(_textureRevenant, TextureManager.GetBlankRevenantIconTex(), null);
			if (!TextureManager.Exists(_revenantTexName))
			{
				TextureManager.LoadHeroIconTexture(_revenantTexName);
			}
			_coLoadHero = LoadHeroTanz();
			StartCoroutine(_coLoadHero);
		}
		else if (!_isRevenantLoadDone && _revenantTexName.Length > 0)
		{
			// Same file but unfinished: re-requests it and restarts the stored enumerator, which
			// continues from its last yield.
			if (!TextureManager.Exists(_revenantTexName))
			{
				TextureManager.LoadHeroIconTexture(_revenantTexName);
			}
			StartCoroutine(_coLoadHero);
		}
	}

	private void SetRewriterTexture(int id)
	{
		if (id <= 0)
		{
			return;
		}
		string liveIconFileName = TextureManager.GetLiveIconFileName(id);
		if (!liveIconFileName.Equals(_rewriterTexName))
		{
			_isRewriterLoadDone = false;
			_rewriterTexName = liveIconFileName;
			// Unlike the revenant icon, this one is cleared to no texture rather than a blank icon
			// while loading.
			PartyTextureUtil.Default(_textureRewriter, null, null);
			if (!TextureManager.Exists(_rewriterTexName))
			{
				TextureManager.LoadLiveIconTexture(_rewriterTexName);
			}
			_coLoadChara = LoadCharaTanz();
			StartCoroutine(_coLoadChara);
		}
		else if (!_isRewriterLoadDone && _rewriterTexName.Length > 0)
		{
			if (!TextureManager.Exists(_rewriterTexName))
			{
				TextureManager.LoadLiveIconTexture(_rewriterTexName);
			}
			StartCoroutine(_coLoadChara);
		}
	}

	private IEnumerator LoadCharaTanz()
	{
		bool exists = false;
		// Retries once per frame until ApplyTo reports the texture was applied.
		while (!exists)
		{
			exists = PartyTextureUtil.ApplyTo(_textureRewriter, _rewriterTexName);
			yield return null;
		}
		_isRewriterLoadDone = true;
		yield return null;
	}

	private IEnumerator LoadHeroTanz()
	{
		bool exists = false;
		while (!exists)
		{
			exists = PartyTextureUtil.ApplyTo(_textureRevenant, _revenantTexName);
			yield return null;
		}
		_isRevenantLoadDone = true;
		yield return null;
	}

	private void StopCoroutines()
	{
		if (_coLoadHero != null)
		{
			StopCoroutine(_coLoadHero);
		}
		if (_coLoadChara != null)
		{
			StopCoroutine(_coLoadChara);
		}
	}

	private void SetCardTex(bool show)
	{
		// Unity cannot start coroutines on an inactive GameObject, so loading is skipped while the
		// card is hidden.
		if (show && base.cachedGameObject.activeSelf)
		{
			SetRevenantTexture(_revenantId);
			SetRewriterTexture(_rewriterId);
		}
	}

	public void DeleteResource()
	{
		PartyTextureUtil.Default(_textureRewriter, null, null);
		PartyTextureUtil.Default(_textureRevenant, null, null);
		// Clearing the names makes the next SetCardTex see a mismatch and reload both icons.
		_rewriterTexName = string.Empty;
		_revenantTexName = string.Empty;
	}

	private void OnDestroy()
	{
		StopCoroutines();
	}
}
