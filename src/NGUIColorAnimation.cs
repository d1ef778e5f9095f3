/*
 * Propagates one colour, or optionally only its alpha, to every NGUI widget below this object.
 * OnEnable walks the hierarchy recursively once to cache the widgets. Update then pushes the
 * colour to any cached widget that no longer matches the colour held at the end of the previous
 * frame.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 子项颜色绑定
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("NGUI/Custom/NullColorAnimation")]
public class NGUIColorAnimation : MonoBehaviour 
{
    public Color color = Color.white;

    /// <summary>
    /// 只继承alpha通道
    /// </summary>
    public bool inheritOnlyAlpha = false;
 
    private Color _lastColor;
    private List <UIWidget> _children;
    private bool _updateColor = false;
 
    void OnEnable()
    {
        _lastColor = this.color;
        _children = null;
        int count = this.transform.childCount;
        
        if (count == 0)
        {
            _updateColor = false;
            // With no direct children there is nothing to drive, so the component turns itself off
            // until it is re-enabled.
            enabled = false;
        }
        else
        {
            _children = new List<UIWidget>();
            for (int i = 0; i < count; i++)
            {
                AddChild(this.transform.GetChild(i));
            }
            _updateColor = true;
            enabled = true;
        }
    }
 
    void Update()
    {
        if (!_updateColor) return;

        if (_children != null)
        {
            foreach (UIWidget child in _children)
            {
                if (inheritOnlyAlpha)
                {
                    if (!_lastColor.a.Equals(child.alpha))
                    {
                        child.alpha = color.a;
                        child.MarkAsChanged();
                    }
                }
                else
                {
                    // Example: color changes from white to red on frame N. The children are still
                    // white and match _lastColor, so they are only rewritten to red on frame N+1.
                    if (!_lastColor.Equals(child.color))
                    {
                        child.color = color;
                        child.MarkAsChanged();
                    }
                }
            }
        }
        _lastColor = color;
    }

    private void AddChild(Transform child)
    {
        // Only descendants are collected, depth-first; the widget on this object itself is never
        // added.
        UIWidget widget = child.GetComponent<UIWidget>();
        if (widget != null)
            _children.Add(widget);

        int childCount = child.childCount;
        for (int i = 0; i < childCount; i++)
        {
            AddChild(child.GetChild(i));
        }
    }
}
