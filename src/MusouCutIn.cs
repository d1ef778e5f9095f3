/*
 * Plays a special-move cut-in through a state machine driven from Update. StartCutIn enters Init,
 * which pauses the battle and fades in a dark overlay for half a second. CutIn hides the battle
 * GUI and the three cameras, plays a sound effect and then a voice, and waits for the main
 * animation to stop. Skill hands control to MusouManager until ExecSkill returns true, then
 * unpauses and destroys the created prefabs. SetCutIn builds the prefabs on first use and gives
 * each musou player their portrait, effect and move-name textures. Callers poll IsCutInEnd, and
 * PlayCutInUI shows the name banner separately.
 */
using UnityEngine;
using System.Collections.Generic;

public class MusouCutIn : MonoBehaviour {

    #region 定数

    private enum State {
        Init,
        CutIn,
        Skill,
        End,
    }

    #endregion

    #region メンバー変数

    private GameObject _nullCutIn;
    private Animation _mainAnim;
    private Animation _memberAnim;
    private List<Renderer>[] _memberTexRenderers;
    private List<Renderer>[] _memberEffRenderers;
    private List<Renderer>[] _memberTxtRenderers;

    private GameObject _cutInUI;
    private UITexture _charaTex;
    private UITexture _nameTex;

    private float _realTime;

    private StateMachine<State> _stateMachine;

    #endregion

    #region 静的メンバー

    /// <summary>
    /// Both tables hold entries for the same eight MusouType values; a type missing from them makes
    /// the indexer in GetTexture or GetEffect throw KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<MusouType, string> effectNames = new Dictionary<MusouType, string> {
        { MusouType.Meikai, "eff_c_wave_c" },
        { MusouType.Shiden, "eff_c_lightning_e" },
        { MusouType.Gouran, "eff_c_wind_e" },
        { MusouType.Engoku, "eff_c_fire_e" },
        { MusouType.Jiai,   "eff_c_heel_a" },
        { MusouType.Saiki,  "eff_c_wing_a" },
        { MusouType.Syukuhuku, "eff_c_light_k" },
        { MusouType.Kourin, "eff_c_transforme_a" },
    };

    private static readonly Dictionary<MusouType, string> textNames = new Dictionary<MusouType, string> {
        { MusouType.Meikai, "eff_c_meikai_a" },
        { MusouType.Shiden, "eff_c_shiden_a" },
        { MusouType.Gouran, "eff_c_gouran_a" },
        { MusouType.Engoku, "eff_c_engoku_a" },
        { MusouType.Jiai,   "eff_c_jiai_a" },
        { MusouType.Saiki,  "eff_c_saiki_a" },
        { MusouType.Syukuhuku, "eff_c_syukuhuku_a" },
        { MusouType.Kourin, "eff_c_kourin_a" },
    };

    /// <summary>
    /// Loads the move-name texture from Resources; the result is null if the asset is absent or is
    /// not a Texture2D.
    /// </summary>
    public Texture2D GetTexture(MusouType type) {
        var path = "Effect_WC/Texture/" + textNames[type];
        return Resources.Load(path) as Texture2D;
    }

    public Texture2D GetEffect(MusouType type) {
        var path = "Effect_WC/Texture/" + effectNames[type];
        return Resources.Load(path) as Texture2D;
    }

    #endregion

    #region cctor

    /// <summary>
    /// The machine starts in End, so IsCutInEnd reports true until StartCutIn is called. Each Add
    /// call passes three delegates, for entering, updating and leaving a state.
    /// </summary>
    private void Awake() {

        //--------------------------------------
        _stateMachine = new StateMachine<State>(State.End, ToString());

        // 初期化
        _stateMachine.Add(State.Init,
            () => { // onEnter
                var manager = SingletonMonoBehaviour<BattleManager>.Instance;
                manager.PauseGame(true, true);

                // The timers use unscaled time because the battle is paused here.
                _realTime = 0.0f;
            }, // onUpdate
            () => {
                _realTime += Time.unscaledDeltaTime;
                // The alpha starts at 0.5 and grows with real time. Example: after 0.25 s it is
                // 0.75, and when the 0.5 s wait ends it is about 1.0.
                var addAlpha = 0.5f + _realTime;

                // アビリティフェードの色を設定
                var manager = SingletonMonoBehaviour<InterfaceManager>.Instance;
                var alpha = new Color(0, 0, 0, addAlpha);
                manager.GetBattleGUI().SetAbilityFadeColor(alpha);

                // 0.5秒待機
                if (_realTime >= 0.5f)
                {
                    _stateMachine.SetNextState();
                }
            }, // onExit
            () => {
                // The third delegate builds or refills the cut-in before the next state hides the
                // cameras.
                SetCutIn();
            }
        );

        // カットイン表示
        _stateMachine.Add(State.CutIn,
            () => { // onEnter
                // GUIとカメラを非表示
                var manager = SingletonMonoBehaviour<InterfaceManager>.Instance;
                manager.GetBattleGUI().SetAbilityFade(false);
                manager.GetBattleGUI().SetCutInGUI(true, true, true);
                
                var cameraManager = SingletonMonoBehaviour<CameraManager>.Instance;
                cameraManager.GetGuiCamera().enabled = false;
                cameraManager.GetCamera().enabled = false;
                cameraManager.GetAbilityGuiCamera().enabled = false;

                // SEを再生
                Sound.SE.PlaySE("SE_BATTLE_SECRET_ACTIVATE");

                _realTime = 0.0f;
            }, // onUpdate
            () => {
                // Keeping the previous time lets the 0.8 s check below fire once, on the frame
                // that crosses the mark, and not on every later frame.
                var prev = _realTime;
                _realTime += Time.unscaledDeltaTime;

                // 0.8秒で音声再生
                if ((prev < 0.8f) && (0.8f <= _realTime))
                {
                    // 必殺技のボイスを再生
                    var musouManager = SingletonMonoBehaviour<MusouManager>.Instance;
                    musouManager.PlayVoice();
                }

                // The state ends when the main animation stops. If it is not playing on the first
                // update, the move to Skill happens at once.
                if (_mainAnim.isPlaying == false)
                {
                    // skillへ
                    _stateMachine.SetNextState(State.Skill);
                }
            }, // onExit
            () => {
                // Undoes the camera changes made on entering CutIn and hides the 3D cut-in before
                // the skill runs.
                _nullCutIn.SetActive(false);

                var cameraManager = SingletonMonoBehaviour<CameraManager>.Instance;

                cameraManager.GetAbilityGuiCamera().enabled = true;
                cameraManager.GetGuiCamera().enabled = true;
                cameraManager.GetCamera().enabled = true;
            }
        );

        // 技発動
        _stateMachine.Add(State.Skill,
            () => { // onEnter
                var manager = SingletonMonoBehaviour<BattleEffectManager>.Instance;
                manager.PauseUpdate = true;

                var olditer = SingletonMonoBehaviour<MusouManager>.Instance;
                olditer.StartSkill();

                // Taps are handled only during Skill; the third delegate and OnDestroy remove this
                // handler.
                FingerGestures.OnFingerTap += SkipMusou;
            }, // onUpdate
            () => {
                var olditer = SingletonMonoBehaviour<MusouManager>.Instance;
                // ExecSkill is polled every frame, and the state advances on the first frame it
                // returns true.
                if (olditer.ExecSkill())
                {
                    _stateMachine.SetNextState();
                }
            }, // onExit
            () => {
                FingerGestures.OnFingerTap -= SkipMusou;

                var manager = SingletonMonoBehaviour<BattleManager>.Instance;
                manager.PauseGame(false, true);

                var emgr = SingletonMonoBehaviour<BattleEffectManager>.Instance;
                emgr.PauseUpdate = false;

                var guiman = SingletonMonoBehaviour<InterfaceManager>.Instance;
                guiman.GetBattleGUI().SetCutInGUI(false, true, true);
                _cutInUI.SetActive(false);

                // The prefabs are destroyed at the end of every run, so SetCutIn creates them
                // again when _nullCutIn is null.
                DestroyPrefab();
            }
        );

    }

    private void OnDestroy()
    {
        // Removes the tap handler in case this object is destroyed during Skill. Removing a
        // handler that was never added does nothing.
        FingerGestures.OnFingerTap -= SkipMusou;
    }

    public void Preload() {
        //--------------------------------------
        SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Battle/Panel_MusouCutin_0");
        SingletonMonoBehaviour<ResourceManager>.Instance.Load("Effect_WC/Prefab/Battle/ee_hero_awakening_a");
        //--------------------------------------
    }

    private void Update() {
        _stateMachine.Update();
    }

    #endregion

    #region publicメソッド

    /// <summary>
    /// カットインが終了したかどうか
    /// </summary>
    public bool IsCutInEnd() {
        // _stateMachineがなければ終了済みとみなす
        if (_stateMachine == null) {
            // Before Awake has run there is no machine, and the cut-in counts as finished.
            return true;
        }

        return (_stateMachine.CurrentState == State.End);
    }

    #endregion

    #region privateメソッド

	/// <summary>
	/// Creates the 3D cut-in under this object and the 2D name panel under the battle GUI, and
	/// caches the animations, renderers and textures that SetCutIn and PlayCutInUI need.
	/// </summary>
	void CreatePrefab(){
		GameObject resObj = SingletonMonoBehaviour<ResourceManager>.Instance.Load("Effect_WC/Prefab/Event/ee_hero_awakening_a") as GameObject;
		_nullCutIn = NGUITools.AddChild(this.gameObject, resObj);

		//プレハブ生成後高さ固定で横サイズを合わせる
		Camera EffCamera = WidgetUtil.FindChildGameObject(_nullCutIn, "Main Camera").GetComponent<Camera>();
		float ratio = (float)Screen.height / (float)Screen.width;
		float overscanratio = 1.775f;
		// Scales the effect camera's field of view by height/width times 1.775. Example: at
		// 1920x1080 the factor is 0.5625 × 1.775 ≈ 0.998, so the view barely changes; a wider
		// 2436x1125 screen gives about 0.82.
		float fieldOfView = ratio * overscanratio * EffCamera.fieldOfView;
		EffCamera.fieldOfView = fieldOfView;

		GameObject animObj = WidgetUtil.FindChildGameObject(_nullCutIn, "top");
		_mainAnim = animObj.GetComponent<Animation>(); 
		// From here animObj is the cutin_top object, and every Find path below is relative to it.
		animObj = WidgetUtil.FindChildGameObject(_nullCutIn, "cutin_top");
		_memberAnim = animObj.GetComponent<Animation>();

		// Each of the five slots is one party position in display order.
		_memberTexRenderers = new List<Renderer>[5];
		_memberEffRenderers = new List<Renderer>[5];
		_memberTxtRenderers = new List<Renderer>[5];
		for (int i = 0; i < 5; i++)
		{
			_memberTexRenderers[i] = new List<Renderer>();
			_memberEffRenderers[i] = new List<Renderer>();
			_memberTxtRenderers[i] = new List<Renderer>();
		}

		// 名前決め打ち
		for (int mem = 0; mem < 5; mem++)
		{
			// Layout group mem+1 holds mem+1 members, so slot i collects one renderer from every
			// group with more than i members. Slot 0 gets five renderers and slot 4 gets one, and
			// a member's texture is set whichever group's clip plays. Every listed child path must
			// exist, or GetComponent is called on null.
			for (int i = 0; i <= mem; i++)
			{
				var pid = (char)('a' + i);
				
				var texTraAlt = animObj.transform.Find("cutin_" + (mem + 1) + "/cutin_" + pid + "/eff_cutin_" + (mem + 1) + "_" + pid);
				var texRenderer = texTraAlt.GetComponent<Renderer>();
				_memberTexRenderers[i].Add(texRenderer);

				var effTraAlt = animObj.transform.Find("cutin_" + (mem + 1) + "/cutin_" + pid + "/eff_cutin_effect_" + (mem + 1) + "_" + pid);
				var effRenderer = effTraAlt.GetComponent<Renderer>();
				_memberEffRenderers[i].Add(effRenderer);

				var txtTraAlt = animObj.transform.Find("cutin_" + (mem + 1) + "/cutin_" + pid + "/eff_cutin_ougitext_" + pid);
				var txtRenderer = txtTraAlt.GetComponent<Renderer>();
				_memberTxtRenderers[i].Add(txtRenderer);
			}
		}

		GameObject resObj2 = SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Battle/Panel_MusouCutin_0") as GameObject;
        _cutInUI = NGUITools.AddChild(SingletonMonoBehaviour<InterfaceManager> .Instance.GetBattleGUI()._nullCutIn, resObj2);
        // The panel starts hidden; PlayCutInUI shows it and the Skill state's third delegate hides
        // it.
        _cutInUI.SetActive(false);
        animObj = WidgetUtil.FindChildGameObject(_cutInUI, "MusouName_Chara");
        _charaTex = animObj.GetComponent<UITexture>();
        animObj = WidgetUtil.FindChildGameObject(_cutInUI, "MusouName");
        _nameTex = animObj.GetComponent<UITexture>();
		
	}

	void DestroyPrefab(){
		WcUtil.SafeDestroy (ref _nullCutIn);
        WcUtil.SafeDestroy(ref _cutInUI);
	}

	public void StartCutIn(){
		// Jumps straight to Init and does not wait for a regular transition.
		_stateMachine.SetNextStateImmediate (State.Init);
	}


	/// <summary>
	/// Fills the cut-in for the current musou players in list order. It needs one to five players,
	/// because the renderer lists have five slots.
	/// </summary>
	void SetCutIn () {
		if(_nullCutIn == null){
			CreatePrefab ();
		}

        //============================================================
        // 先頭から並び順にメンバー表示させる
        var olditer = SingletonMonoBehaviour<MusouManager>.Instance;
        var musouPlayers = olditer.GetMusouPlayers();
        var membercount = musouPlayers.Count;

        // 番号決め打ち
        _memberAnim.clip = _memberAnim["ee_hero_awakening_cut_" + membercount + "_a"].clip;

        for (int i = 0; i < membercount; i++) {
            // 立ち絵

            Material material = null;
            Texture texture = null;
            TextureManager.GetMaterialOrTexture(TextureManager.GetPartyCharaStandFileName(musouPlayers[i]._heroWork._battleParam.cid), out material, out texture);
            // A full material replaces the whole material. Otherwise only the main texture of each
            // renderer's material is swapped.
            if (material != null)
            {
                foreach (var renderer in _memberTexRenderers[i])
                {
                    renderer.material = material;
                }
            }
            else
            {
                // マテリアルが無ければテクスチャのみ差し替える
                foreach (var renderer in _memberTexRenderers[i])
                {
                    renderer.material.mainTexture = texture;
                }
            }

            // エフェクトとテクスチャ
            Texture2D texEff = null;
            Texture2D texTxt = null;
            var lolist = musouPlayers[i]._heroWork._battleParam.AbilityInfos;
            foreach (var abilityinfo in lolist) {
                // If a player has several Musou abilities, the last one in the list wins. With
                // none, both textures stay null and null is assigned below.
                if (abilityinfo.Param.ability_type == AbilityType.Musou) {
                    var musoutype = abilityinfo.Param.GetMusouType();
                    texEff = GetEffect(musoutype);
                    texTxt = GetTexture(musoutype);
                }
            }

            // エフェクトを入れる
            foreach (var renderer in _memberEffRenderers[i]) {
                renderer.material.mainTexture = texEff;
            }

            // 技名テクスチャを入れる
            foreach (var renderer in _memberTxtRenderers[i]) {
                renderer.material.mainTexture = texTxt;
            }
        }

        // Inactive children are included so every UV animator restarts with the newly assigned
        // materials.
        UVAnimator[] uvAnimators = _nullCutIn.GetComponentsInChildren<UVAnimator>(true);
        foreach (UVAnimator uvAnimator in uvAnimators)
        {
            uvAnimator.ResetMaterial();
        }
		//============================================================
	}

    /// <summary>
    /// タップしたらスキップできるように
    /// </summary>
    /// <param name="fingerIndex"></param>
    /// <param name="fingerPos"></param>
    private void SkipMusou(int fingerIndex, Vector2 fingerPos)
    {
        var manager = SingletonMonoBehaviour<MusouManager>.Instance;
        // Forwards any tap during Skill to MusouManager; the finger index and position are
        // ignored.
        manager.SkipTime();
    }

    /// <summary>
    /// Needs _cutInUI, which CreatePrefab creates on the first SetCutIn and the Skill state's third
    /// delegate destroys.
    /// </summary>
    public void PlayCutInUI(CharaBehavior chara, MusouType type)
    {
        // Deactivating and then reactivating the panel restarts it when it is already showing.
        _cutInUI.SetActive(false);
        _cutInUI.SetActive(true);
        _nameTex.mainTexture = GetTexture(type);

        int cid = chara._heroWork._battleParam.cid;
        TextureManager.ApplyTo(_charaTex, TextureManager.GetPartyCharaFaceFileName(cid), true);
    }

    #endregion
}
