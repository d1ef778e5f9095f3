/*
 * Shows a skip button only while the battle is in its Battle state, the pause cut-in has ended and
 * enemy generation has not ended, checking every frame. Create loads the button prefab, and Awake
 * points the button's messages at the battle GUI object.
 */
using UnityEngine;


public class TutorialSkip : BaseObject {
    public UIButtonMessage _skip;

    /// <summary>
    /// 生成.
    /// </summary>
    public static TutorialSkip Create() {
        const string file = "2D_WC/Prefab/Battle/TutorialSkipButton";
        GameObject go = NGUITools.AddChild(null, SingletonMonoBehaviour<ResourceManager>.Instance.Load(file, false) as GameObject);
        go.name = "TutorialSkip";
        return go.GetComponent<TutorialSkip>();
    }

    /// <summary>
    /// UIButtonMessage sends its message to target, so clicks reach the battle GUI object.
    /// </summary>
    void Awake() {
        // ターゲット指定
        _skip.target = SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().gameObject;
    }

    void Update() {
        // ポーズでも、バトル中なら動く
        // バトル中なら動くので...
        // スキップ項目を出す場所
        bool active = (SingletonMonoBehaviour<BattleManager>.Instance.GetState() == BattleManager.State.Battle)
            && (SingletonMonoBehaviour<InterfaceManager>.Instance.IsPauseCutInEnd())
            && (SingletonMonoBehaviour<EnemyManager>.Instance.IsEndGenerate == false);
        _skip.gameObject.SetActive( active );
    }
}
