/*
 * Writes a stop X and a side sign into the _DispX vector of each material on the assigned
 * renderers. The sign is -1 for players and 1 otherwise, and Awake starts as an enemy at 10.
 */
using UnityEngine;

public class Laser : MonoBehaviour
{
	private void Awake()
	{
		SetStopX(10f, CharaType.Enemy);
	}

	public void SetStopX(float x, CharaType type)
	{
		float w = CharaTypeExt.IsPlayer(type) ? -1 : 1;
		Renderer[] renderers = _renderers;
		foreach (Renderer renderer in renderers)
		{
			Material[] materials = renderer.materials;
			foreach (Material material in materials)
			{
				if (material != null)
				{
					material.SetVector("_DispX", new Vector4(x, w));
				}
			}
		}
	}

	[SerializeField]
	private Renderer[] _renderers;
}
