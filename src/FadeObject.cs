/*
 * Fades a UISprite's color linearly from a start color to a target color over a set time, using
 * PauseManager's delta time. FadeStart arms the fade and activates the object, and Update moves it
 * forward each frame. When the fade ends, the object either destroys itself or, if the target
 * alpha is zero, deactivates. IsDone turns true once the timer is cleared.
 */
using UnityEngine;

public class FadeObject : MonoBehaviour
{
    void Awake()
    {
        _sprite = gameObject.GetComponent<UISprite>();
        SetColor(_startColor);
    }

    public void FadeStart(float time, Color start, Color target, bool endDestroy = false)
    {
        _time = _timeMax = time;
        _startColor = start;
        _targetColor = target;
        _endDestroy = endDestroy;
        
        gameObject.SetActive(true);
    }

    public void SetColor(Color col)
    {
        _sprite.color = col;
    }

    void Update()
    {
        if(_timeMax > 0.0f)
        {
            _time -= PauseManager.GetDeltaTime();
            // Example: with _timeMax 2 and 0.5 left, value is 0.75, so the color is a quarter
            // start plus three quarters target.
            float value = Mathf.Clamp(1.0f - (_time / _timeMax), 0.0f, 1.0f);
            Color c;

            c = (1.0f - value)*_startColor + value*_targetColor;
            SetColor(c);

            if(value >= 1.0f)
            {
                // Zeroing both timers stops further blending and makes IsDone return true.
                _time = _timeMax = 0.0f;
                if(_endDestroy)
                {
                    Destroy(gameObject);
                }
                else 
                {
                    if(_targetColor.a <= 0.0f) { gameObject.SetActive(false); }
                }
            }
        }
    }

    public bool IsDone() { return (_timeMax <= 0); }

    private UISprite _sprite;

    private float _time;
    private float _timeMax;
    private Color _startColor;
    private Color _targetColor;
    private bool _endDestroy;
}
