/*
 * Drives the main battle camera by rebuilding its position each frame from the start position plus
 * a fading vertical shake, an eased zoom offset and an outside offset. SetShake, SetZoom,
 * ResetZoom and SetOffsetPosition only set state, and Update applies it. A second camera for the
 * BattleAbility layer is copied from the main camera again whenever that camera moves. A result
 * camera can take over drawing the Player layer, and helper methods convert points between the
 * main camera, the GUI camera, screen and world space.
 */
using UnityEngine;

public class CameraManager : SingletonMonoBehaviour<CameraManager>
{
	public float _shakeCountMax = 1f;

	public float _shakeScale = 1f;

	public float _shakePower = 0.2f;

	public float _shakeCycle1 = 5000f;

	public float _shakeCycle2 = 13000f;

	public float _shakeCycle2Scale = 0.1f;

	public float _zoomRate = 1f;

	public float _zoomSpeed = 0.1f;

	public bool _shakeFlag;

	public float _shakeCount;

	public float _zoomTime;

	public Vector3 _zoomVector;

	public Camera _guiCamera;

	public Camera _resultCamera;

	public Camera _abilityCamera;

	public Camera _abilityGuiCamera;

	private Camera _camera;

	private Transform _transform;

	private Vector3 _defaultPosition;

	private Vector3 _defaultForward;

	private Vector3 _offsetPosition;

	private bool _isUpdatePosition;

	private void Awake()
	{
		_camera = GetComponent<Camera>();
		_transform = base.transform;
		// Captured once; every later position is built from these, so shake and zoom never build
		// up drift.
		_defaultPosition = _transform.position;
		_defaultForward = _transform.forward;
		_camera.fieldOfView = GlobalUtil.GetResolvedFOV(_camera.fieldOfView);
		SetEnableAbilityCamera(true);
	}

	private void Update()
	{
		Vector3 zero = Vector3.zero;
		if (_shakeFlag)
		{
			_shakeCount -= PauseManager.GetDeltaTime();
			if (_shakeCount > 0f)
			{
				// The amplitude fades linearly. With SetShake(0.5f, 1f), num is 0.5 when 0.25 s
				// are left, so the main wave reaches 0.2 * 0.5 = 0.1 units and the second wave a
				// tenth of that.
				float num = _shakeCount / _shakeCountMax;
				zero.y += _shakePower * num * Mathf.Sin(_shakeCycle1 * (Mathf.PI / 180f) * _shakeCount) * _shakeScale;
				zero.y += _shakePower * num * _shakeCycle2Scale * Mathf.Sin(_shakeCycle2 * (Mathf.PI / 180f) * _shakeCount) * _shakeScale;
			}
			else
			{
				_shakeFlag = false;
			}
		}
		if (_zoomTime > 0f)
		{
			_zoomTime -= PauseManager.GetDeltaTime();
			// Eases by a fixed fraction per frame, not per second. With speed 0.1 the rate goes 0,
			// 0.1, 0.19 and on toward 1, and once _zoomTime runs out it eases back toward 0 the
			// same way.
			_zoomRate += (1f - _zoomRate) * _zoomSpeed;
			zero += _zoomVector * _zoomRate;
		}
		else
		{
			_zoomRate += (0f - _zoomRate) * _zoomSpeed;
			zero += _zoomVector * _zoomRate;
		}
		_transform.position = _defaultPosition + zero + _offsetPosition;
		// Keeps the ability camera matched to the main camera while it moves; the offset flag
		// forces one extra copy after SetOffsetPosition.
		if (IsZoom() || _shakeFlag || _isUpdatePosition)
		{
			SetEnableAbilityCamera(true);
			_isUpdatePosition = false;
		}
	}

	public void SetOffsetPosition(Vector3 pos)
	{
		_offsetPosition = pos;
		_isUpdatePosition = true;
	}

	public Vector3 GetOffsetPosition()
	{
		return _offsetPosition;
	}

	public void SetShake(float time, float scale)
	{
		_shakeFlag = true;
		_shakeCountMax = (_shakeCount = time);
		_shakeScale = scale;
	}

	public void SetZoom(Vector3 pos, float time = 2f, float speed = 0.1f, float length = 30f)
	{
		_zoomTime = time;
		_zoomSpeed = speed;
		// At a zoom rate of 1 the camera sits length units behind pos along the start forward,
		// which is 30 units with the defaults.
		_zoomVector = pos - _defaultForward * length - _defaultPosition;
	}

	public void ResetZoom()
	{
		_zoomTime = 0f;
	}

	public bool IsZoom()
	{
		return _zoomRate > 0.01f;
	}

	public Camera GetCamera()
	{
		return _camera;
	}

	public Camera GetGuiCamera()
	{
		return _guiCamera;
	}

	public Camera GetAbilityGuiCamera()
	{
		return _abilityGuiCamera;
	}

	public Vector3 GetPositionGuiToWorld(Vector3 pos, float z)
	{
		// Keeps the GUI camera's viewport position and replaces z with the depth in front of the
		// main camera.
		Vector3 pos2 = _guiCamera.WorldToViewportPoint(pos);
		pos2.z = z;
		return _camera.ViewportToWorldPoint(pos2);
	}

	public Vector3 GetPositionScreenToWorld(Vector3 pos)
	{
		return _camera.ScreenToWorldPoint(pos);
	}

	public Vector3 GetPositionWorldToScreen(Vector3 pos)
	{
		return _camera.WorldToScreenPoint(pos);
	}

	public Vector3 GetPositionWorldToGui(Vector3 pos)
	{
		Vector3 position = _camera.WorldToScreenPoint(pos);
		return _guiCamera.ScreenToWorldPoint(position);
	}

	public CriAtomPlayValue PlaySE(string name, Vector3 pos, float volume, bool loop)
	{
		return Sound.SE.PlaySE(name);
	}

	public void SetResultCamera()
	{
		_resultCamera.CopyFrom(_camera);
		_resultCamera.enabled = true;
		int mask = LayerMask.NameToLayer("Player");
		_resultCamera.cullingMask = 1 << mask;
		_resultCamera.clearFlags = CameraClearFlags.Depth;
		_resultCamera.depth = 6f;
		// Removes Player from the main camera, so players are drawn only by the result camera, on
		// top of the scene with just a depth clear.
		_camera.cullingMask &= ~(1 << (mask & 0x1F));
	}

	public void SetEnableAbilityCamera(bool enable)
	{
		if (!(_abilityCamera == null))
		{
			_abilityCamera.CopyFrom(_camera);
			_abilityCamera.enabled = enable;
			int mask = LayerMask.NameToLayer("BattleAbility");
			_abilityCamera.cullingMask = 1 << mask;
			_abilityCamera.clearFlags = CameraClearFlags.Nothing;
			_abilityCamera.depth = 6f;
		}
	}
}
