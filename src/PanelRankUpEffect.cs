/*
 * Plays a rank-up effect that starts with a title-earned sequence. A quest-opened sequence follows
 * when the hero's newly opened quest is the playable quest found among its related episodes.
 * SetInfo must run before StartAnimation: it reads the reinforce result, sets the title message,
 * copies the character texture into every target and rebuilds the tap-prompt window that the Enter
 * handlers show and hide. Each sequence runs in, loop, out. The in and out states advance once
 * their clip stops playing, and the loop state waits for a screen tap. IsEnd reports when End is
 * reached.
 */
using UnityEngine;

public class PanelRankUpEffect : MonoBehaviour {
	
	private enum DispState {
		None,
		RankUpIn,
		RankUpLoop,
		RankUpEnd,
		OpenQuestIn,
		OpenQuestLoop,
		OpenQuestEnd,
		End
	}

	/// <summary>
	/// These clip names are passed to _anim.Play and polled with IsPlaying, so they must match the
	/// clip names in that Animation component.
	/// </summary>
	private const string _rankUpStartAnim = "Pat_Rankup_in";
	private const string _rankUpLoopAnim = "Pat_Rankup_loop";
	private const string _rankUpEndAnim = "Pat_Rankup_out";
	private const string _questStartAnim = "Pat_Vondquest_in";
	private const string _questLoopAnim = "Pat_Vondquest_loop";
	private const string _questEndAnim = "Pat_Vondquest_out";

	private const string _kPathTapWindow = "2D_WC/Prefab/Common/Panel_Tap_Window";

	public Animation		_anim;
	/// <summary>
	/// Every entry receives a copy of the character texture and its material in SetInfo.
	/// </summary>
	public UITexture[]		_texture;
	public UILabel			_messageTxt;
	public UIEventTrigger	_evTrigger;
	public GameObject		_nullTapWindow;

	private CharaInfo		_charaInfo;
	private CharaResultInfo	_resultInfo;
	/// <summary>
	/// Set by CheckNewQuestOpened and read when the title out clip ends, to decide between the
	/// quest sequence and End.
	/// </summary>
	private bool			_bOpenPlayableQuest;

	/// <summary>
	/// _bTapEnable is opened when a loop state is entered and closed by the first tap. _bTapScreen
	/// latches that tap until the loop Update consumes it.
	/// </summary>
	private bool			_bTapEnable;
	private bool			_bTapScreen;

	private float			_duration;
	/// <summary>
	/// The last clip started by PlayAnim, which IsEndAnim polls.
	/// </summary>
	private string			_curAnim;

	private StateMachine<DispState> _stateMachine;

	private GameObject		_objTapWindow;

	//-------------------------------------------------------
	/// <summary>
	/// 初期化処理.
	/// </summary>
	//-------------------------------------------------------
	void Awake() {
		
		// The screen tap handler is registered once here, so repeated SetInfo calls do not add
		// duplicate handlers.
		_evTrigger.onClick.Add (new EventDelegate(EventClickScreen));

		_stateMachine = new StateMachine<DispState>(DispState.None, this.ToString());
		SetupState ();
	}

	//-------------------------------------------------------
	/// <summary>
	/// ステート初期化.
	/// </summary>
	//-------------------------------------------------------
	void SetupState() {
		_stateMachine.Add (DispState.None);
		_stateMachine.Add (DispState.RankUpIn, RankUpIn_Enter, RankUpIn_Update);
		_stateMachine.Add (DispState.RankUpLoop, RankUpLoop_Enter, RankUpLoop_Update);
		_stateMachine.Add (DispState.RankUpEnd, RankUpEnd_Enter, RankUpEnd_Update);
		_stateMachine.Add (DispState.OpenQuestIn, OpenQuestIn_Enter, OpenQuestIn_Update);
		_stateMachine.Add (DispState.OpenQuestLoop, OpenQuestLoop_Enter, OpenQuestLoop_Update);
		_stateMachine.Add (DispState.OpenQuestEnd, OpenQuestEnd_Enter, OpenQuestEnd_Update);
		_stateMachine.Add (DispState.End);
	}

	//-------------------------------------------------------
	/// <summary>
	/// キャラテクスチャ＆情報をセット
	/// 英雄が称号以外に解放する伝説クエストがあったらそれも.
	/// </summary>
	//-------------------------------------------------------
	public void SetInfo(UITexture charaTex, CharaInfo charaInfo) {
		
		_charaInfo = charaInfo;

		// Read from the player's data at the time SetInfo is called. If it is null, no quest
		// sequence is played.
		_resultInfo = DataManager.user.player.reinforceResult;

		_bTapEnable = false;
		_bTapScreen = false;

		// The quest check runs now, but the quest message replaces the title text only when
		// OpenQuestIn is entered.
		CheckNewQuestOpened ();
		SetNewTitleMessage ();

		for (int i = 0; i < _texture.Length; i++) {
			PartyTextureUtil.Copy (charaTex, _texture [i]);
			_texture [i].material = charaTex.material;
		}

		// The previous tap window is destroyed, so calling SetInfo again leaves a single window.
		if (_objTapWindow != null) {
			NGUITools.Destroy (_objTapWindow);
		}
		_objTapWindow = NGUITools.AddChild(_nullTapWindow, 
			Resources.Load(_kPathTapWindow) as GameObject);
		var panel = _objTapWindow.GetComponentInChildren<UIPanel>();
		// NGUI draws panels with a higher depth over lower ones, so 110 decides where the tap
		// prompt sits in the draw order.
		panel.depth = 110;
		// The prompt is hidden until RankUpIn_Enter shows it.
		_objTapWindow.SetActive (false);
	}

	//-------------------------------------------------------
	/// <summary>
	/// メッセージのセット.
	/// </summary>
	//-------------------------------------------------------
	void SetNewTitleMessage() {
		_messageTxt.text = string.Empty;
		
		if (_charaInfo != null) {
			// The "[-]" tag ends the NGUI color that NGUIFontColorTag.green opens, so only the
			// title text is green.
			_messageTxt.text = "新たな称号\n『" + NGUIFontColorTag.green + _charaInfo.degree + "[-]』\nを獲得しました！";
		}
	}
	void SetNewQuestMessage() {
		_messageTxt.text = string.Empty;
		// This is reached only through OpenQuestIn, which requires _bOpenPlayableQuest. That flag
		// is set only when newOpenedQuest is non-null.
		string questName = GetQuestPlaceName (_resultInfo.newOpenedQuest);
		string charaName = GetCharaName (_charaInfo.ID);
		_messageTxt.text = "学園探索『" + NGUIFontColorTag.green + questName + "[-]』に\n" + charaName + "の絆ストーリーが\n出現しました！";
	}

	//-------------------------------------------------------
	/// <summary>
	/// エリア＆プレイスIDから名前を取得する.
	/// </summary>
	//-------------------------------------------------------
	string GetQuestPlaceName(QuestDigest digest) {
		// Returns an empty string when the area and place pair is not found.
		string name = string.Empty;
		daPlaceInfo placeInfo = DataManager.map.FindPlaceInfo (digest.area_id, digest.place_id);
		if (placeInfo != null) {
			name = placeInfo.name;
		}
		return name;
	}

	//-------------------------------------------------------
	/// <summary>
	/// 英雄の名前を取得する.
	/// </summary>
	//-------------------------------------------------------
	string GetCharaName(int id) {
		// Returns an empty string when no live parameter exists for the id.
		string name = string.Empty;
		liveCharaParameter liveParam = DataManager.live.get (id);
		if (liveParam != null) {
			name = liveParam.name;
		}
		return name;
	}

	//-------------------------------------------------------
	/// <summary>
	/// 英雄の絆ストーリーで「プレイ可能」なクエストをチェックする.
	/// これを入れたのは、絆ストーリーを先に遊んだ場合に解放メッセージが出ないようにするためです.
	/// </summary>
	//-------------------------------------------------------
	void CheckNewQuestOpened() {
		_bOpenPlayableQuest = false;
		if (_resultInfo != null) {
			if (_resultInfo.newOpenedQuest != null) {
				EpisodeInfo[] epAry = DataManager.episode.getRelaterEpisode (_charaInfo.ID);
				QuestDigest playableDigest = null;
				if (epAry != null) {
					// The break leaves only the inner loop, so each later episode with a playable
					// quest overwrites playableDigest. If ep1 has playable q10 and ep2 has
					// playable q20, the digest for q20 is the one compared.
					foreach (EpisodeInfo info in epAry) {
						if(info.quest != null) {
							foreach(int quest_id in info.quest) {
								if (DataManager.quest.isPlayable (quest_id)) {
									playableDigest = DataManager.quest.findDigest (quest_id);
									break;
								}
							}
						}
					}
				}
				// The quest sequence is enabled only if that digest's quest id equals the newly
				// opened quest's id.
				if (playableDigest != null && playableDigest.quest_id == _resultInfo.newOpenedQuest.quest_id) {
					_bOpenPlayableQuest = true;
				}
			}
		}
	}

	//-------------------------------------------------------
	/// <summary>
	/// エフェクト開始.
	/// </summary>
	//-------------------------------------------------------
	public void StartAnimation(float duration) {
		_duration = duration;
		_stateMachine.SetNextStateImmediate (DispState.RankUpIn);
	}

	//-------------------------------------------------------
	/// <summary>
	/// メイン更新.
	/// </summary>
	//-------------------------------------------------------
	void Update() {
		_stateMachine.Update ();
	}

	//-------------------------------------------------------
	/// <summary>
	/// アニメーション終了チェック.
	/// </summary>
	//-------------------------------------------------------
	public bool IsEnd() {
		return _stateMachine.CurrentState == DispState.End;
	}

	void PlayAnim(string anim) {

		_curAnim = anim;
		_anim.Play(_curAnim);
	}
	
	bool IsEndAnim() {
		
		// Reports true as soon as the current clip is no longer playing, which is what advances
		// the in and out states.
		if (!_anim.IsPlaying(_curAnim)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// 称号獲得開始時.
	/// </summary>
	void RankUpIn_Enter() {
		PlayAnim (_rankUpStartAnim);
		_objTapWindow.SetActive (true);
	}
	/// <summary>
	/// 称号獲得開始中.
	/// </summary>
	void RankUpIn_Update() {
		if(this.IsEndAnim()) {
			_stateMachine.SetNextStateImmediate(DispState.RankUpLoop);
		}
	}

	/// <summary>.
	/// 称号獲得ループ開始時.
	/// </summary>
	void RankUpLoop_Enter() {
		// Taps are enabled only once the loop clip starts, so taps during the in clip are dropped.
		_bTapEnable = true;
		PlayAnim (_rankUpLoopAnim);
	}
	/// <summary>.
	/// 称号獲得ループ中.
	/// </summary>
	void RankUpLoop_Update() {
		// Consuming the tap clears the latch and hides the prompt before the out clip plays.
		if (_bTapScreen) {
			_stateMachine.SetNextStateImmediate (DispState.RankUpEnd);
			_bTapScreen = false;
			_objTapWindow.SetActive (false);
			return;
		}
	}

	/// <summary>
	/// 称号獲得終了.
	/// </summary>
	void RankUpEnd_Enter() {
		PlayAnim (_rankUpEndAnim);
	}

	/// <summary>
	/// 称号獲得終了中.
	/// </summary>
	void RankUpEnd_Update() {

		if(this.IsEndAnim()) {
			// After the title out clip, the quest sequence plays only when CheckNewQuestOpened set
			// the flag. Otherwise the effect ends here.
			if (_bOpenPlayableQuest) {
				_stateMachine.SetNextStateImmediate (DispState.OpenQuestIn);
			} else {
				_stateMachine.SetNextStateImmediate (DispState.End);
			}
		}
	}

	/// <summary>
	/// クエスト解放.
	/// </summary>
	void OpenQuestIn_Enter() {
		SetNewQuestMessage ();
		PlayAnim (_questStartAnim);
		_objTapWindow.SetActive (true);
	}

	/// <summary>
	/// クエスト出現中.
	/// </summary>
	void OpenQuestIn_Update() {
		if(this.IsEndAnim()) {
			_stateMachine.SetNextStateImmediate(DispState.OpenQuestLoop);
		}
	}

	/// <summary>
	/// クエスト出現ループ開始時.
	/// </summary>
	void OpenQuestLoop_Enter() {
		// Re-opens taps, which were closed by the tap that ended the title loop.
		_bTapEnable = true;
		PlayAnim (_questLoopAnim);
	}
	
	/// <summary>.
	/// クエスト出現中.
	/// </summary>
	void OpenQuestLoop_Update() {
		if (_bTapScreen) {
			_stateMachine.SetNextStateImmediate (DispState.OpenQuestEnd);
			_bTapScreen = false;
			_objTapWindow.SetActive (false);
			return;
		}
	}

	/// <summary>
	/// クエスト終了中.
	/// </summary>
	void OpenQuestEnd_Enter () {
		PlayAnim (_questEndAnim);
	}

	/// <summary>
	/// When the quest out clip stops, the state becomes End and IsEnd turns true.
	/// </summary>
	void OpenQuestEnd_Update () {
		if(this.IsEndAnim()) {
			_stateMachine.SetNextStateImmediate(DispState.End);
		}
	}

	/// <summary>
	/// 入力を受け付けたもの.
	/// </summary>
	void EventClickScreen() {
		// Only the first tap in each loop counts. Later taps do nothing until the next loop state
		// enables input again.
		if (_bTapEnable) {
			_bTapScreen = true;
			_bTapEnable = false;
		}
	}
}
