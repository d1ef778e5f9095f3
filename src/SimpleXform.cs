/*
 * Moves and rotates the transform at per-second rates after wait seconds, for sec seconds, or
 * without end when sec is 0; a negative sec never moves it.
 */
using UnityEngine;

public class SimpleXform : MonoBehaviour {
	public float wait;
	public float sec;
	
	public Vector3 offset;
	public Vector3 rotate;

	private float timeSam;

	void Update () {
		float delta = Time.deltaTime;
		if ((sec > 0 && timeSam > wait && timeSam < wait+sec) || (sec == 0 && timeSam > wait)) {
			transform.Translate (delta * offset.x, delta * offset.y, delta * offset.z);
			transform.Rotate (delta * rotate.x, delta * rotate.y, delta * rotate.z);
		}
		
		timeSam += delta;
	}
}
