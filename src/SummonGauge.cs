/*
 * Shows the summon gauge. One row of slots shows fill and face icons for the summoned characters
 * and built-up gauge; a second row of effect icons previews a candidate's cost. SetLimitBreak sets
 * the slot count _max and hides the slots beyond it. SetGauge fills slots and swaps face textures,
 * ShowCost draws the preview, and GetSlotPosition gives flying icons their destination. The arrays
 * are indexed by slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class SummonGauge : MonoBehaviour {
    [SerializeField]
    private UISprite[] fullIcons;       //!< ゲージ基本
    [SerializeField]
    private UITexture[] charaIcons;     //!< キャラアイコン
    [SerializeField]
    private GameObject effectRoot;      //!< 演出ルート
    [SerializeField]
    private GameObject effectRootB;     //!< 演出ルートB
    [SerializeField]
    private UISprite[] effectIcons;     //!< 演出変形アイコン

    [SerializeField]
    private GameObject[] back;     //!< 背景
                    
    int _max;                   //!< ゲージ最大数
    bool _initEffect;

    /// <summary>
    /// Each face icon gets its own material copy, so the texture swaps in SetGauge never touch a
    /// shared material. The closing SetGauge(0, null) gives num 0: slot 0 gets fill 0, the rest
    /// negative, and every face is hidden.
    /// </summary>
    void Awake() {
        // キャラクターのアイコンは複製できない、もとからあるマテリアルを参照しているため参照複数化しないように
        // なのでここで、複製しておきます
        for (int i = 0; i < fullIcons.Length; ++i) {
            charaIcons[i].material = new Material(charaIcons[i].material);
        }
        SetGauge(0.0f, null);
    }

    /// <summary>
    /// Hides slots from index max upward in all four arrays, so max 7 hides slots 7 and beyond;
    /// this method only hides. With limitbreak, it also plays a change clip, using a separate clip
    /// unless max is 10.
    /// </summary>
    public void SetLimitBreak(int max, bool limitbreak) {
        _max = max;
        if (limitbreak)
        {
            Animation anim = GetComponent<Animation>();
            if (anim != null)
            {
                if (max == 10)
                {
                    anim.Play("Btl_SummonGauge_ Changeanim");
                }
                else
                {
                    anim.Play("Btl_SummonGauge_ Changeanim_6789");
                }
            }
        }

        for (int i = max; i < fullIcons.Length; ++i)
        {
            fullIcons[i].gameObject.SetActive(false);
        }

        for (int i = max; i < charaIcons.Length; ++i)
        {
            charaIcons[i].gameObject.SetActive(false);
        }

        for (int i = max; i < effectIcons.Length; ++i)
        {
            effectIcons[i].gameObject.SetActive(false);
        }

        for (int i = max; i < back.Length; ++i)
        {
            back[i].gameObject.SetActive(false);
        }
    }

    public void SetGauge(float count, List<CharaBehavior> charas) {
        // num is SummonManager's SummonCharas count, not charas.Count, so charas must hold at
        // least num entries. Below num, slots are full and get that character's face; the rest
        // take count + num − i. With num 2 and count 1.4, slot 2 gets 1.4, slot 3 gets 0.4 and
        // slot 4 gets −0.6, so only the slot after the summoned ones shows partial fill.
        int num = (charas != null) ? SingletonMonoBehaviour<SummonManager>.Instance.SummonCharas.Count : 0;
        for (int i = 0; i < fullIcons.Length; ++i) {
            if (i < num) {
                fullIcons[i].fillAmount = 1.0f;
                charaIcons[i].gameObject.SetActive(true);
                Material mat = charaIcons[i].material;
                Material sourceMat = TextureManager.GetMaterial(TextureManager.GetPartyCharaFaceFileName(charas[i]._liveWork._battleParam.cid));
                mat.SetTexture("_MainTex", sourceMat.GetTexture("_MainTex"));
                mat.SetTexture("_ChromaTex", sourceMat.GetTexture("_ChromaTex"));
            } else {
                fullIcons[i].fillAmount = count + num - i;
                charaIcons[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 残量に応じて変形演出.
    /// </summary>
    public void ShowCost(float count, List<CharaBehavior> charas, CharaBehavior target) {

        // デモ中は表示しない
        if (SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsDemoBattle)
        {
            return;
        }

        // アルファなどを動かしたいので、InterfaceManger側で子ルートする
        if (!_initEffect)
        {
            InterfaceManager manager = SingletonMonoBehaviour<InterfaceManager>.Instance;
            if (effectRoot != null)
            {
                manager.ChangeParent( effectRoot, manager.GetBattleGUI()._abilityRoot.transform, manager.AbilityLayer );
                effectRoot.SetActive(false);
            }
            if (effectRootB != null)
            {
                manager.ChangeParent( effectRootB, manager.GetBattleGUI()._abilityRoot.transform, manager.AbilityLayer );
                effectRootB.SetActive(false);
            }
            _initEffect = true;
        }

        if (target == null) {
            effectRoot.SetActive(false);
            effectRootB.SetActive(false);
        } else {
            effectRoot.SetActive(true);
            effectRootB.SetActive(true);
            for (int i = 0; i < _max; ++i)
            {
                effectIcons[i].fillAmount = 0.0f;
            }

            // If the target is already summoned, only its slot lights. Otherwise each free slot
            // gets summonCost × 0.5 + numChara − i. With cost 3 and 2 summoned, slot 2 gets 1.5,
            // slot 3 gets 0.5 and slot 4 gets −0.5, so each cost unit fills half a slot.
            int numChara = charas.Count;
            if (charas.Contains(target)) {
                for (int i = 0; i < numChara; ++i) {
                    if (charas[i] == target) {
                        effectIcons[i].fillAmount = 1.0f;
                        break;
                    }
                }
                

            } else {
                for (int i = 0; i < _max; ++i)
                {
                    if (i >= numChara)
                    {
                        effectIcons[i].fillAmount = target._param.summonCost * 0.5f + numChara - i;
                    }
                }
            }
        }
    }

    /// <summary>
    /// スロットの場所.
    /// </summary>
    public Vector3 GetSlotPosition(int index) {
        // Clamps to the last active slot: with _max 6, index 8 maps to slot 5, so surplus icons
        // all land there.
        int slotIndex = Mathf.Min(index, _max - 1);
        // UISpriteのだけれどポジションですのでそんなに影響ない
        return fullIcons[slotIndex].transform.position;
    }
}
