/*
 * On Awake, sets the render queue of the attached ParticleSystem's renderer material to renderQ,
 * which defaults to 3000.
 */
using UnityEngine;

public class EffectRenderQ : MonoBehaviour
{
    public int renderQ = 3000;

	private void Awake()
	{
		ParticleSystem ps = GetComponent<ParticleSystem>();
		if ( ps != null )
		{
			ps.GetComponent<Renderer>().material.renderQueue = renderQ;
		}
	}

}
