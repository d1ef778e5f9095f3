/*
 * Shows the era banner for an area. Refresh loads the era title and result textures for the area
 * id and hands them to their controllers, while PlayAnim and IsEndAnim drive the Animation found
 * among the children. While that animation plays, Update marks the NGUI panel dirty each frame so
 * that animated widgets are redrawn.
 */
using UnityEngine;

public class EfScenarioEraElem : BaseObject {

    protected Animation _animCtr;

    private UIPanel _panel;

    [SerializeField]
    private TextureController _StoryAge;
    [SerializeField]
    private TextureController _StoryVisual;

    public bool IsEndAnim() {
        return !_animCtr.isPlaying;
    }
    public void PlayAnim() {
        _animCtr.Play();
    }

    public void Refresh(daAreaInfo info) {
        SetBanner(info.areaId);
    }

    private void SetBanner(int areaID) {
        if (_StoryAge != null) {
            var name = TextureManager.GetGadgetEraTitleFileName(areaID);
            TextureManager.LoadTimeleapTexture(name);
            _StoryAge.LoadWaitAndSet(name);
        }
        if (_StoryVisual != null) {
            var name = TextureManager.GetGadgetEraResultFileName(areaID);
            TextureManager.LoadTimeleapTexture(name);
            _StoryVisual.LoadWaitAndSet(name);
        }
    }

    private void Awake() {
        // Taken from the children, so IsEndAnim, PlayAnim and Update all need an Animation
        // somewhere under this object.
        _animCtr = GetComponentInChildren<Animation>();
        _panel = GetComponent<UIPanel>();
    }

    private void Update() {
        if (_animCtr.isPlaying) {
            _panel.SetDirty();
        }
    }
}
