/*
 * Fills and animates the next game panel. Refresh decides whether the label shows the progress
 * info's name or a fixed notice. PlayAnim shows only the left or the right animation variant, and
 * IsEndAnim must get the same side flag, since it checks only that side's Animation.
 */
using UnityEngine;

public class EfScenarioNextGame : BaseObject {
    [SerializeField]
    private Animation _animCtrL;
    [SerializeField]
    private Animation _animCtrR;

    private UILabel _labelStory;

    /// <summary>
    /// Set when the progress info is for the last main quest and the episode step is below
    /// episodeMax - 1; it makes SetStory show the fixed notice instead of the name.
    /// </summary>
    private bool _isProvisioning; // 仮フラグ

    public void PlayAnim(bool clearedElemRight) {
        if (clearedElemRight) {
            _animCtrL.gameObject.SetActive(false);
            _animCtrR.gameObject.SetActive(true);
            _animCtrR.Play();
        } else {
            _animCtrR.gameObject.SetActive(false);
            _animCtrL.gameObject.SetActive(true);
            _animCtrL.Play();
        }
    }
    public bool IsEndAnim(bool clearedElemRight) {
        if (clearedElemRight) {
            return !_animCtrR.isPlaying;
        } else {
            return !_animCtrL.isPlaying;
        }
    }

    public void Refresh(QuestProgressInfo questProgressInfo, int quest_id) {
        // A negative id skips the check and keeps the flag from the previous call. Example:
        // episodeMax 6 and step 3 gives 3 < 5, so the notice is shown; step 5 fails the test and
        // the name is shown.
        if (quest_id >= 0) {
            _isProvisioning = false;
            // 一番最後のメインクエストでかつ、エピソードの最大値を超えてるとき
            if (questProgressInfo.quest_id == DataManager.quest.questMainLast.questId) {
                var episodeDesc = DataManager.episode.getEpisodeDesc(quest_id);
                if (episodeDesc.step < DataManager.quest.questMainLast.episodeMax-1) {
                    _isProvisioning = true;
                }
            }
        }
        SetStory(questProgressInfo.name);
    }

    private void SetStory(string sz) {
        if (_labelStory != null) {
            if (_isProvisioning) {
                _labelStory.text = "現在公開されている\nストーリーはここまでです";
            } else {
                _labelStory.text = sz;
            }
        }
    }

    private void Awake() {
        // Looked up by child path; if the child is missing, SetStory leaves the text alone.
        _labelStory = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "LabelStory");
    }
}
