/*
 * Builds and animates the 3D body of one enemy. Create loads the enemy's model and weapon, adds a
 * horse for riders and shrinks golems, then attaches this view to the model. PlayMotion and
 * PlayMotionEternally start coroutines that find or load a clip, queue it, and apply the stored
 * speed and last-frame setting. The _waitMotion flag makes a looping motion wait until a one-shot
 * motion that is still loading has queued its clip. The Switch methods stop current animations and
 * coroutines before playing.
 */
using System;
using System.Collections;
using UnityEngine;


public class GreatBattleEnemyBodyView : BaseObject
{
    /*************************
     * private variables
     */
    private GameObject _bodyObject;
    /// <summary>
    /// Null when the enemy has no horse, which hasHorse reports.
    /// </summary>
    private GameObject _horseObject;
    /// <summary>
    /// True while a PlayMotion or PlayMotionEternally coroutine is loading and queuing a clip.
    /// PlayMotionEternally waits until it clears.
    /// </summary>
    private bool _waitMotion;
    private float _motionSpeed = 1f;
    private MotionEvent _motionEvent;
    /// <summary>
    /// When set, each new motion jumps straight to the end of its animation.
    /// </summary>
    private bool _isLastFrame;

    private class MotionEvent
    {
        public float trigerTime;
        public Action function;
        private float _elaspedTime;

        /// <summary>
        /// Adds up frame time and reports true once the total reaches trigerTime. Example: with
        /// trigerTime 0.5 and steps of 0.2, it returns false, false, then true at 0.6.
        /// </summary>
        public bool Tick(float delta)
        {
            this._elaspedTime += delta;
            return this._elaspedTime >= this.trigerTime;
        }
    }

    public static GreatBattleEnemyBodyView Create(int cid)
    {
        enemyParameter param = DataManager.enemy.get(cid);

        GameObject obj = UnityEngine.Object.Instantiate(GreatBattle.ResourceManager.GetInstance().GetPrefabFromAssetBundle(param.model_name));
        GameObject horseObject = null;

        // AlwaysAnimate keeps the model animating even when no camera sees it.
        obj.GetComponent<Animation>().cullingType = AnimationCullingType.AlwaysAnimate;
        
        //>> メインウェポン
        Transform mainWeaponNode = CharacterFactory.GetMainWeaponNode(CharaType.Enemy, obj.transform);
        Transform mainWeapon = CharacterFactory.CreateWeapon(param.main_weapon_id);
        if (mainWeapon != null)
        {
            mainWeapon.SetParent(mainWeaponNode);
            // Resets the weapon's local position and rotation so it sits exactly on the weapon
            // node.
            mainWeapon.localPosition = Vector3.zero;
            mainWeapon.localRotation = Quaternion.Euler(0, 0, 0);
        }
        
        if( param.job_type == JobType.Rider )
        {
            // If a rider's horse parameters are missing, it is built without a horse.
            horseParameter horseParam = DataManager.other.GetHorse(param.horse_id);
            if (horseParam != null)
            {
                GameObject esqHorse = (GameObject)AssetBundleManager.Instance.GetObject(
                        typeof(GameObject), horseParam.model_name, null);
                horseObject = UnityEngine.Object.Instantiate(esqHorse);
                horseObject.transform.SetParent(obj.transform);
                // The horse is parented to the body at the same origin, so both move together.
                horseObject.transform.localPosition = Vector3.zero;

                horseObject.GetComponent<Animation>().cullingType = AnimationCullingType.AlwaysAnimate;
            }
        }
        else if( param.job_type == JobType.Golem)
        {
            obj.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
        }
        
        // The view is added to the new model at runtime, and SetObject gives it the body and horse
        // references.
        GreatBattleEnemyBodyView view = obj.AddComponent<GreatBattleEnemyBodyView>();
        view.SetObject( obj, horseObject);
        
        return view;
    }

    public void SetObject( GameObject body, GameObject horse = null)
    {
        this._bodyObject = body;
        this._horseObject = horse;
    }

    /**************************
     * property define
     */
    public GameObject bodyObject{
        get{ return this._bodyObject; }
    }

    public GameObject horseObject{
        get{ return this._horseObject; }
    }

    public GameObject rootObject{
        get{ return this._bodyObject; }
    }

    public bool hasHorse{
        get{ return this._horseObject != null; }
    }

    public void SetMotionSpeed(float speed){
        this._motionSpeed = speed;
    }

    public void SetLastFrame(){
        this._isLastFrame = true;
    }

    public void UnSetLastFrame(){
        this._isLastFrame = false;
    }

    public bool IsAnimePlaying()
    {
        Animation anim = this._bodyObject.GetComponent<Animation>();
        
        return anim.isPlaying;
    }

    public void PlayMotion(string name,
            string path,
            string horseName = null,
            string horsePath = null,
            Action eventCallback = null)
    {
        Animation anim = this._bodyObject.GetComponent<Animation>();
        StartCoroutine(this.PlayMotion(anim, name, path, eventCallback));

        // The horse plays only when both its clip name and path are given and a horse exists.
        if (horseName != null && horsePath != null && this._horseObject != null)
        {
            Animation horseAnim = this._horseObject.GetComponent<Animation>();
            StartCoroutine(this.PlayMotion(horseAnim, horseName, horsePath, eventCallback));
        }
    }

    public void PlayMotionEternally(
            string name,
            string path,
            string horseName = null,
            string horsePath = null)
    {
        Animation anim = this._bodyObject.GetComponent<Animation>();
        StartCoroutine(this.PlayMotionEternally(anim, name, path));

        if (horseName != null && horsePath != null && this._horseObject != null)
        {
            Animation horseAnim = this._horseObject.GetComponent<Animation>();
            StartCoroutine(this.PlayMotionEternally(horseAnim, horseName, horsePath));
        }
    }

    public void SwitchMotion(
            string name,
            string path,
            string horseName = null,
            string horsePath = null,
            Action eventCallback = null)
    {
        // Stopping first clears any queued clips, so the new motion starts at once instead of
        // after them.
        this._bodyObject.GetComponent<Animation>().Stop();

        if (horseName != null && horsePath != null && this._horseObject != null)
        {
            this._horseObject.GetComponent<Animation>().Stop();
        }

        // Cancels coroutines still loading earlier clips, so they cannot queue a clip after this
        // one.
        this.StopAllCoroutines();

        this.PlayMotion(name, path, horseName, horsePath, eventCallback);
    }

    public void SwitchMotionEternally(
            string name,
            string path,
            string horseName = null,
            string horsePath = null)
    {
        this._bodyObject.GetComponent<Animation>().Stop();

        if (horseName != null && horsePath != null && this._horseObject != null)
        {
            this._horseObject.GetComponent<Animation>().Stop();
        }

        this.StopAllCoroutines();
        // A coroutine stopped in the middle of a load may have left the flag true. Clearing it
        // keeps the new looping motion from waiting forever.
        this._waitMotion = false;

        this.PlayMotionEternally(name, path, horseName, horsePath);
    }

    /******************
     * private functions
     */
    private IEnumerator PlayMotion(Animation animation, string name, string path, Action eventCallback = null)
    {
        this._waitMotion = true;

        // Looks in the Animation component first, then in the ResourceManager cache, and only then
        // requests the asset bundle.
        AnimationClip clip = animation.GetClip(name);
        if (clip == null)
        {
            clip = GreatBattle.ResourceManager.GetInstance().GetCacheMotion(name, path);
            if (clip == null)
            {
                AssetBundleManager.Instance.LoadRequest(typeof(AnimationClip),
                                                       path, name,
                                                       AssetBundleManager.ePriority.Normal,
                                                       false, false);

                // Checks once per frame until the requested clip becomes available.
                while ((clip = GreatBattle.ResourceManager.GetInstance().GetMotion(name, path)) == null)
                {
                    yield return null;
                }
            }
            animation.AddClip(clip, name);
        }
        // PlayQueued starts this clip after the clip now playing ends, unless the Switch methods
        // have stopped it.
        animation.PlayQueued(name);
        clip.wrapMode = WrapMode.Once;

        // Applies to every state on the component, including clips queued earlier, not only the
        // new clip.
        foreach (AnimationState state in animation)
        {
            state.speed = this._motionSpeed;
            if (this._isLastFrame) {
                // Setting time to length jumps the state to its final frame.
                state.time = state.length;
            }
        }

        if (eventCallback != null)
        {
            AnimationEvent[] events = clip.events;
            foreach (AnimationEvent @event in events)
            {
                // Only the clip's ExecActionEvent marker is recorded, with its time, and the last
                // such marker wins.
                if (@event.functionName == "ExecActionEvent")
                {
                    this._motionEvent = new MotionEvent() {
                        trigerTime = @event.time,
                        function = eventCallback
                    };
                }
            }
        }

        // Cleared once the clip is queued, which releases any PlayMotionEternally waiting in its
        // loop.
        this._waitMotion = false;
        yield return null;
    }

    private IEnumerator PlayMotionEternally(Animation animation, string name, string path)
    {
        // Waits for a one-shot motion's coroutine to queue its clip first, so the looping clip is
        // queued behind it.
        while (this._waitMotion)
        {
            yield return null;
        }

        this._waitMotion = true;

        AnimationClip clip = animation.GetClip(name);
        if (clip == null)
        {
            clip = GreatBattle.ResourceManager.GetInstance().GetCacheMotion(name, path);
            if (clip == null)
            {
                AssetBundleManager.Instance.LoadRequest(typeof(AnimationClip),
                                                        path, name,
                                                        AssetBundleManager.ePriority.Normal,
                                                        false, false);

                while ((clip = GreatBattle.ResourceManager.GetInstance().GetMotion(name, path)) == null)
                {
                    yield return null;
                }
            }
            animation.AddClip(clip, name);
        }
        animation.PlayQueued(name);
        // Loop wrap mode keeps this motion repeating until another motion stops or replaces it.
        clip.wrapMode = WrapMode.Loop;

        foreach (AnimationState state in animation)
        {
            state.speed = this._motionSpeed;
            if (this._isLastFrame) {
                state.time = state.length;
            }
        }

        this._waitMotion = false;
        yield return null;
    }
}
