using UnityEngine;

public class FillAnimator : MonoBehaviour
{
	public float fillValue;
	
	UISprite _sprite;
	void Awake()
	{
		_sprite = this.GetComponent<UISprite>();
		// Runs once in Awake so the fill is applied before the first frame. Needs a UISprite on
		// the same object.
		Update();
	}

	// Update is called once per frame
	void Update()
	{
		_sprite.fillAmount = this.fillValue;
	}
}
