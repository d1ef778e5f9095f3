/*
 * Runs a tutorial overlay on top of a drama event player. Create instantiates the prefab.
 * LoadDramaData builds the tutorial drama and registers ExecTutorialCommand as its command
 * callback, and StartEvent binds a sequence object and starts playback. Each command is either
 * handled here (title banner, fade, full-screen touch block) or passed by SendMessage to the
 * sequence object, which can call back into SetPointer, SetFinger and EnableTouchBlocks. Update
 * and finger taps move the player on when it waits for a title animation or a tap, and the
 * direction stored by SetPointer later places the arrow on the edge of the highlighted rectangle.
 */
using UnityEngine;

public class PanelTutorialDialog : MonoBehaviour
{
	public GameObject _nullInfoTitle = null;
	public GameObject _objTap = null;
	public Animation _pointerTapAnim = null;
	public Animation _pointerAnim = null;
	public Transform _itemsTrans = null;
	public Transform _pointerTrans = null;
	public Transform _fingerTrans = null;
	public Transform[] _screenPosTrans = null;
	public TweenPosition _pointerParameter = null;
	public TweenPosition _tweenPosFinger = null;
	public GameObject _objPointerTap = null;
	public GameObject _objPointer = null;
	public GameObject _objFinger = null;
	public UILabel _txtInfo = null;
	public UIPanel _panelBG = null;
	public UISprite _fadeBG = null;
	public UISprite _touchCursor = null;
	public Collider _touchBlock = null;
	public UISlicedSprite[] _touchBlockSpr = null;
	public GameObject[] _objTouchBlock = null;
	/// <summary>
	/// Receives forwarded tutorial commands. It is null until StartEvent, and every forward checks
	/// it, so commands sent before then are dropped.
	/// </summary>
	GameObject _sequenceObject = null;
	/// <summary>
	/// Gates tap handling: LoadDramaData sets it false and StartEvent sets it true, so taps before
	/// StartEvent do not advance the player.
	/// </summary>
	bool _isEventPlaying = false;
	/// <summary>
	/// Real time at which the title animation started; it is used only when Time.timeScale is zero
	/// and the clip must be sampled by hand.
	/// </summary>
	float _animationCounter = 0f;
	/// <summary>
	/// Cached in LoadDramaData; EnableTouchBlocks divides by its scale, so it must be set before a
	/// cutout is enabled.
	/// </summary>
	Transform _uiRootTransform = null;
	/// <summary>
	/// Last direction given to SetPointer; EnableTouchBlocks reads it to offset the arrow.
	/// </summary>
	PointDir _pointDir;

	/// <summary>
	/// These tables are indexed by (int)PointDir. The enum order is Right then Left, and the
	/// tables list R before L to match. Keep the enum and the tables in the same
	/// order.
	/// </summary>
	static readonly string[] _pointerTapAnimTbl = {
		"TapT", "TapB", "TapR", "TapL", "TapTL", "TapTR", "TapBL", "TapBR"
	};

	static readonly string[] _pointerAnimTbl = {
		"TapT_01", "TapB_01", "TapR_01", "TapL_01", "TapTL_01", "TapTR_01", "TapBL_01", "TapBR_01"
	};

	public enum PointDir
	{
		Top = 0,
		Bottom,
		Right,
		Left,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
	};

	/// <summary>
	/// PosType values index both _screenPosTrans and _touchBlockSpr, so element 0 of each is the
	/// top-left piece and element 3 the bottom-right piece.
	/// </summary>
	enum PosType
	{
		TopLeft = 0,
		TopRight,
		BottomLeft,
		BottomRight,
	}

	static public PanelTutorialDialog Create(GameObject parent)
	{
		// The prefab must carry this component on its root, or GetComponent returns null.
		GameObject obj = NGUITools.AddChild(parent, Resources.Load("2D_WC/Prefab/Tutorial/Panel_Tutorial") as GameObject);
		return obj.GetComponent<PanelTutorialDialog>();
	}

	void Awake()
	{
		_sequenceObject = null;
		_isEventPlaying = false;
		_animationCounter = 0f;
		// Awake hides every overlay part and then deactivates the object, so the panel stays
		// invisible until LoadDramaData activates it again.
		_fadeBG.enabled = false;
		_touchBlock.enabled = false;
		EnableTouchBlocks(false, null, false);
		HideFinger();
		HidePointer();
		// Each cutout piece gets a half-transparent black tint, which dims everything outside the
		// highlighted rectangle.
		foreach (UISlicedSprite sprTouchBlock in _touchBlockSpr)
		{
			sprTouchBlock.color = new Color(0f, 0f, 0f, 0.5f);
		}
		gameObject.SetActive(false);
	}

	void OnEnable()
	{
		// The handler is attached only while enabled and removed in OnDisable, so the inactive
		// panel gets no taps.
		FingerGestures.OnFingerTap += TutorialDialog_OnFingerTap;
	}

	void OnDisable()
	{
		FingerGestures.OnFingerTap -= TutorialDialog_OnFingerTap;
	}

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    public void LoadDramaData(string eventData, string chapterName)
    {
        gameObject.SetActive(true);
        // Chapter names are one-based text, so "1" gives index 0; a non-numeric name makes
        // int.Parse throw a FormatException.
        int chapter = int.Parse(chapterName) - 1;
        DramaWindow.CreateTutorial(eventData, chapter);

        UIRoot uiRoot = GetComponentInParent<UIRoot>();
        if (uiRoot != null)
            _uiRootTransform = uiRoot.transform;

        HidePanel();

        _isEventPlaying = false;
        // From here on the player calls ExecTutorialCommand for each tutorial command, while
        // _isEventPlaying stays false until StartEvent.
        DramaWindow.GetEventPlayer().SetTutorialAction(ExecTutorialCommand);
    }

    public void StartEvent(GameObject seqObj, string spComment = null)
    {
        _sequenceObject = seqObj;
        _isEventPlaying = true;
        SetPlayerName();
        DramaWindow.StartEvent(false, false, true);
    }

	public bool IsTextureReady()
	{
		EventPlayer eventPlayer = DramaWindow.GetEventPlayer();
		return eventPlayer.IsCharaTexReady();
	}

    public bool IsEnd()
    {
        EventPlayer eventPlayer = DramaWindow.GetEventPlayer();
        EventParser.Tutorial_CommandType command = eventPlayer.GetTutorialCommand();
        // A drama that stops on its final HoldDrama command counts as finished, even though the
        // player does not report done.
        if (eventPlayer.IsEndIndex() && command == EventParser.Tutorial_CommandType.HoldDrama)
        {
            return true;
        }
        return eventPlayer.IsDone();
    }

    public void End()
	{
		DramaWindow.Hide();
		gameObject.SetActive(false);
	}

	// パネル非表示
	public void HidePanel()
	{
		// Clears the title banner, the pointer and the fade, and has the player hide its own
		// panels; most guidance commands call this before showing something new.
		_nullInfoTitle.SetActive(false);
		_pointerTrans.gameObject.SetActive(false);
		_fadeBG.enabled = false;

		EventPlayer eventPlayer = DramaWindow.GetEventPlayer();
		eventPlayer.HidePanels();
	}

	public void SetPlayerName()
	{
		EventPlayer eventPlayer = DramaWindow.GetEventPlayer();
		eventPlayer.SetPlayerName();
	}

	public void SetFinger(Vector2 startPos, Vector2 endPos, float duration, PointDir dir = PointDir.TopLeft)
	{
		_objFinger.SetActive(true);

		// Rotates the finger about z. TopLeft is the unrotated pose (0), and Right, for example,
		// turns it by -120 degrees.
		float angle = 0;
		switch (dir)
		{
			case PointDir.Bottom: { angle = 150f; break; }
			case PointDir.BottomRight: { angle = 180f; break; }
			case PointDir.BottomLeft: { angle = 120f; break; }
			case PointDir.Top: { angle = -30f; break; }
			case PointDir.TopRight: { angle = -60f; break; }
			case PointDir.TopLeft: { angle = 0f; break; }
			case PointDir.Right: { angle = -120f; break; }
			case PointDir.Left: { angle = 60f; break; }
		}
		_tweenPosFinger.transform.localRotation = Quaternion.Euler(0, 0, angle);
		_tweenPosFinger.transform.localPosition = startPos;

		// Setting value and from and then calling ResetToBeginning makes the loop restart at
		// startPos instead of continuing an earlier tween.
		_tweenPosFinger.value = startPos;
		_tweenPosFinger.from = startPos;
		_tweenPosFinger.to = endPos;
		_tweenPosFinger.duration = duration;
		_tweenPosFinger.enabled = true;
		_tweenPosFinger.style = UITweener.Style.Loop;
		_tweenPosFinger.ResetToBeginning();
		_tweenPosFinger.Play(true);
	}

	public void HideFinger()
	{
		_objFinger.SetActive(false);
	}

	public void SetLayer(string layerName)
	{
		int layer = LayerMask.NameToLayer(layerName);
		gameObject.SetLayerRecursively(layer);
	}

	public void SetPointer(Vector2 pointTarget, bool globalPosition, PointDir dir, bool bTap = true)
	{
		_pointerTrans.gameObject.SetActive(true);
		_objTap.SetActive(bTap);
		// Only x and y are replaced; the pointer keeps its z in both world and local space.
		if (globalPosition)
		{
			Vector3 pos = _pointerTrans.position;
			pos.x = pointTarget.x;
			pos.y = pointTarget.y;
			_pointerTrans.position = pos;
		}
		else
		{
			Vector3 pos = _pointerTrans.localPosition;
			pos.x = pointTarget.x;
			pos.y = pointTarget.y;
			_pointerTrans.localPosition = pos;
		}

		// Stored for EnableTouchBlocks, so call SetPointer before enabling a cutout or the arrow
		// is offset for the old direction.
		_pointDir = dir;
		_pointerTrans.localScale = Vector3.one;

		// A tap pointer plays the clip for dir from _pointerTapAnimTbl; a plain pointer plays its
		// clip from _pointerAnimTbl.
		if (bTap)
		{
			_objPointerTap.SetActive(true);
			_objPointer.SetActive(false);
			_pointerTapAnim.Play(_pointerTapAnimTbl[(int)dir]);
		}
		else
		{
			_objPointerTap.SetActive(false);
			_objPointer.SetActive(true);
			_pointerAnim.Play(_pointerAnimTbl[(int)dir]);
		}
	}

	public TweenPosition GetPointerParameter()
	{
		return _pointerParameter;
	}

	public void HidePointer()
	{
		_pointerTrans.gameObject.SetActive(false);
	}

	public bool IsPointerActive()
	{
		return _pointerTrans.gameObject.activeSelf;
	}

	public Vector3 GetPointerLocalPosition()
	{
		return _pointerTrans.localPosition;
	}

	public void EnableTouchBlock(bool enable)
	{
		// Recentres the single full-screen block at the origin. Enabling it switches off the four
		// cutout pieces; disabling it also turns off the drama dialog collider.
		EnableTouchBlock(enable, Vector2.zero);
		if (enable)
            EnableTouchBlocks(false, null, false);
		else
            DramaWindow.SetEnablePlayerDialogCollider(false);
	}

	void EnableTouchBlock(bool enable, Vector2 pos)
	{
		_touchBlock.enabled = enable;
		Vector3 newPos = _touchBlock.transform.localPosition;
		newPos.x = pos.x;
		newPos.y = pos.y;
		_touchBlock.transform.localPosition = newPos;
	}

	public void EnableTouchBlocks(bool enable, BoxCollider collider, bool arrowAdjust = true)
	{
		if (enable)
            DramaWindow.SetEnablePlayerDialogCollider(false);

		// The cursor is toggled inside the loop, so it follows enable only when _objTouchBlock has
		// at least one entry.
		for (int i = 0; i < _objTouchBlock.Length; ++i)
		{
			_objTouchBlock[i].SetActive(enable);
			_touchCursor.gameObject.SetActive(enable);
		}

		if (enable)
		{
			// Cutout mode and the full-screen block exclude each other, so the full block is
			// switched off first.
			EnableTouchBlock(false, Vector2.zero);

			// When enable is true, collider must be non-null and _uiRootTransform must be set.
			// These ratios convert collider-local sizes into UI-root units.
			Vector3 lossyScale = collider.transform.lossyScale;
			float scaleWidth = lossyScale.x / _uiRootTransform.localScale.x;
			float scaleHeight = lossyScale.y / _uiRootTransform.localScale.y;

			Vector3 roundedDifference = collider.transform.worldToLocalMatrix * collider.transform.position;

			// Box corners in collider-local units, shifted by the transformed position. Example:
			// center (0,0), size (100,40), zero offset and scale 1 give topLeft (-50,20) and
			// bottomRight (50,-20).
			Vector2 topLeft = new Vector2(collider.center.x - collider.size.x / 2f + roundedDifference.x, collider.center.y + collider.size.y / 2f + roundedDifference.y);
			Vector2 bottomRight = new Vector2(collider.center.x + collider.size.x / 2f + roundedDifference.x, collider.center.y - collider.size.y / 2f + roundedDifference.y);

			topLeft.x *= scaleWidth;
			topLeft.y *= scaleHeight;
			bottomRight.x *= scaleWidth;
			bottomRight.y *= scaleHeight;

			EnableTouchBlock(topLeft, bottomRight);

			// The cursor is 18 units larger than the box in _itemsTrans units: the example box
			// gives a cursor of 118 by 58, centred at (0,0).
			_touchCursor.SetDimensions((int)((bottomRight.x - topLeft.x) / _itemsTrans.localScale.x + 18f), (int)((topLeft.y - bottomRight.y) / _itemsTrans.localScale.y + 18f));
			_touchCursor.transform.localPosition = new Vector3((topLeft.x + bottomRight.x) / (2f * _itemsTrans.localScale.x), (topLeft.y + bottomRight.y) / (2f * _itemsTrans.localScale.y), 0f);

			if (arrowAdjust)
			{
				float width = _touchCursor.width;
				float height = _touchCursor.height;

				Vector3 pointerPos = _touchCursor.transform.localPosition;
				Vector3 pos = pointerPos;
				// Moves the pointer from the cursor centre to the edge opposite the pointing
				// direction. With the 118 by 58 cursor, BottomRight puts it at (-59,29), the
				// top-left corner.
				switch (_pointDir)
				{
					case PointDir.BottomRight: pos.x -= width / 2; pos.y += height / 2; break;
					case PointDir.BottomLeft: pos.x += width / 2; pos.y += height / 2; break;
					case PointDir.Bottom: pos.y += height / 2; break;
					case PointDir.TopRight: pos.x -= width / 2; pos.y -= height / 2; break;
					case PointDir.TopLeft: pos.x += width / 2; pos.y -= height / 2; break;
					case PointDir.Top: pos.y -= height / 2; break;
					case PointDir.Left: pos.x += width / 2; break;
					case PointDir.Right: pos.x -= width / 2; break;
				}

				_pointerTrans.transform.localPosition = pos;
			}
		}
	}

	void EnableTouchBlock(Vector2 topLeft, Vector2 bottomRight)
	{
		// Half the screen size comes from two markers: marker 0's x negated and marker 1's y.
		float halfWidth = _screenPosTrans[0].localPosition.x * -1f;
		float halfHeight = _screenPosTrans[1].localPosition.y;

		// The top-left piece runs from the left edge to the box's left side and from the top down
		// to the box's bottom; the bottom-right piece mirrors it. With halfWidth 480, halfHeight
		// 320 and the example box, both are 430 by 340 before scaling.
		SetTouchBlockDimensions(PosType.TopLeft, halfWidth + topLeft.x, halfHeight - bottomRight.y);
		SetTouchBlockDimensions(PosType.BottomRight, halfWidth - bottomRight.x, halfHeight + topLeft.y);

		// The other two pieces take the remaining screen size. In the example that is 960-430 =
		// 530 wide and 640-340 = 300 high, so the four pieces surround the box.
		int width = (int)(halfWidth * 2f) - _touchBlockSpr[0].width;
		int height = (int)(halfHeight * 2f) - _touchBlockSpr[3].height;
		_touchBlockSpr[1].SetDimensions(width, height);

		width = (int)(halfWidth * 2f) - _touchBlockSpr[3].width;
		height = (int)(halfHeight * 2f) - _touchBlockSpr[0].height;
		_touchBlockSpr[2].SetDimensions(width, height);
	}

	void SetTouchBlockDimensions(PosType type, float width, float height)
	{
		// Divides by the matching marker's x scale and rounds half up: a width of 431 at scale 2
		// gives 216.
		float scale = _screenPosTrans[(int)type].localScale.x;
		_touchBlockSpr[(int)type].SetDimensions((int)((width / scale) + 0.5f), (int)((height / scale) + 0.5f));
	}

	public void EnableFadeBG(bool enable)
	{
		_fadeBG.enabled = enable;
	}

	public int GetTouchBlockDepth()
	{
		return _panelBG.depth;
	}

	public void ResumeTutorialEvent()
	{
        EventPlayer eventPlayer = DramaWindow.GetEventPlayer();
        EventParser.Tutorial_CommandType command = eventPlayer.GetTutorialCommand();
        // Resumes only while the player is held on a HoldDrama command; otherwise nothing happens.
        if (command == EventParser.Tutorial_CommandType.HoldDrama)
        {
            eventPlayer.ResumeTutorialEvent();
        }
    }

	public void SkipEvent()
	{
        EventPlayer eventPlayer = DramaWindow.GetEventPlayer();
        eventPlayer.Skip();
    }

    void Update()
    {
        EventPlayer eventPlayer = DramaWindow.GetEventPlayer();
        if (eventPlayer.IsDone()) return;

        EventParser.Tutorial_CommandType command = eventPlayer.GetTutorialCommand();
        // While a title shows the player waits. Once its animation ends, the banner is hidden and
        // playback resumes.
        if (command == EventParser.Tutorial_CommandType.SetTutorialTitle)
        {
            bool animationIsFinished = false;
            // With timeScale at zero the Animation component does not advance. The clip is instead
            // sampled at the real time elapsed since the title started, and it counts as finished
            // once that time reaches the clip length.
            if (Time.timeScale > 0f)
            {
                animationIsFinished = !_nullInfoTitle.GetComponent<Animation>().isPlaying;
            }
            else
            {
                float already = Time.realtimeSinceStartup - _animationCounter;
                _nullInfoTitle.GetComponent<Animation>().clip.SampleAnimation(_nullInfoTitle, already);
                if (already >= _nullInfoTitle.GetComponent<Animation>().clip.length)
                {
                    animationIsFinished = true;
                }
            }
            if (animationIsFinished)
            {
                _nullInfoTitle.SetActive(false);
                eventPlayer.ResumeTutorialEvent();
            }
        }
    }

    void ExecTutorialCommand(EventParser.EventItem eventItem, EventParser.Tutorial_CommandType command)
    {
        switch (command)
        {
        case EventParser.Tutorial_CommandType.ExecSeqCommand:
            // Forwarded commands pass the event text to the sequence object's method of that name;
            // with DontRequireReceiver, a missing method is ignored.
            if (_sequenceObject != null)
                _sequenceObject.SendMessage("SequenceCommand", eventItem._dialog, SendMessageOptions.DontRequireReceiver);
            break;
        case EventParser.Tutorial_CommandType.SetTutorialTitle:
            HidePanel();
            _txtInfo.text = eventItem._dialog;
            _nullInfoTitle.SetActive(true);
            // With timeScale at zero, the banner is posed at its first frame and the real start
            // time is recorded for Update to continue sampling.
            if (Time.timeScale > 0f)
            {
                _nullInfoTitle.GetComponent<Animation>().Play();
            }
            else
            {
                _nullInfoTitle.GetComponent<Animation>().clip.SampleAnimation(_nullInfoTitle, 0f);
                _animationCounter = Time.realtimeSinceStartup;
            }
            break;
        case EventParser.Tutorial_CommandType.SetPointer:
            HidePanel();
            if (_sequenceObject != null)
                _sequenceObject.SendMessage("SetPointerIcon", eventItem._dialog, SendMessageOptions.DontRequireReceiver);
            break;
        // Same as SetPointer but leaves the current panels visible.
        case EventParser.Tutorial_CommandType.SetPointerNotHidePanel:
            if (_sequenceObject != null)
                _sequenceObject.SendMessage("SetPointerIcon", eventItem._dialog, SendMessageOptions.DontRequireReceiver);
            break;
        case EventParser.Tutorial_CommandType.SetFinger:
            HidePanel();
            if (_sequenceObject != null)
                _sequenceObject.SendMessage("SetFingerIcon", eventItem._dialog, SendMessageOptions.DontRequireReceiver);
            break;
        case EventParser.Tutorial_CommandType.HoldDrama:
            if (_sequenceObject != null)
                _sequenceObject.SendMessage("HoldTutorialDrama", eventItem._dialog, SendMessageOptions.DontRequireReceiver);
            break;
        case EventParser.Tutorial_CommandType.DisableInputExcept:
            if (_sequenceObject != null)
                _sequenceObject.SendMessage("DisableInputExcept", eventItem._dialog, SendMessageOptions.DontRequireReceiver);
            break;
        case EventParser.Tutorial_CommandType.EnableTouchBlock:
            // Only the exact text "true" enables the block; any other text, including "True",
            // disables it.
            switch (eventItem._dialog)
            {
            case "true":
                EnableTouchBlock(true);
                break;
            default:
                EnableTouchBlock(false);
                break;
            }
            break;
        case EventParser.Tutorial_CommandType.EnableFadeBG:
            switch (eventItem._dialog)
            {
            case "true":
                EnableFadeBG(true);
                break;
            default:
                EnableFadeBG(false);
                break;
            }
            break;
        }
    }

	private void TutorialDialog_OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
		EventPlayer eventPlayer = DramaWindow.GetEventPlayer();
		bool eventIsDone = eventPlayer.IsDone();

		// Taps advance the player only between StartEvent and the end of playback, and only while
		// it waits on a WaitOnTap command.
		if (!_isEventPlaying || eventIsDone) return;

		EventParser.Tutorial_CommandType command = eventPlayer.GetTutorialCommand();
		if (command == EventParser.Tutorial_CommandType.WaitOnTap)
		{
			eventPlayer.TutorialTap();
		}
	}
}
