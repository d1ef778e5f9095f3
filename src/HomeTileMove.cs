/*
 * Every frame, copies addcolor and movevert into the _AddColor and _MoveVert properties of the
 * attached MeshRenderer's material. Awake also runs this once, so the values apply before the
 * first frame.
 */
using UnityEngine;

public class HomeTileMove : MonoBehaviour
{
	public float movevert;
	public Color addcolor;
	MeshRenderer   _mesh;
	void Awake()
	{
		_mesh = this.GetComponent<MeshRenderer>();
		Update();
	}

	// Update is called once per frame
	void Update()
	{
		if (_mesh != null)
		{
			_mesh.material.SetColor("_AddColor", addcolor);
			_mesh.material.SetFloat("_MoveVert", movevert);
		}
	}
}
