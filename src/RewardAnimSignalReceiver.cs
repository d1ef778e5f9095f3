/*
 * Forwards animation event calls to the SeqReward component on the scene object named "SeqReward",
 * looked up on first use and then cached.
 */
using UnityEngine;

public class RewardAnimSignalReceiver : MonoBehaviour {

	SeqReward	_seqReward = null;

	public void OnShowNewIcon() {
		if(_seqReward == null) {
			GameObject goSeqReward = GameObject.Find("SeqReward");
			_seqReward = goSeqReward.GetComponent<SeqReward>();
		}
		_seqReward.OnShowNewIcon();
	}
	
	public void OnPlayShimatoraVoice() {
		if(_seqReward == null) {
			GameObject goSeqReward = GameObject.Find("SeqReward");
			_seqReward = goSeqReward.GetComponent<SeqReward>();
		}
		_seqReward.OnPlayShimatoraVoice();
	}
}
