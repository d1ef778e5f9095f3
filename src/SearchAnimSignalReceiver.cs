/*
 * Forwards an animation signal so that MapEffectNewAbility's live-comment coroutine runs on this
 * component, and stops if this component's object is deactivated.
 */
using UnityEngine;
using System.Collections;

public class SearchAnimSignalReceiver : MonoBehaviour
{
	[SerializeField]
	private MapEffectNewAbility _effectNewAbility = null;

	public void OnPlayLiveComment()
	{
		if (_effectNewAbility!=null){
			IEnumerator routine = _effectNewAbility.CoLiveComment();
			StartCoroutine(routine);
		}

	}

}
