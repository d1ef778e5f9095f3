/*
 * Shows a help message taken from SeqPast, hides itself during the tutorial, and fades in and out
 * with an alpha tween.
 */
using UnityEngine;

public class PastShimatoraGuide : BaseObject
{
	[SerializeField]
	private UILabel _labelMsg;
	[SerializeField]
	private SeqPast _seqPast;
	[SerializeField]
	private TweenAlpha _twFade;

	public void Fadein()
	{
		this.cachedGameObject.SetActive(true);
		if (_twFade != null) { _twFade.PlayReverse(); }
	}
	public void Fadeout()
	{
		if (_twFade != null)
		{
			_twFade.PlayForward();
			_twFade.SetOnFinished(new EventDelegate(OnFadeFinished));
		}
	}
	/// <summary>
	/// The finish handler stays set after Fadeout, so it also runs when a reverse fade-in ends; the
	/// factor check hides the object only after a full forward fade.
	/// </summary>
	private void OnFadeFinished()
	{
		if(_twFade != null && _twFade.tweenFactor >= 1.0f)
		{
			this.cachedGameObject.SetActive(false);
		}
	}
	
	#region Body
	void Refresh()
	{
		//!< メッセージ.
		WidgetUtil.SafeSetLabel(_labelMsg, _seqPast.SelectHelpMessage());
	}
	#endregion
	
	#region MonoBehaviour
	void Start()
	{
		Refresh();
		
		//!< チュートリアル中は非表示.
		if(SequenceManager.IsTutorial())
		{
			base.gameObject.SetActive(false);
		}
	}
	#endregion
	
}
