/*
 * Switches a roulette panel between its good and bad text styles and toggles its highlight frame
 * and decision effect; each Show call stays in force until the matching Hide call, since nothing
 * here turns them off by itself.
 */
using UnityEngine;

namespace GreatBattle
{
    /// <summary>
    /// One panel of the random event roulette: the event's text in the good or the bad style, a
    /// frame while highlighted and an effect when chosen.
    /// </summary>
    public class RandomEventSlotPanelView : BaseObject
    {
        [SerializeField]
        private UILabel _goodLabel;
        [SerializeField]
        private UILabel _badLabel;
        [SerializeField]
        private GameObject _selectFrame;
        [SerializeField]
        private GameObject _decisionEffect;
        [SerializeField]
        private float _decisionEffectDuration = 1.0f;
        [SerializeField]
        private Animation _animation;

        /// <summary>
        /// Either setter leaves exactly one of the two labels active, so the last call decides the
        /// style.
        /// </summary>
        public void SetGoodText(string text)
        {
            _goodLabel.text = text;
            _goodLabel.gameObject.SetActive(true);
            _badLabel.gameObject.SetActive(false);
        }

        public void SetBadText(string text)
        {
            _badLabel.text = text;
            _badLabel.gameObject.SetActive(true);
            _goodLabel.gameObject.SetActive(false);
        }

        public void ShowSelectFrame()
        {
            _selectFrame.SetActive(true);
        }

        public void HideSelectFrame()
        {
            _selectFrame.SetActive(false);
        }

        public void ShowDecisionEffect()
        {
            _decisionEffect.SetActive(true);
        }

        public void HideDecisionEffect()
        {
            _decisionEffect.SetActive(false);
        }

        /// <summary>
        /// Only reports the inspector value, one second by default; the effect is not hidden here
        /// when that time runs out.
        /// </summary>
        public float GetDecisionEffectDuration()
        {
            return _decisionEffectDuration;
        }

        public void PlayAnimation(string animationName)
        {
            // Stopping first leaves nothing playing, so the queued clip starts at once instead of
            // waiting.
            _animation.Stop();
            _animation.PlayQueued(animationName);
        }
    }
}
