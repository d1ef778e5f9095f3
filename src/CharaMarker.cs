/*
 * Shows a colored marker under a character and can make it pulse. Awake instantiates the marker
 * prefab, parents it to the character and tints it by job type; Start and every reset raise it by
 * 0.01 per character index so each character's marker sits at its own height. SetBlink(true)
 * starts a 0.2 s shrink from four times base scale, followed by a repeating 0.5 s sine pulse of
 * color and scale, all advanced in Update by PauseManager delta time.
 */
#region

using UnityEngine;
#endregion

public class CharaMarker : MonoBehaviour
{
	private CharaBehavior _myBehavior;
	private Transform _markerTransform;
	private Material _markerMaterial;
	private Color _baseColor;
	private Vector3 _baseScale;

	private static readonly float _blinkTime = 0.5f;
	private static readonly float _scaleTime = 0.2f;
	private float _blinkCounter;
	private bool _blinkFlag;

	private void Awake()
	{
		_myBehavior = GetComponent<CharaBehavior>();
		var charaPos = transform.position;
		var marker =
			Instantiate(SingletonMonoBehaviour<ResourceManager>.Instance.Load("Effect_WC/Prefab/Battle/be_chara_marker_a", false), charaPos,
				Quaternion.identity) as GameObject;
		_markerTransform = marker.transform;
		_markerTransform.SetParent(_myBehavior._transform);
		var render = marker.GetComponent<Renderer>();
		_markerMaterial = render.material;
		// Red stays as the color for any job type SetColor does not list.
		_baseColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
		_baseScale = _markerTransform.localScale;
		SetColor();
	}

	private void Start()
	{
		_blinkCounter = 0.0f;
		_blinkFlag = false;
		var offset = _markerTransform.position;
		// Index 0 gives y 0.01 and index 2 gives 0.03; this sets world y, while later resets use
		// the same value as local y.
		offset.y = 0.01f * (_myBehavior._index + 1);
		_markerTransform.position = offset;
	}

	private void Update()
	{
		if (_blinkFlag)
		{
			if ((_blinkCounter -= PauseManager.GetDeltaTime()) > 0.0f)
			{
				// During the first 0.2 s the counter falls from 0.7 to 0.5, so rate falls from 1
				// to 0: scale shrinks from 4x base to 1x and the marker drops from 3 units plus
				// its offset, along an axis tilted by the character rotate angle.
				if (_blinkCounter > _blinkTime)
				{
					var rate = (_blinkCounter - _blinkTime) / _scaleTime;
					_markerTransform.localScale = _baseScale * (1.0f + rate * 3.0f);
					var rotation = Quaternion.AngleAxis(SingletonMonoBehaviour<CharacterManager>.Instance._charaRotate,
						new Vector3(1.0f, 0.0f, 0.0f));
					_markerTransform.localPosition = rotation * new Vector3(0.0f, rate * 3.0f + GetOffsetY(), 0.0f);
				}
				else
				{
					// Rate is 0 at both ends of the 0.5 s window and 1 at 0.25 s, giving up to
					// half white added to the color and up to 1.4x scale.
					var rate = Mathf.Sin(_blinkCounter / _blinkTime * Mathf.PI);
					_markerMaterial.color = _baseColor + Color.white * rate * 0.5f;
					_markerTransform.localScale = _baseScale * (1.0f + rate * 0.4f);
					_markerTransform.localPosition = new Vector3(0.0f, GetOffsetY(), 0.0f);
				}
			}
			else
			{
				// On expiry only the pulse phase restarts; the scale-in phase runs once per
				// SetBlink(true).
				_blinkCounter = _blinkTime;
			}
		}
	}

	public float GetOffsetY()
	{
		return 0.01f * (_myBehavior._index + 1);
	}

	public void SetColor()
	{
		switch (_myBehavior._param.jobType)
		{
			case JobType.Attacker:
				_baseColor = new Color(0.627f, 0.098f, 0.098f, 1.0f);
				break;
			case JobType.Shooter:
				_baseColor = new Color(0.706f, 0.431f, 0.000f, 1.0f);
				break;
			case JobType.Rider:
				_baseColor = new Color(0.000f, 0.392f, 0.588f, 1.0f);
				break;
		}
		_markerMaterial.color = _baseColor;
	}

	public void SetBlink(bool flag)
	{
		_blinkFlag = flag;
		if (_blinkFlag)
		{
			_blinkCounter = _blinkTime + _scaleTime;
		}
		else
		{
			_blinkCounter = 0.0f;
			_markerMaterial.color = _baseColor;
			_markerTransform.localScale = _baseScale;
			_markerTransform.localPosition = new Vector3(0.0f, GetOffsetY(), 0.0f);
		}
	}

	public void SetVisible(bool flag)
	{
		// Stopping the blink first restores base color, scale and position before showing or
		// hiding the marker.
		SetBlink(false);
		_markerTransform.gameObject.SetActive(flag);
	}
}
