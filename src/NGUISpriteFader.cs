/*
 * Fades a UISprite's alpha in or out over a duration, after an optional delay, driven by Update.
 * The sprite reference is fetched only by the public methods, so Update does nothing until one of
 * them runs. SetVisible and Hide cancel any fade in progress.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
[AddComponentMenu( "NGUI/Custom/SpriteFader" )]
public class NGUISpriteFader : MonoBehaviour {
	
	private UISprite _sprite;
	
	// variables for fading
	private float _duration;
	private float _delay;
	private float _counter;
	private int _mul;
	private bool _isFading;
	
	
	// Use this for initialization
	void Awake () {
		_sprite	= null;
		_isFading = false;
	}
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if( _sprite == null || !_isFading )		return;
		
		// The delay is used up first, and alpha does not change until it runs out.
		if( _delay > 0.0f )
		{
			_delay -= Time.deltaTime;
			return;
		}
		if( _counter > 0.0f || _duration <= 0.0f )
		{
			// Each frame adds deltaTime/duration of alpha; e.g. with duration 0.5 and dt 0.02 that
			// is 0.04 per frame. A zero duration applies no step and finishes at once.
			float	value = _duration > 0.0f ? _mul * ( 1.0f / (_duration / Time.deltaTime) ) : 0.0f;

			_sprite.alpha += value;

			_counter -= Time.deltaTime;
			// Once the counter runs out, alpha snaps to its end value to absorb rounding, and a
			// finished fade-out also disables the sprite.
			if( _counter <= 0.0f )
			{
				if( _mul > 0 )
					_sprite.alpha = 1.0f;
				else
				{
					_sprite.alpha = 0.0f;
					_sprite.enabled = false;
				}
				_isFading = false;
			}
		}
	}
	
	public void SetVisible()
	{
		if( _sprite == null )
			_sprite = gameObject.GetComponent<UISprite>();
		
		_sprite.enabled = true;
		_sprite.alpha	= 1.0f;
		_isFading		= false;
	}
	
	public void Hide()
	{
		if( _sprite == null )
			_sprite = gameObject.GetComponent<UISprite>();
		
		_sprite.enabled = false;
		_isFading = false;
	}
	
	public void FadeIn( float duration, float delay )
	{
		if( _sprite == null )
			_sprite = gameObject.GetComponent<UISprite>();
		
		_sprite.enabled = true;
		_sprite.alpha	= 0.0f;
		// The duration seeds both the per-frame step and the countdown, and the fade starts from
		// alpha 0.
		_duration 		= duration;
		_delay			= delay;
		_counter		= duration;
		_mul			= 1;
		_isFading		= true;
	}
	
	public void FadeOut( float duration, float delay )
	{
		if( _sprite == null )
			_sprite = gameObject.GetComponent<UISprite>();
		
		_sprite.enabled = true;
		_sprite.alpha	= 1.0f;
		_duration		= duration;
		_delay			= delay;
		_counter		= duration;
		_mul			= -1;
		_isFading		= true;
	}

	public bool IsFading(){
		return _isFading;
	}
}
