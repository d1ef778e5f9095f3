/*
 * Shows the dice-roll effect on the view manager's dice layer and turns the die model so its final
 * face matches the rolled pip. PlayEffect instantiates the prefab, wires the callback, queues the
 * chosen roll animation and applies speedScale. It then calls SetModelDirection with the same
 * animation name. When the component starts, it attaches a stop effect under the die model.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GreatBattle
{
    public class DiceRollEffectView : FrontEffectView
    {
        /// <summary>
        /// Die model whose local rotation is set from the pip table and under which the stop effect
        /// is attached.
        /// </summary>
        [SerializeField]
        GameObject _dice;

        public static GameObject PlayEffect(int pip, System.Action callback = null, string animationName = "")
        {
            GameObject effect = (GameObject)GameObject.Instantiate(ResourceManager.GetInstance().GetEffect(ResourceManager.Prefab.DiceRoll));

            // The prefab must already carry a DiceRollEffectView, since, unlike ChildEffectView,
            // nothing is added when it is missing.
            DiceRollEffectView script = effect.GetComponentInChildren<DiceRollEffectView>();
            script.root = effect;

            if (callback != null)
            {
                script.SetCalback(callback);
            }

            // Registered through AddDiceView rather than the modal or front layer used by the
            // sibling views. After the animation and speed steps, SetModelDirection receives the
            // same animation name.
            ViewManager.GetInstance().AddDiceView(effect);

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

            // サイコロのモデルの向き直し：演出での回転分を初期化にする。
            script.SetModelDirection(pip, animationName);

            return effect;
        }
        /// <summary>
        /// Unity calls Start after PlayEffect has returned, so the stop effect is attached to a die
        /// whose rotation has already been set.
        /// </summary>
        void Start()
        {
            GameObject effect = (GameObject)GameObject.Instantiate(ResourceManager.GetInstance().GetEffect(ResourceManager.Effect.DiceStopAll));
            // Local position and scale are read before reparenting, while they still equal the
            // prefab's values. They are written back afterwards because changing the parent keeps
            // world values instead.
            Vector3 localPosition = effect.transform.localPosition;
            Vector3 localScale = effect.transform.localScale;
            effect.transform.parent = this._dice.transform;
            effect.transform.localPosition = localPosition;
            effect.transform.localScale = localScale;


        }
        /// <summary>
        /// サイコロ演出の終了値とサイコロのモデルの向きをあわせる。
        /// </summary>
        /// <param name="pip">サイコロの目</param>
        /// <param name="animationName">再生するアニメーション名</param>
        public void SetModelDirection(int pip, string animationName)
        {
            // Lookup goes by animation name first, then by pip. Only four names and pips 1 to 4
            // exist, so any other pair, including the empty default animation name, throws
            // KeyNotFoundException. For example, r_rolling02 with pip 2 picks the second entry of
            // the second row.
            Dictionary<string, Dictionary<int, Quaternion>> frames = new Dictionary<string, Dictionary<int, Quaternion>>() { { "r_rolling01",  new Dictionary<int, Quaternion> { { 1, Quaternion.Euler(0,   0,   0) }, { 2, Quaternion.Euler( 90,   0, 0) }, { 3, Quaternion.Euler(180, 0,   0) }, { 4, Quaternion.Euler(0,   0, 270) } } }
                                                                       , { "r_rolling02",  new Dictionary<int, Quaternion> { { 1, Quaternion.Euler(90,  0,   0) }, { 2, Quaternion.Euler(  0,   0, 0) }, { 3, Quaternion.Euler(270, 0,   0) }, { 4, Quaternion.Euler(0,  90,   0) } } }
                                                                       , { "r_rolling03",  new Dictionary<int, Quaternion> { { 1, Quaternion.Euler(0,   0, 270) }, { 2, Quaternion.Euler(  0,  90, 0) }, { 3, Quaternion.Euler(0 ,  0,   0) }, { 4, Quaternion.Euler(0, 180,   0) } } }
                                                                       , { "r_rolling04",  new Dictionary<int, Quaternion> { { 1, Quaternion.Euler(0,   0,  90) }, { 2, Quaternion.Euler(  0,  90, 0) }, { 3, Quaternion.Euler(0 , 180, 0) }, { 4, Quaternion.Euler(0,   0,   0) } } }
                                                                                                                                                                                                                                                       };


            this._dice.transform.localRotation = frames[animationName][pip];

        }
    }
}
