/*
 * Adds or clears NGUI event delegates on a GameObject's UIEventTrigger for click, press, release
 * and drag-out. Each call activates an inactive object for a moment, edits the chosen delegate
 * list, then makes it inactive again, so hidden UI can be wired up. The object must already carry
 * a UIEventTrigger; otherwise GetComponent returns null and the list access throws.
 */
using UnityEngine;


public class RegisterEventTrigger
{
    /// <summary>
    /// Only Click, Press, Release and DragOut have cases in SetEvent and ClearEvent; the other
    /// values match no case and change nothing.
    /// </summary>
    enum EventType
    {
        Click,
        Press,
        Release,
        DragOut,
        DragStart,
        DragEnd,
        DragOver,
        Drag,
        HoverOver,
        HoverOut,
        Select,
        Deselect,
        DoubleClick,
    }

    /// <summary>
    /// Clearing first leaves only the given delegate in onClick, so repeated setup does not stack
    /// handlers, whereas SetClick alone appends to whatever is already there.
    /// </summary>
    public static void ClearAndSetClick(GameObject obj, EventDelegate evDelegate)
    {
        ClearEvent(EventType.Click, obj);
        SetEvent(EventType.Click, obj, evDelegate);
    }

    public static void ClearClick(GameObject obj)
    {
        ClearEvent(EventType.Click, obj);
    }

    public static void SetClick(GameObject obj, EventDelegate evDelegate)
    {
        SetEvent(EventType.Click, obj, evDelegate);
    }

    public static void SetPress(GameObject obj, EventDelegate evDelegate)
    {
        SetEvent(EventType.Press, obj, evDelegate);
    }

    public static void SetRelease(GameObject obj, EventDelegate evDelegate)
    {
        SetEvent(EventType.Release, obj, evDelegate);
    }

    public static void SetDragOut(GameObject obj, EventDelegate evDelegate)
    {
        SetEvent(EventType.DragOut, obj, evDelegate);
    }

    private static void SetEvent(EventType type, GameObject obj, EventDelegate evDelegate)
    {
        // activeSelf is saved rather than activeInHierarchy, so only the object's own flag is
        // toggled and restored; an inactive parent still keeps it hidden.
        bool objActive = obj.activeSelf;
        // Activating can run Awake and OnEnable on the object's components before the delegate is
        // added.
        if (!objActive) obj.SetActive(true);

        UIEventTrigger trigger = obj.GetComponent<UIEventTrigger>();

        switch (type)
        {
            case EventType.Click:
                {
                    trigger.onClick.Add(evDelegate);
                }
                break;
            case EventType.Press:
                {
                    trigger.onPress.Add(evDelegate);
                }
                break;
            case EventType.Release:
                {
                    trigger.onRelease.Add(evDelegate);
                }
                break;
            case EventType.DragOut:
                {
                    trigger.onDragOut.Add(evDelegate);
                }
                break;
        }
        // Restores the original inactive state, which also fires OnDisable on its components.
        if (!objActive) obj.SetActive(false);
    }

    private static void ClearEvent(EventType type, GameObject obj)
    {
        bool objActive = obj.activeSelf;
        if (!objActive) obj.SetActive(true);

        UIEventTrigger trigger = obj.GetComponent<UIEventTrigger>();

        switch (type)
        {
            case EventType.Click:
                {
                    trigger.onClick.Clear();
                }
                break;
            case EventType.Press:
                {
                    trigger.onPress.Clear();
                }
                break;
            case EventType.Release:
                {
                    trigger.onRelease.Clear();
                }
                break;
            case EventType.DragOut:
                {
                    trigger.onDragOut.Clear();
                }
                break;
        }
        if (!objActive) obj.SetActive(false);
    }
}
