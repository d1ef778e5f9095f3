/*
 * Runs the victory result panel through a small state machine. Initialize fills in the clear time,
 * the MVP portraits, message and voice, puts every player into the exResult behaviour, then jumps
 * to Logo. Logo plays the win and MVP intro animations for about three seconds, and a tap can
 * shorten this. ReqFriend may open a friend-request dialog for the support player. LogoOut plays
 * the outro, and Done follows once the logo outro stops. Update ticks the machine each frame, and
 * the owner polls IsDone to learn when the sequence is over.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// リザルト：勝利演出パネル.
/// </summary>
public class PanelResultWin : MonoBehaviour
{
    /// <summary>
    /// ステータス.
    /// </summary>
    private enum State
    {
        /// <summary>
        /// ロゴアニメー.
        /// </summary>
        Logo = 0,
        
        /// <summary>
        /// フレンド申請確認
        /// </summary>
        ReqFriend,

        /// <summary>
        /// ロゴアウトアニメ.
        /// </summary>
        LogoOut,

        /// <summary>
        ///  終わり.
        /// </summary>
        Done,
    }

    public GameObject           _objWinPlate;
    public GameObject           _objMVPPlate;
    public GameObject           _objFriend;

    public Animation            _LogoAnimation;
    public Animation            _MVPAnimation;

    /// <summary>
    /// Holder of the clear-time display; Initialize hides it in tutorials and when the transition
    /// manager reports a battle.
    /// </summary>
    public GameObject           _nullTime;
    public UILabel              _timeText;

    /// <summary>
    /// Every texture in each array gets the same stand image: the live side's in _liveTex, the hero
    /// side's in _heroTex.
    /// </summary>
    public UITexture[]          _liveTex;
    public UITexture[]          _heroTex;

    /// <summary>
    /// Each label receives the same parsed win message.
    /// </summary>
    public UILabel[]            _text;

    /// <summary>
    /// ステートマシン.
    /// </summary>
    private StateMachine<State> _stateMachine;

    /// <summary>
    /// カウンター.
    /// </summary>
    private float _counter;

    /// <summary>
    /// 初期化.
    /// </summary>
    private void Awake()
    {
        _counter = 0.0f;

        // Done is given no handlers, so once the machine reaches it nothing more runs per frame.
        _stateMachine = new StateMachine<State>(State.Done, "No Name");
        _stateMachine.Add(State.Logo, EnterLogo, UpdateLogo, null);
        _stateMachine.Add(State.ReqFriend, EnterReqFriend, null, null);
        _stateMachine.Add(State.LogoOut, EnterLogoOut, UpdateLogoOut, ExitLogoOut);
        _stateMachine.SetNextState();
    }

    /// <summary>
    ///  アクティブになったタイミングで実行.
    /// </summary>
    void OnEnable()
    {
        // The tap handler is attached only while the panel is active, and OnDisable detaches the
        // same delegate, so a hidden panel ignores taps.
        FingerGestures.OnFingerTap += OnFingerTap;
    }

    // アクティブが解除されたタイミングで実行
    void OnDisable()
    {
        FingerGestures.OnFingerTap -= OnFingerTap;
    }

    /// <summary>
    /// 更新.
    /// </summary>
    void Update()
    {
        _stateMachine.Update();
    }

    private void OnFingerTap(int fingerIndex, Vector2 fingerPos)
    {
        if (_stateMachine.CurrentState == State.Logo)
        {
            // Skips only while more than one second remains. A tap at counter 2.4 seeks the intros
            // to 1.8s and leaves one second before ReqFriend; a tap at 0.7 does nothing.
            if (_counter > 1.0f)
            {
                var animtion = _LogoAnimation["Result_Win_Logo_In"];
                animtion.time = 1.8f;
                _LogoAnimation.Sample();

                animtion = _MVPAnimation["Result_Win_MVP_In"];
                animtion.time = 1.8f;
                _LogoAnimation.Sample();

                _counter = 1.0f;
            }
        }
    }

    private void EnterLogo()
    {
        _LogoAnimation.Play("Result_Win_Logo_In");
        _MVPAnimation.Play("Result_Win_MVP_In");

        // Three seconds for the Logo state, counted down by UpdateLogo.
        _counter = 3.0f;
    }

    private void UpdateLogo()
    {
        // Once the counter is negative this block no longer runs, so the switch to ReqFriend is
        // requested only once.
        if (_counter >= 0.0f)
        {
            _counter -= Time.deltaTime;

            if (_counter < 0.0f)
            {
                _stateMachine.SetNextState(State.ReqFriend);
            }
        }
    }

    private void EnterReqFriend()
    {
        bool isExecFriendReq = false;
        // A dialog is shown only when a support player was used, is not already a friend, and the
        // user still has room below the friend limit.
        if(DataManager.battle.selectedHelper != null 
            && !DataManager.battle.selectedHelper.isFriend 
            && DataManager.user.player.friendCnt < DataManager.user.player.friendMax)
        {
            isExecFriendReq = true;
        }

        if (isExecFriendReq)
        {
            _objFriend.SetActive(true);

            // ヘルパー管理
            HelperInfoElem _helperItem = HelperInfoElem.Create();
            // The helper card is placed under the battle GUI's cut-in node, 150 units up.
            _helperItem.cachedTransform.Parent(SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI()._nullCutIn.transform, new UnityEngine.Vector3(0f, 150f, 0f), UnityEngine.Quaternion.identity);
            _helperItem.Init(default(HelperInfoElem.InitDesc));
            _helperItem.Refresh(DataManager.battle.selectedHelper, HelperInfoElem.Mode.BattleResult);

            // Either answer destroys the helper card, hides the friend object and moves to
            // LogoOut. On Yes the request is sent, but the state advances without waiting for its
            // reply, whose callback only hides the progress icon.
            InfoWindow.Show(
                (bool selected) =>
                {
                    if (selected)
                    {
                        SequenceManager.ShowProgressIconNonBlock(true);
                        Sound.SE.PlaySE("SE_FIX");

                        // フレンド申請リクエスト
                        DataManager.accessor.FriendOfferAfterBattle((DP_RESULT res) =>
                        {
                            SequenceManager.ShowProgressIconNonBlock(false);
                        }, DataManager.battle.selectedHelper.uid);
                    }
                    else
                    {
                        Sound.SE.PlaySE("SE_CANCEL");
                    }

                    GameObject.Destroy(_helperItem.gameObject);
                    _objFriend.SetActive(false);
                    _stateMachine.SetNextState(State.LogoOut);
                },
                PanelCommonDialog.TitleType.TextOnly,
                "[000000]サポートしてくれたプレイヤーと\nフレンドになろう！[-]",
                "[000000]フレンドになるといいこといっぱい！\nフレンド申請しますか？[-]",
                Message.Get(Message.GameInfo.Yes),
                Message.Get(Message.GameInfo.No),
                true, false,
                PanelCommonDialog.WindowType.Type02, 0, -100, true, false);
        }
        else
        {
            // With no dialog to show, the panel goes straight to the outro.
            _stateMachine.SetNextState(State.LogoOut);
        }
    }

    private void EnterLogoOut()
    {
        _LogoAnimation.Play("Result_Win_Logo_Out");
        _MVPAnimation.Play("Result_Win_MVP_Out");
    }

    private void UpdateLogoOut()
    {
        // Only the logo animation is checked, so Done is reached when it stops, whatever state the
        // MVP outro is in.
        if(_LogoAnimation.isPlaying == false)
        {
            _stateMachine.SetNextState(State.Done);
        }
    }

    private void ExitLogoOut() { }

    /// <summary>
    /// 初期化.
    /// </summary>
    public void Initialize()
    {
        // MVP演出
        bool found = false;

        // No clear time is shown in a tutorial or when the transition manager reports a battle.
        if (SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsTutorial == true || GreatBattle.TransitionManager.GetInstance().isBattle)
        {
            _nullTime.SetActive(false);
        }
        else
        {
            // Battle time in seconds becomes whole milliseconds and is shown as seconds plus three
            // padded digits. For example, 83.4567 gives 83456 and "83.456", and 5.007 gives
            // "5.007".
            int miliSec = Mathf.FloorToInt(SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime() * 1000f);
            _timeText.text = miliSec / 1000 + "." + string.Format("{0:D3}", miliSec % 1000);
        }

        var mvp = SingletonMonoBehaviour<PlayerManager>.Instance.GetMVP();

        List<CharaBehavior> players = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();
        foreach (var item in players)
        {
            // Only a living MVP gets the portraits and message. A dead MVP takes the else branch
            // like everyone else, found stays false, and the MVP plate is hidden.
            if (item == mvp && item.IsAlive())
            {
                int charaID = item._liveWork._battleParam.cid;
                int backGroundID = charaID;
                int heroID = item._heroWork._battleParam.cid;
                string msg = string.Empty;

                // The win comment is looked up by the live character id before any swap below. A
                // summoned MVP therefore falls back to this comment's voice.
                DispLiveComment liveComment = DataManager.liveComment.GetWin(backGroundID);
                if (item.IsSummon())
                {
                    heroCharaParameter charaParam = DataManager.hero.get(item._heroWork._battleParam.cid);
                    msg = charaParam.win_msg;

                    // For a summon the two ids trade places: the background shows the hero's stand
                    // and the hero slot shows the live character.
                    backGroundID = item._heroWork._battleParam.cid;
                    heroID = charaID;

                    // 勝利セリフは召喚士固有のもの
                    if (Sound.Voice.ExistsAcb(backGroundID, SoundConstants.RevenantVoice.btl_finish1.ToString()))
                    {
                        Sound.Voice.PlayVoice(backGroundID, SoundConstants.RevenantVoice.btl_finish1);
                    }
                    else
                    {
                        Sound.Voice.PlayVoice(liveComment._voiceFile);
                    }
                }
                else
                {
                    msg = liveComment._msg;
                    Sound.Voice.PlayVoice(liveComment._voiceFile);
                }

                msg = MapUtil.ParseDramaStr( msg );

                TextureManager.ApplyTo(_liveTex, TextureManager.GetPartyCharaStandFileName(backGroundID), false);
                TextureManager.ApplyTo(_heroTex, TextureManager.GetPartyCharaStandFileName(heroID), false);
                foreach (UILabel label in _text)
                {
                    label.text = msg;
                }
				exResult behavior = (exResult)item.SetExBehaviorState(BehaviorState.exResult);
				// The MVP is sent to a fixed point, while every other player stays where it is.
				behavior.SetTargetPosition(new Vector3(3.2f, 8.0f, -5.0f)); //常設マル
                found = true;
            }
            else
            {
				exResult behavior = (exResult)item.SetExBehaviorState( BehaviorState.exResult);
                behavior.SetTargetPosition(item._transform.position);
				// Non-MVP players are moved to the Default layer along with their children.
				item.gameObject.SetLayerRecursively(LayerMask.NameToLayer("Default") );
            }
        }

        // The MVP plate is hidden when no living MVP was found among the players.
        if(!found)
        {
            _objMVPPlate.SetActive(false);
        }

        _objFriend.SetActive(false);
        // Switches to Logo at once, which plays the intro animations set up by EnterLogo.
        _stateMachine.SetNextStateImmediate(State.Logo);
    }

    /// <summary>
    /// Donの確認.
    /// </summary>
    /// <returns></returns>
    public bool IsDone()
    {
        // True once the logo outro has finished.
        return _stateMachine.CurrentState == State.Done;
    }
}
