/*
 * Runs the opening tutorial scene as a state machine ticked from Update. Start picks the route
 * from the current tutorial scene, and both routes first load textures in GetTutorialFiles, which
 * then jumps to the state held in _nextState. The prologue route shows a number that counts down
 * until an animation ends, then advances the tutorial sequence. The name route either skips naming
 * with a random name or shows an input where buttons cycle through names and confirm one. A
 * confirmed name goes to the server, and NameEntryEnd then turns on push options and advances the
 * tutorial.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SeqIntro : MonoBehaviour
{
	private const int _prologueQuestId = 10010001;

	public PanelTutorialDialog _tutorialDialog;

	public GameObject _nullDLIcon;

	public GameObject _nullTxtInput;

	public GameObject _objEffect;

	public Animation _animEffect;

	public UITexture _bgTexture;

	/// <summary>
	/// Every entry receives the same character stand texture in ST_GetTutorialFiles.
	/// </summary>
	public UITexture[] _charaTexture;

	/// <summary>
	/// Paired by index with _resources, so it needs at least as many entries as that array, which
	/// has 15.
	/// </summary>
	public UITexture[] _revTexture;

	public UIButton _selectRandomName;

	public UIButton _decideName;

	public UIInput _inputName;

	public UISprite _spriteChar0;

	public UISprite _spriteChar1;

	public UISprite _spriteNum0;

	public UISprite _spriteNum1;

	public UISprite _spriteNum2;

	public UISprite _spriteNum3;

	public GameObject _btnSkipTutorial;

	/// <summary>
	/// While this object is active, the prologue effect shows _goalAge instead of counting down.
	/// </summary>
	public GameObject _objTrigger;

	private bool _skipTutorial;

	private bool _skipWait;

	private SeqSubDramaReplay _dramaReplay;

	private List<daDrama> _dramaList;

	/// <summary>
	/// Seconds left until CountDown next lowers _age. It starts at 1 on entering the effect, then
	/// takes a random value between 0.01 and 0.03.
	/// </summary>
	private float _cnt;

	private StateMachine<SeqIntro.State> _stateMachine;

	/// <summary>
	/// The state GetTutorialFiles moves to once loading is done. Start sets it.
	/// </summary>
	private SeqIntro.State _nextState;

	private TextAsset _dramaTxt;

	private readonly string[] _randomNames = new string[]
	{
		"ユウ",
		"ヤヒロ",
		"ケンゴ",
		"コウ",
		"タツキ",
		"アオ",
		"ヨシト",
		"リョウタ",
		"ケンタロウ",
		"キョウヘイ"
	};

	/// <summary>
	/// Index into _randomNames. It is picked at random in Awake and shared by the skip prompt, the
	/// input placeholder and the error reset, so all three show the same name until SelectRandom
	/// moves it.
	/// </summary>
	private int _randomNameIdx;

	/// <summary>
	/// Set when SelectRandom advances and cleared in LateUpdate, so the name advances at most once
	/// per frame.
	/// </summary>
	private bool _selectRandom;

	private bool _onDownload;

	/// <summary>
	/// The value the prologue effect displays. CountDown lowers it by 9 per tick, starting from
	/// 2016.
	/// </summary>
	private int _age = 2016;

	private static int _goalAge = -221;

	/// <summary>
	/// Texture names queued in ST_GetTutorialFiles_Enter and applied by index to _revTexture once
	/// loaded.
	/// </summary>
	private readonly string[] _resources = new string[]
	{
		"intro_bakumatu_01",
		"intro_bakumatu_02",
		"intro_bakumatu_03",
		"intro_hyakunen_03",
		"intro_hyakunen_04",
		"intro_hyakunen_05",
		"intro_roma_03",
		"intro_roma_04",
		"intro_roma_02",
		"intro_sangoku_03",
		"intro_sangoku_04",
		"intro_sangoku_02",
		"intro_sengoku_03",
		"intro_sengoku_04",
		"intro_sengoku_05"
	};

	private static string _charaTexName = "cha_2d_whole_00001";

	private int _step;

	private void Awake()
	{
		this._randomNameIdx = UnityEngine.Random.Range(0, this._randomNames.Length);
		this.SetupState();
	}

	/// <summary>
	/// Each state registers up to three handlers, in the order enter, per-frame and exit, as the
	/// method names passed show.
	/// </summary>
	private void SetupState()
	{
		this._stateMachine = new StateMachine<SeqIntro.State>(SeqIntro.State.None, base.ToString());
		this._stateMachine.Add(SeqIntro.State.None, null, null, null);
		this._stateMachine.Add(SeqIntro.State.GetTutorialFiles, new Action(this.ST_GetTutorialFiles_Enter), new Action(this.ST_GetTutorialFiles), null);
		this._stateMachine.Add(SeqIntro.State.PrologueLoad, null, new Action(this.ST_PrologueLoad), null);
		this._stateMachine.Add(SeqIntro.State.PrologueEffect, new Action(this.ST_PrologueEffect_Enter), new Action(this.ST_PrologueEffect), null);
		this._stateMachine.Add(SeqIntro.State.PrologueOpening, new Action(this.ST_PrologueOpening_Enter), new Action(this.ST_PrologueOpening), null);
		this._stateMachine.Add(SeqIntro.State.PrologueEndProc, new Action(this.ST_PrologueEndProc_Enter), null, null);
		this._stateMachine.Add(SeqIntro.State.UpdateAllData, new Action(this.ST_UpdateAllData_Enter), null, null);
		this._stateMachine.Add(SeqIntro.State.ConfirmSkip, new Action(this.ST_ConfirmSkip_Enter), null, null);
		// NameEntry is the only state given an exit handler, so any transition out of it runs
		// NameEntryEnd.
		this._stateMachine.Add(SeqIntro.State.NameEntry, new Action(this.ST_NameEntry_Enter), new Action(this.ST_NameEntry), new Action(this.ST_NameEntry_Exit));
		this._stateMachine.Add(SeqIntro.State.End, null, null, null);
	}

	/// <summary>
	/// Hides every scene object first. Tutorial scenes other than the two handled leave the machine
	/// in None, whose handlers are all null, so nothing further happens.
	/// </summary>
	private void Start()
	{
		Sound.BGM.Stop(0f);
		this._step = 0;
		this._objEffect.SetActive(false);
		this._nullDLIcon.SetActive(false);
		this._btnSkipTutorial.SetActive(false);
		this._nullTxtInput.SetActive(false);
		this._bgTexture.gameObject.SetActive(false);
		switch (TutorialManager.GetCurrentTutorialScene())
		{
		case TutorialManager.Scene.Prologue_01:
			this._stateMachine.SetNextStateImmediate(SeqIntro.State.GetTutorialFiles);
			this._nextState = SeqIntro.State.PrologueEffect;
			break;
		case TutorialManager.Scene.NameEntry_01:
			this._stateMachine.SetNextStateImmediate(SeqIntro.State.GetTutorialFiles);
			this._nextState = SeqIntro.State.ConfirmSkip;
			break;
		}
	}

	/// <summary>
	/// Refreshes all data, then saves the player's open_id under "YourID" with digit grouping
	/// (1234567 becomes "ID:1,234,567") and continues to GetTutorialFiles.
	/// </summary>
	private void ST_UpdateAllData_Enter()
	{
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.updateAllData(delegate(DP_RESULT result)
		{
			// Unity reports a destroyed component as null, so this check drops a callback that
			// arrives after the scene is gone.
			if (this == null)
			{
				return;
			}
			long open_id = DataManager.user.player.open_id;
			string value = "ID:" + open_id.ToString("#,0");
			PlayerPrefs.SetString("YourID", value);
			SequenceManager.ShowProgressIcon(false);
			SequenceManager.FinishTransition();
			this._stateMachine.SetNextStateImmediate(SeqIntro.State.GetTutorialFiles);
		});
	}

	/// <summary>
	/// Ticks the drama replay each frame and moves on to the effect once the replay reports its
	/// load finished.
	/// </summary>
	private void ST_PrologueLoad()
	{
		if (this._dramaReplay != null)
		{
			this._dramaReplay.UpdateOutside();
		}
		if (this._dramaReplay.IsLoadFinished())
		{
			this._stateMachine.SetNextStateImmediate(SeqIntro.State.PrologueEffect);
		}
	}

	/// <summary>
	/// Starts the effect showing 2016 and waits one second before the first countdown tick.
	/// </summary>
	private void ST_PrologueEffect_Enter()
	{
		SequenceManager.FinishTransition();
		Sound.SE.PlaySE("SE_OP", null);
		this._objEffect.SetActive(true);
		this.SetAge(this._age);
		this._cnt = 1f;
	}

	/// <summary>
	/// Each frame either shows the goal value or counts down. The only exit is the animation named
	/// tut_prologue_00 finishing, which goes to End and asks TutorialManager for the next sequence.
	/// </summary>
	private void ST_PrologueEffect()
	{
		if (this._objTrigger.activeSelf)
		{
			this.SetAge(SeqIntro._goalAge);
		}
		else
		{
			this.CountDown();
		}
		if (!this._animEffect.IsPlaying("tut_prologue_00"))
		{
			this._objEffect.SetActive(false);
			this._stateMachine.SetNextStateImmediate(SeqIntro.State.End);
			TutorialManager.NextTutorialSequence(true);
		}
	}

	/// <summary>
	/// Each time _cnt drops below zero, _age falls by 9 and a new random wait starts. At most one
	/// tick happens per frame. Starting from 2016, the first tick shows 2007.
	/// </summary>
	private void CountDown()
	{
		this._cnt -= Time.deltaTime;
		if (this._cnt < 0f)
		{
			this._age -= 9;
			this.SetAge(this._age);
			this._cnt = UnityEngine.Random.Range(0.01f, 0.03f);
		}
	}

	/// <summary>
	/// Picks the two label sprites by sign, then splits the magnitude into four decimal digits. For
	/// example, -221 gives the b/c labels and digits 0,2,2,1, while 2016 gives the a/d labels and
	/// 2,0,1,6. The first slot takes age/1000 whole, so only magnitudes up to 9999 fit four single
	/// digits.
	/// </summary>
	private void SetAge(int age)
	{
		if (age >= 0)
		{
			this._spriteChar0.spriteName = "rwd_text_a_00";
			this._spriteChar1.spriteName = "rwd_text_d_00";
		}
		else
		{
			this._spriteChar0.spriteName = "rwd_text_b_00";
			this._spriteChar1.spriteName = "rwd_text_c_00";
		}
		age = Mathf.Abs(age);
		this._spriteNum0.spriteName = "rwd_nmber_" + (age / 1000).ToString();
		this._spriteNum1.spriteName = "rwd_nmber_" + (age % 1000 / 100).ToString();
		this._spriteNum2.spriteName = "rwd_nmber_" + (age % 100 / 10).ToString();
		this._spriteNum3.spriteName = "rwd_nmber_" + (age % 10).ToString();
	}

	/// <summary>
	/// Stops voice and BGM before the drama starts.
	/// </summary>
	private void ST_PrologueOpening_Enter()
	{
		Sound.Voice.Stop();
		Sound.BGM.Stop(0f);
		this._dramaReplay.DramaStart(false, false);
	}

	/// <summary>
	/// When the drama ends, hides the drama window and switches to the Battle sequence.
	/// </summary>
	private void ST_PrologueOpening()
	{
		this._dramaReplay.UpdateOutside();
		if (this._dramaReplay.IsEnd())
		{
			DramaWindow.Hide();
			this._stateMachine.SetNextStateImmediate(SeqIntro.State.End);
			SequenceManager.ChangeSequence("Battle");
		}
	}

	/// <summary>
	/// Reports the drama result for the current drama's quest. It sends the idx of the first
	/// character in the quest's chara_list, or 0 when the list is empty or the player has no such
	/// character.
	/// </summary>
	private void ST_PrologueEndProc_Enter()
	{
		int dramaID = DataManager.drama.dramaID;
		QuestDigest questDigest = DataManager.quest.findDigest(dramaID);
		int[] chara_list = questDigest.chara_list;
		int serverID = 0;
		long idx = 0L;
		if (chara_list != null && chara_list.Length > 0)
		{
			serverID = chara_list[0];
			CharaInfo charaInfoByID = DataManager.user.player.GetCharaInfoByID(serverID);
			if (charaInfoByID != null)
			{
				idx = charaInfoByID.idx;
			}
		}
		long[] array = new long[]
		{
			idx
		};
		// On OK, the drama data is cleared, the tutorial step advances and the skip prompt
		// follows. On failure, an error window's OK requests PrologueEndProc again so the report
		// is resent.
		DataManager.accessor.dramaResult(delegate(DP_RESULT result)
		{
			if (this == null)
			{
				return;
			}
			if (result == DP_RESULT.OK)
			{
				DataManager.drama = null;
				TutorialManager.UpdateTutorialStep();
				this._stateMachine.SetNextStateImmediate(SeqIntro.State.ConfirmSkip);
			}
			else
			{
				string message = Message.Get(Message.Error.DramaResultFail);
				SystemWindow.SetErrorWindow(delegate(bool res)
				{
					if (this == null)
					{
						return;
					}
					this._stateMachine.SetNextStateImmediate(SeqIntro.State.PrologueEndProc);
				}, message, "OK", null);
			}
		}, DramaResult.OK, array);
	}

	/// <summary>
	/// Keeps the device awake while loading, and queues every tutorial texture plus the character
	/// stand.
	/// </summary>
	private void ST_GetTutorialFiles_Enter()
	{
		NativePlugin.AvoidIdleTimer(true);
		for (int i = 0; i < this._resources.Length; i++)
		{
			TextureManager.LoadTutorialTexture(this._resources[i]);
		}
		TextureManager.LoadPartyCharaStand(SeqIntro._charaTexName);
	}

	/// <summary>
	/// Polls each frame until the asset bundle queue is empty, then applies all textures and moves
	/// to _nextState.
	/// </summary>
	private void ST_GetTutorialFiles()
	{
		if (AssetBundleManager.Instance.GetLoadRequestNum() == 0)
		{
			for (int i = 0; i < this._resources.Length; i++)
			{
				TextureManager.ApplyTo(this._revTexture[i], this._resources[i], false);
			}
			UITexture[] charaTexture = this._charaTexture;
			for (int j = 0; j < charaTexture.Length; j++)
			{
				UITexture texture = charaTexture[j];
				TextureManager.ApplyTo(texture, SeqIntro._charaTexName, false);
			}
			this._stateMachine.SetNextStateImmediate(this._nextState);
		}
	}

	/// <summary>
	/// Asks whether to skip naming, offering the current random name. Yes sends that name as both
	/// name arguments. No opens manual entry.
	/// </summary>
	private void ST_ConfirmSkip_Enter()
	{
		SequenceManager.FinishTransition();
		string name = this._randomNames[this._randomNameIdx];
		InfoWindow.Show(new InfoWindow.InitParam
		{
			type = PanelCommonDialog.TitleType.TextOnly,
			title = "名前入力をスキップしますか？\n",
			message = "主人公名「" + name + "」で始めます\n※名前はチュートリアル終了後、変更できます。",
			okButton = "はい",
			cancelButton = "いいえ",
			callback = delegate(bool ret)
			{
				if (ret)
				{
					if (this == null)
					{
						return;
					}
					this._nullDLIcon.SetActive(false);
					SequenceManager.ShowProgressIcon(true);
					// On success, cancels queued downloads, sets download errors back to
					// QueryRetry and stops keeping the device awake. It calls NameEntryEnd
					// directly because this route never enters NameEntry, so that state's exit
					// handler never runs here.
					DataManager.accessor.proceedTutorialWithName(delegate(DP_RESULT t1)
					{
						SequenceManager.ShowProgressIcon(false);
						if (t1 == DP_RESULT.OK)
						{
							TutorialManager.UpdateTutorialStep();
							if (AssetBundleManager.Instance.GetLoadRequestNum() > 0)
							{
								AssetBundleManager.Instance.CancelRequestAll();
							}
							AssetBundleManager.Instance.SetDownloadErrorHandle(AssetBundleManager.ErrorHandleMode.QueryRetry);
							NativePlugin.AvoidIdleTimer(false);
							this.NameEntryEnd();
							this._bgTexture.gameObject.SetActive(false);
							this._nullTxtInput.SetActive(false);
							this._stateMachine.SetNextStateImmediate(SeqIntro.State.End);
						}
						else
						{
							// On failure, falls back to manual entry with the error dialog shown
							// over it.
							this._stateMachine.SetNextStateImmediate(SeqIntro.State.NameEntry);
							this.SetNameErrorDialog();
						}
					}, 1, name, name);
				}
				else
				{
					this._stateMachine.SetNextStateImmediate(SeqIntro.State.NameEntry);
				}
			}
		});
	}

	/// <summary>
	/// Shows the current random name as the input placeholder.
	/// </summary>
	private void ST_NameEntry_Enter()
	{
		SequenceManager.FinishTransition();
		this._inputName.defaultText = this._randomNames[this._randomNameIdx];
		this._bgTexture.gameObject.SetActive(true);
		this._nullTxtInput.SetActive(true);
	}

	/// <summary>
	/// Runs every frame and releases the keep-awake hold once the download queue is empty.
	/// </summary>
	private void ST_NameEntry()
	{
		if (AssetBundleManager.Instance.GetLoadRequestNum() == 0)
		{
			NativePlugin.AvoidIdleTimer(false);
		}
	}

	private void ST_NameEntry_Exit()
	{
		this.NameEntryEnd();
	}

	/// <summary>
	/// Turns on push and recovery notifications both in PlayerPrefs and as player option flags. It
	/// sends the flags without waiting for the reply, then advances the tutorial step and sequence.
	/// </summary>
	private void NameEntryEnd()
	{
		PlayerPrefs.SetInt("PushEnable", 1);
		PlayerPrefs.SetInt("PushRecover", 1);
		PlayerPrefs.Save();
		DataManager.user.player.SetOptionFlag(OPTION_FLAGS.USE_PUSH_NOTIFY, true);
		DataManager.user.player.SetOptionFlag(OPTION_FLAGS.NOTIFY_FULL_RECOVER, true);
		SequenceManager.ShowProgressIconNonBlock(true);
		DataManager.accessor.updateOptionFlag(delegate
		{
			SequenceManager.ShowProgressIconNonBlock(false);
		});
		TutorialManager.UpdateTutorialStep();
		TutorialManager.NextTutorialSequence(true);
	}

	private void StartFadeIn()
	{
		SequenceManager.StartTransition(TransitionType.FadeWait, delegate
		{
		}, FaderType.Black);
	}

	/// <summary>
	/// Queues a low-priority download for each path. For example, "chara/tex/foo.unity3d" yields
	/// folder "chara/tex", requested as "Bundle/chara/tex", and name "foo". Each path needs a '/'
	/// before its last '.'.
	/// </summary>
	private void StartDataDownload(List<string> files)
	{
		this._onDownload = true;
		this._nullDLIcon.SetActive(true);
		AssetBundleManager.Instance.SetDownloadErrorHandle(AssetBundleManager.ErrorHandleMode.TutorialForceRetry);
		NativePlugin.AvoidIdleTimer(true);
		foreach (string current in files)
		{
			int num = current.LastIndexOf('/');
			int num2 = current.LastIndexOf('.');
			string path = current.Substring(0, num);
			string downloadName = current.Substring(num + 1, num2 - (num + 1));
			AssetBundleManager.Instance.DownloadRequest(daFile.getTypeByPath(path), "Bundle/" + path, downloadName, AssetBundleManager.ePriority.Low, false);
		}
	}

	/// <summary>
	/// Drops the keep-awake hold whenever the component is disabled, whatever state it is in.
	/// </summary>
	private void OnDisable()
	{
		NativePlugin.AvoidIdleTimer(false);
	}

	/// <summary>
	/// Frees assets no longer referenced and forces a collection once the scene's textures are
	/// released.
	/// </summary>
	private void OnDestroy()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	/// <summary>
	/// Hides the download icon once a download started by StartDataDownload has emptied the queue.
	/// </summary>
	private void CheckDownload()
	{
		if (this._onDownload && AssetBundleManager.Instance.GetLoadRequestNum() == 0)
		{
			this._nullDLIcon.SetActive(false);
			this._onDownload = false;
		}
	}

	private void Update()
	{
		this._stateMachine.Update();
	}

	private void SetSkip()
	{
		this._tutorialDialog.gameObject.SetActive(false);
		this._stateMachine.SetNextStateImmediate(SeqIntro.State.SkippingTutorial);
		SequenceManager.ShowProgressIcon(true);
	}

	/// <summary>
	/// Runs after every Update of the frame, which ends the one-advance window for SelectRandom.
	/// </summary>
	private void LateUpdate()
	{
		this._selectRandom = false;
	}

	/// <summary>
	/// Start sets _step to 0. At any step other than 1, the dialog's current event is skipped. The
	/// button hides itself, so it acts once.
	/// </summary>
	private void OnClickSkipTutorial()
	{
		if (this._step != 1)
		{
			this._tutorialDialog.SkipEvent();
		}
		this._skipTutorial = true;
		this._skipWait = false;
		this._btnSkipTutorial.SetActive(false);
	}

	/// <summary>
	/// Dispatches command strings; any other string does nothing.
	/// </summary>
	private void SequenceCommand(string cmd)
	{
		if (cmd == "ShowCommonDialog")
		{
			this.SetPlayerNameInfo();
		}
		else if (cmd == "ShowNameDialog")
		{
			this._nullTxtInput.SetActive(true);
			this._inputName.value = this._randomNames[this._randomNameIdx];
		}
		else if (cmd == "HidePanel")
		{
			this._tutorialDialog.HidePanel();
		}
	}

	/// <summary>
	/// Acts only in NameEntry. It advances with wrap-around, so index 9 of the 10 names becomes 0.
	/// </summary>
	private void SelectRandom()
	{
		if (this._stateMachine.CurrentState == SeqIntro.State.NameEntry)
		{
			if (this._selectRandom)
			{
				return;
			}
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04", null);
			this._selectRandom = true;
			this._randomNameIdx++;
			this._randomNameIdx %= this._randomNames.Length;
			this._inputName.value = this._randomNames[this._randomNameIdx];
		}
	}

	/// <summary>
	/// Disables both buttons until a dialog re-enables them, so repeated taps cannot send twice. An
	/// empty input takes the placeholder name and the placeholder is cleared. The value is
	/// converted by ToZenkaku before it is validated.
	/// </summary>
	private void DecideInput()
	{
		if (this._stateMachine.CurrentState == SeqIntro.State.NameEntry)
		{
			Sound.SE.PlaySE("SE_FIX", null);
			this._selectRandomName.isEnabled = false;
			this._decideName.isEnabled = false;
			if (this._inputName.value.Length == 0 && this._inputName.defaultText.Length > 0)
			{
				this._inputName.value = this._inputName.defaultText;
				this._inputName.defaultText = string.Empty;
			}
			this._inputName.value = this._inputName.value.ToZenkaku();
			this.SetPlayerName(this._inputName.value);
		}
	}

	/// <summary>
	/// Accepts a name when something remains after removing half-width and full-width spaces and
	/// the whole input, spaces included, is at most 7 characters. For example, "  " fails and "a b"
	/// passes with length 3.
	/// </summary>
	private void SetPlayerName(string input)
	{
		string text = input.Replace(" ", string.Empty);
		text = text.Replace("　", string.Empty);
		bool flag = text.Length > 0 && input.Length <= 7;
		if (flag)
		{
			string text2 = "主人公名\n";
			text2 = text2 + "「" + input + "」で\n";
			text2 += "よろしいですか？";
			InfoWindow.Show(new InfoWindow.InitParam
			{
				type = PanelCommonDialog.TitleType.None,
				message = text2,
				okButton = "はい",
				cancelButton = "いいえ",
				callback = delegate(bool ret)
				{
					if (this == null)
					{
						return;
					}
					if (ret)
					{
						Sound.SE.PlaySE("SE_FIX", null);
						this._nullDLIcon.SetActive(false);
						SequenceManager.ShowProgressIcon(true);
						// Success runs the same cleanup as the skip route. Here NameEntryEnd comes
						// from the NameEntry exit handler when the state moves to End.
						DataManager.accessor.proceedTutorialWithName(delegate(DP_RESULT t1)
						{
							SequenceManager.ShowProgressIcon(false);
							if (t1 == DP_RESULT.OK)
							{
								TutorialManager.UpdateTutorialStep();
								if (AssetBundleManager.Instance.GetLoadRequestNum() > 0)
								{
									AssetBundleManager.Instance.CancelRequestAll();
								}
								AssetBundleManager.Instance.SetDownloadErrorHandle(AssetBundleManager.ErrorHandleMode.QueryRetry);
								NativePlugin.AvoidIdleTimer(false);
								this._bgTexture.gameObject.SetActive(false);
								this._nullTxtInput.SetActive(false);
								this._stateMachine.SetNextStateImmediate(SeqIntro.State.End);
							}
							else
							{
								// Failure stays in NameEntry, and the error dialog re-enables the
								// buttons.
								this.SetNameErrorDialog();
							}
						}, 1, input, input);
					}
					else
					{
						// Cancel re-enables both buttons for another try.
						Sound.SE.PlaySE("SE_CANCEL", null);
						this._selectRandomName.isEnabled = true;
						this._decideName.isEnabled = true;
					}
				}
			});
		}
		else
		{
			this.SetNameErrorDialog();
		}
	}

	/// <summary>
	/// After OK, resets the input to the current random name and re-enables both buttons.
	/// </summary>
	private void SetNameErrorDialog()
	{
		string text = "入力された名前は、使用できません。\n";
		text += "※名前は最大７文字です。絵文字や\n";
		text += "特殊な文字は、使用できません。";
		InfoWindow.Show(new InfoWindow.InitParam
		{
			type = PanelCommonDialog.TitleType.None,
			message = text,
			okButton = "OK",
			callback = delegate(bool ret)
			{
				if (this == null)
				{
					return;
				}
				Sound.SE.PlaySE("SE_FIX", null);
				this._inputName.value = this._randomNames[this._randomNameIdx];
				this._selectRandomName.isEnabled = true;
				this._decideName.isEnabled = true;
			}
		});
	}

	/// <summary>
	/// Explains the naming rules; its callback only plays a sound.
	/// </summary>
	private void SetPlayerNameInfo()
	{
		string text = "名前を７文字以内で入力しましょう。\n\n";
		text += "名前はチュートリアル終了後\n";
		text += "メニューからいつでも変更ができます";
		InfoWindow.Show(new InfoWindow.InitParam
		{
			type = PanelCommonDialog.TitleType.TextOnly,
			title = "■名前について■",
			message = text,
			okButton = "OK",
			callback = delegate(bool ret)
			{
				if (this == null)
				{
					return;
				}
				Sound.SE.PlaySE("SE_FIX", null);
			}
		});
	}

	private enum State
	{
		None,
		UpdateAllData,
		GetTutorialFiles,
		PrologueLoad,
		PrologueEffect,
		PrologueOpening,
		PrologueEnding,
		PrologueEndProc,
		LoadDrama,
		ConfirmSkip,
		NameEntry,
		SkippingTutorial,
		End
	}
}
