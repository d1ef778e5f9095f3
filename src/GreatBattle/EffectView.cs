/*
 * Base effect component that owns an instantiated effect root and runs a completion callback. It
 * also lets the effect spawn, stop and track further effects, character motions and sounds by
 * string name. PlayEffect places a new effect on the view manager's modal layer. Spawned
 * sub-effects are remembered in two dictionaries keyed by effect name, so Destroy can tear them
 * down together with the root. OnFinished runs the callback, raises OnDestroyed and then destroys
 * everything, while OnCallback only runs the callback.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace GreatBattle
{
    public class EffectView : BaseObject
    {
        Vector3 _position = Vector3.zero;
        Action _callback;
        /// <summary>
        /// Top object of the instantiated prefab, set by the PlayEffect helpers. Destroy
        /// deactivates and destroys it, so it must be assigned.
        /// </summary>
        public GameObject root;
        /// <summary>
        /// Per-prefab playback multiplier. The PlayEffect helpers leave clip speeds alone at
        /// exactly 1.0 and otherwise set every clip state to this value.
        /// </summary>
        [SerializeField]
        public float speedScale = 1.0f;

        /// <summary>
        /// Sub-effects that Destroy removes directly, keyed by effect name. A repeated name
        /// overwrites the earlier entry, so only the latest one is cleaned up.
        /// </summary>
        protected Dictionary<string, EffectView> _generatedEffects = new Dictionary<string, EffectView>();
        /// <summary>
        /// Player effects, which Destroy hands back to the view manager by key instead of
        /// destroying them itself.
        /// </summary>
        protected Dictionary<string, EffectView> _generatedPlayerEffects = new Dictionary<string, EffectView>();

        Dictionary<string, CharacterMotionManager.MotionName> _motionNameMap = new Dictionary<string, CharacterMotionManager.MotionName>();

        /// <summary>
        /// The map is filled per instance. Both raise_item and raise_item_start resolve to the same
        /// motion, and names missing from the map are ignored by the motion methods.
        /// </summary>
        public EffectView()
        {
            _motionNameMap["neutral"] = CharacterMotionManager.MotionName.NEUTRAL;
            _motionNameMap["neutral_tired"] = CharacterMotionManager.MotionName.NEUTRAL_TIRED;
            _motionNameMap["burst_start"] = CharacterMotionManager.MotionName.BURST_START;
            _motionNameMap["burst_end"] = CharacterMotionManager.MotionName.BURST_END;
            _motionNameMap["walk_tired"] = CharacterMotionManager.MotionName.WALK_TIRED;
            _motionNameMap["very_tired_start"] = CharacterMotionManager.MotionName.VERY_TIRED_START;
            _motionNameMap["very_tired_end"] = CharacterMotionManager.MotionName.VERY_TIRED_END;
            _motionNameMap["move_dash"] = CharacterMotionManager.MotionName.MOVE_DUSH;
            _motionNameMap["move_jump"] = CharacterMotionManager.MotionName.MOVE_JUMP;
            _motionNameMap["raise_treasure"] = CharacterMotionManager.MotionName.RAISE_TREASERE;
            _motionNameMap["raise_item"] = CharacterMotionManager.MotionName.RAISE_ITEM_START;
            _motionNameMap["raise_item_start"] = CharacterMotionManager.MotionName.RAISE_ITEM_START;
            _motionNameMap["raise_item_end"] = CharacterMotionManager.MotionName.RAISE_ITEM_END;
            _motionNameMap["raise_hand_start"] = CharacterMotionManager.MotionName.RAISE_HAND_START;
            _motionNameMap["raise_hand_end"] = CharacterMotionManager.MotionName.RAISE_HAND_END;
            _motionNameMap["encount"] = CharacterMotionManager.MotionName.ENCOUNT;
            _motionNameMap["win"] = CharacterMotionManager.MotionName.WIN;
            _motionNameMap["lose"] = CharacterMotionManager.MotionName.LOSE;
            _motionNameMap["joy_large_start"] = CharacterMotionManager.MotionName.JOY_LARGE_START;
            _motionNameMap["joy_large_end"] = CharacterMotionManager.MotionName.JOY_LARGE_END;
            _motionNameMap["clear_start"] = CharacterMotionManager.MotionName.CLEAR_START;
            _motionNameMap["clear_end"] = CharacterMotionManager.MotionName.CLEAR_END;
        }

        public static GameObject PlayEffect(string effectName, System.Action callback = null, string animationName = "")
        {
            GameObject effect = (GameObject)GameObject.Instantiate(ResourceManager.GetInstance().GetEffect(effectName));

            // The component may sit on a child, so root is set to the instantiated top object,
            // letting Destroy remove the whole effect.
            EffectView script = effect.GetComponentInChildren<EffectView>();
            script.root = effect;
            if (callback != null)
            {
                script.SetCalback(callback);
            }

            // Parented to the modal layer; FrontEffectView and DiceRollEffectView use other
            // layers.
            ViewManager.GetInstance().AddModalView(effect);

            // Queued so it follows whatever the prefab is already playing; an empty name leaves
            // only the prefab's own animation.
            if (animationName.Length > 0) effect.GetComponentInChildren<Animation>().PlayQueued(animationName);

            // エフェクトの速度を変更
            if(script.speedScale != 1.0f)
            {
                Animation animation = effect.GetComponentInChildren<Animation>();
                foreach (AnimationState state in animation)
                {
                    state.speed = script.speedScale;
                }
            }

            return effect;
        }

        public void SetCalback(System.Action callback)
        {
            _callback = callback;
        }

        public delegate void OnDestroyedHandler ();

        public event OnDestroyedHandler OnDestroyed;

        /// <summary>
        /// Order matters: the callback runs first, then OnDestroyed, then Destroy. Destroy raises
        /// OnDestroyed again, so handlers see two calls on this path.
        /// </summary>
        void OnFinished()
        {
            if(_callback != null)
            {
                _callback();
            }

            if (OnDestroyed != null)
            {
                OnDestroyed();
            }

			this.Destroy();
        }

        /// <summary>
        /// Runs the callback without destroying anything, so it can fire midway and then again at
        /// the end through OnFinished.
        /// </summary>
        void OnCallback()
        {
            if(_callback != null)
            {
                _callback();
            }
        }

        /// <summary>
        /// Tears down tracked sub-effects first, then raises OnDestroyed, then deactivates and
        /// destroys root.
        /// </summary>
        public void Destroy()
        {
            foreach (KeyValuePair<string, EffectView> ge in this._generatedEffects)
            {
                // Entries may already be destroyed, for example by StopEffect. Unity's overloaded
                // null check on a destroyed object skips them.
                if(ge.Value != null && ge.Value.root != null)
                {
                    ge.Value.root.SetActive(false);
                    GameObject.Destroy(ge.Value.root);
                }
            }

            foreach (KeyValuePair<string, EffectView> ge in this._generatedPlayerEffects)
            {
                if(ge.Value != null && ge.Value.root != null)
                {
                    // The player effect object is only deactivated here;
                    // ViewManager.ClearPlayerEffect receives its key.
                    ge.Value.root.SetActive(false);
                    ViewManager.GetInstance().ClearPlayerEffect(ge.Key);
                }
            }

            if (OnDestroyed != null)
            {
                OnDestroyed();
            }

			root.SetActive(false);
			GameObject.Destroy(root);
        }

        void PlayNewEffect(string effectName)
        {
            // The spawned effect is owned by this one and torn down in Destroy.
            GameObject go = PlayEffect(effectName, null, string.Empty);

            if(go == null)
            {
                return;
            }

            this._generatedEffects[effectName] = go.GetComponentInChildren<EffectView>();
        }

        void StopEffect(string effectName)
        {
            // Names not found among the generated effects fall through to the player effects;
            // names found in neither do nothing.
            if(!this._generatedEffects.ContainsKey(effectName))
            {
                this.StopPlayerEffect(effectName);
                return;
            }

            this._generatedEffects[effectName].root.SetActive(false);
            // The entry stays in the dictionary after being destroyed, and Destroy later skips it
            // through the null check.
            this._generatedEffects[effectName].Destroy();
        }

        void StopPlayerEffect(string effectName)
        {
            if(!this._generatedPlayerEffects.ContainsKey(effectName))
            {
                return;
            }

            this._generatedPlayerEffects[effectName].root.SetActive(false);
            ViewManager.GetInstance().ClearPlayerEffect(effectName);
        }

        void SwitchAnimation(string animationName)
        {
            this.gameObject.GetComponentInChildren<Animation>().PlayQueued(animationName);
        }

        void PlayPlayerEffect(string effectName)
        {
            GameObject go = ViewManager.GetInstance().AddPlayerEffect(effectName);

            if(go == null)
            {
                return;
            }

            // A root without a ChildEffectView stores null, which Destroy skips.
            this._generatedPlayerEffects[effectName] = (EffectView) go.GetComponentInChildren<ChildEffectView>();
        }

        void PlayEnemyEffect(string effectName)
        {
            GameObject go = ViewManager.GetInstance().AddOpponentEffect(effectName);

            if(go == null)
            {
                return;
            }

            this._generatedEffects[effectName] = (EffectView) go.GetComponentInChildren<ChildEffectView>();
        }


        void PlayAllEnemiesEffect(string effectName)
        {

            ViewManager.GetInstance().AddEnemiesEffect(effectName);

        }

        void StopAllEnemiesEffect(string effectName)
        {

            // The name argument is not used; all enemy effects are cleared at once.
            ViewManager.GetInstance().ClearEnemiesEffect();
        }

        

        void PlaySquareEffect(string effectName)
        {
            GameObject go = ViewManager.GetInstance().AddPlayerSquareEffect(effectName);

            if(go == null)
            {
                return;
            }

            this._generatedEffects[effectName] = (EffectView) go.GetComponentInChildren<ChildEffectView>();
        }

        void PlayPlayerMotion(string motionName)
        {
            // Unknown motion names return silently instead of throwing on the dictionary lookup.
            if(!_motionNameMap.ContainsKey(motionName))
            {
                return;
            }
            ViewManager.GetInstance().PlayPlayerMotion(_motionNameMap[motionName], null);
        }

        void PlayEnemiesMotion(string motionName)
        {
            if(!_motionNameMap.ContainsKey(motionName))
            {
                return;
            }
            ViewManager.GetInstance().PlayEnemiesMotion(_motionNameMap[motionName]);

        }

        void PlayOpponentMotion(string motionName)
        {
            if(!_motionNameMap.ContainsKey(motionName))
            {
                return;
            }

            ViewManager.GetInstance().PlayOpponentMotion(_motionNameMap[motionName]);
        }

        void PlaySquareMotion(string motionName)
        {

        }

        void HideOpponent()
        {

            ViewManager.GetInstance().HideOpponent();
        }

        void SetBattlePosition()
        {

            ViewManager.GetInstance().SetBattlePosition();
        }

        void ResetBattlePosition()
        {

            ViewManager.GetInstance().ResetBattlePosition();
        }

        void PlaySE(string name)
        {
            Sound.SE.PlaySE (name, null);
        }

        void Start()
        {

        }
        void Update()
        {

        }
    }
}
