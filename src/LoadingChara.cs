/*
 * Runs a small interactive scene on the loading screen. A character walks toward negative x in a
 * loop while a trap drops in at a random spot ahead of it. Show(true) builds the character, the
 * trap, global lighting values and a directional light under a new root, then starts walking.
 * Show(false) idles the state machine and stops any voice started by a tap. In Walk mode a tap
 * plays a jump. Unless the character is early in a jump, reaching the trap switches to Action,
 * which plays the fall clip with decaying drift before returning to Walk.
 */
using UnityEngine;
using static Sound;

public class LoadingChara : MonoBehaviour
{
    private enum Mode
    {
        None,
        Walk,
        Action,
    }

    const string modelNameChara = "Character/Model/wac_char00100_body";
    const string animNameWalk = "Character/Animation/r_shima01_loading_run";
    const string animNameAct = "Character/Animation/r_shima01_loading_fall";
    const string animNameJump = "Character/Animation/r_shima01_loading_jump";
    const string modelNameTrap = "Character/Model/weapon99001_body";

    /// <summary>
    /// In None, Update does nothing. Show sets Walk, and Update switches between Walk and Action.
    /// </summary>
    private Mode mode = Mode.None;

    /// <summary>
    /// Its x also bounds the loop: walking wraps at -2 back to +2.
    /// </summary>
    private readonly Vector3 initPosition = new Vector3(2.0f, -0.76f, -1.5f);
    private readonly Quaternion initQuat = Quaternion.AngleAxis(-135.0f, Vector3.up);
    private readonly Quaternion initQuatTrap = Quaternion.Euler(0f, 90f, 60f);
    private readonly Vector3 initScale = new Vector3(0.2f, 0.2f, 0.2f);
    public float walkSpeed = 1.0f;
    public float actRate = 0.25f;
    private GameObject charaRoot = null;
    private Transform myTrans = null;
    private Transform trapTrans = null;
    private Animation myAnim = null;
    private string animName;
    private float actionMoveTime = 0.0f;
    private float trapPosX = 0;
    /// <summary>
    /// This is the time since the last Show(true), and a tap voice needs it above 0.4 seconds.
    /// </summary>
    private float deltaTime = 0;
    /// <summary>
    /// Records that a tap started a voice so that Show(false) can stop it.
    /// </summary>
    private bool isPlayVoice = false;

    void Update()
    {
        deltaTime += Time.deltaTime;
        switch (mode)
        {
            case Mode.Walk:
                // Example: at walkSpeed 1 and 60 fps the character moves about 0.0167 per frame,
                // so one lap from 2 to -2 takes about 4 seconds.
                float x = myTrans.position.x - walkSpeed * Time.deltaTime;
                if (x <= -initPosition.x)
                {
                    // After wrapping, the trap is moved to a new random spot for the next lap.
                    x = initPosition.x;
                    SetTrap();
                }
                myTrans.SetPositionX(x);

                bool isEnebleAction = true;

                if (animName == "jump")
                {
                    float t = myAnim[animName].time;
                    // During the first 0.6 seconds of the jump clip the trap cannot catch the
                    // character. Only the rest of the jump is vulnerable.
                    isEnebleAction = 0.6f <= t;

                    if (!myAnim.isPlaying)
                    {
                        animName = "walk";
                        myAnim.Play(animName);
                    }
                }
                else 
                {
                    // A tap, read as mouse button 0, starts a jump only when no jump is playing.
                    if (Input.GetMouseButtonDown(0))
                    {
                        animName = "jump";
                        myAnim.Play(animName);

                        // 喋りたいが、ちょっとつらい
                        if (deltaTime > 0.4f && Sound.Voice.IsFinishLoadVoice(100))
                        {
                            Sound.Voice.PlayVoice(SoundConstants.ShimatoraVoice.menu11);
                            isPlayVoice = true;
                        }
                    }
                }

                if (isEnebleAction)
                {
                    float distance = x - trapPosX;
                    // Example: trap at 0.5 and character at 0.6 gives distance 0.1, inside the
                    // window, so the fall starts. At 0.8 the character is still too far.
                    if (-0.05f < distance && distance <= 0.2f)
                    {
                        // actionMoveTime falls from 1 to 0, so the drift speed walkSpeed times its
                        // square eases from full walk speed to zero over one second.
                        actionMoveTime = 1f;
                        animName = "action";
                        myAnim.Play(animName);
                        mode = Mode.Action;
                    }
                }
                break;

            case Mode.Action:
                if (actionMoveTime >= 0)
                {
                    float rate = actionMoveTime * actionMoveTime * walkSpeed;
                    myTrans.SetPositionX(myTrans.position.x - rate * Time.deltaTime);
                    actionMoveTime -= Time.deltaTime;
                }
                // Walking resumes only when the fall clip ends, even if the drift has already
                // stopped.
                if (!myAnim.isPlaying)
                {
                    animName = "walk";
                    myAnim.CrossFade(animName);
                    mode = Mode.Walk;
                }
                break;

            default:
                break;
        }
    }

    private void SetTrap()
    {
        // With initPosition.x at 2 the trap lands between -1 and 0.8, ahead of the character,
        // which restarts at 2.
        trapPosX = Random.Range(-initPosition.x * 0.5f, initPosition.x * 0.4f);
        trapTrans.SetPositionX(trapPosX);
        // endPos keeps the new x at the resting height. The trap is then raised 0.2 and shrunk to
        // zero. After a 0.2-second delay it scales up over 0.3 seconds and drops back with a
        // bounce over 0.75 seconds.
        Vector3 endPos = trapTrans.position;
        trapTrans.SetPositionY(initPosition.y + 0.2f);
        trapTrans.localScale = Vector3.zero;
        var tweenS = TweenScale.Begin(trapTrans.gameObject, 0.3f, initScale);
        var tweenP = TweenPosition.Begin(trapTrans.gameObject, 0.75f, endPos);
        tweenS.delay = 0.2f;
        tweenP.delay = 0.2f;
        tweenP.method = UITweener.Method.BounceIn;
    }

    public void Show(bool show)
    {
        // Removing the previous root first means each call rebuilds the scene from scratch or just
        // clears it.
        Destroy(charaRoot);
        if (show)
        {
            charaRoot = new GameObject("CharaRoot");
            var parentTrans = charaRoot.transform;
            parentTrans.parent = this.transform;

            // キャラ生成
            var obj = Instantiate(Resources.Load(modelNameChara)) as GameObject;
            obj.SetLayerRecursively(LayerMask.NameToLayer("LoadingWheel"));
            DontDestroyOnLoad(obj);
            myTrans = obj.transform;
            myTrans.parent = parentTrans;
            myTrans.position = initPosition;
            myTrans.rotation = initQuat;
            myTrans.localScale = initScale;

            myAnim = obj.GetComponent<Animation>();
            // Clips are registered under the short names walk, action and jump, which Update
            // compares against animName.
            myAnim.AddClip(Resources.Load(animNameWalk) as AnimationClip, "walk");
            myAnim.AddClip(Resources.Load(animNameAct) as AnimationClip, "action");
            myAnim.AddClip(Resources.Load(animNameJump) as AnimationClip, "jump");

            // トラップ生成
            var trapObj = Instantiate(Resources.Load(modelNameTrap)) as GameObject;
            trapObj.SetLayerRecursively(LayerMask.NameToLayer("LoadingWheel"));
            DontDestroyOnLoad(trapObj);
            trapTrans = trapObj.transform;
            trapTrans.parent = parentTrans;
            trapTrans.position = initPosition;
            trapTrans.rotation = initQuatTrap;
            trapTrans.localScale = initScale;

            //ライトのエミュレーション
            Shader.SetGlobalVector("_RimCounterVector", Vector3.down);
            Shader.SetGlobalColor("_HemisphereLightTop", new Color(0.78f, 0.78f, 0.78f));
            Shader.SetGlobalColor("_HemisphereLightMiddle", new Color(0.78f, 0.78f, 0.78f));
            Shader.SetGlobalColor("_HemisphereLightBottom", new Color(0.47f, 0.47f, 0.86f));

            GameObject lightObj = new GameObject("light");
            Transform lightTrans = lightObj.transform;
            lightTrans.parent = parentTrans;
            //キャラクタすこし下から光があってるよって当たってるよ！のイメージ
            lightTrans.rotation = Quaternion.Euler(45.0f, 30.0f, 0);
            Light light = lightObj.AddComponent<Light>();
            light.type = LightType.Directional;
            light.color = Color.gray;
            light.intensity = 0.4f;

            // Requests voice 100 so that the tap-voice check in Update can pass later.
            Sound.Voice.LoadVoice(100);

            deltaTime = 0;
            animName = "walk";
            myAnim.Play(animName);
            mode = Mode.Walk;
            SetTrap();
        }
        else
        {
            // With mode None, Update stops moving anything. The models stay until the next Show
            // call destroys the root.
            mode = Mode.None;

            // 病み言うの途中でロードが終わったら再生を止める
            if (isPlayVoice)
            {
                Voice.Stop();
                isPlayVoice = false;
            }
        }
    }
}
