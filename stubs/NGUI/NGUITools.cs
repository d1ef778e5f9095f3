// Stand-in for the UI library (NGUI): its helper classes NGUITools, NGUIMath and NGUIText.
using System.Text;
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// A new empty object under the parent, on the parent's layer.
	/// </summary>
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		if (parent != null) Attach(go, parent);
		return go;
	}

	/// <summary>
	/// A copy of the prefab under the parent, placed at the parent's origin, on the parent's layer.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		if (go != null && parent != null) Attach(go, parent);
		return go;
	}

	static void Attach(GameObject go, GameObject parent)
	{
		Transform t = go.transform;
		t.SetParent(parent.transform, false);
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	/// <summary>
	/// Takes an object out of its parent at once and destroys it.
	/// </summary>
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		if (obj is Transform) obj = ((Transform)obj).gameObject;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.SetParent(null, true);
		Object.Destroy(obj);
	}

	public static void DestroyChildren(this Transform t)
	{
		for (int i = t.childCount - 1; i >= 0; --i) Destroy(t.GetChild(i).gameObject);
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent) {
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>
	/// Activates or deactivates the object. On activation, children are activated too where none of
	/// them is active yet, down the hierarchy.
	/// </summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		if (!state) {
			go.SetActive(false);
			return;
		}
		go.SetActive(true);
		ActivateChildren(go.transform);
	}

	static void ActivateChildren(Transform t)
	{
		for (int i = 0; i < t.childCount; ++i) {
			if (t.GetChild(i).gameObject.activeSelf) return;
		}
		for (int i = 0; i < t.childCount; ++i) {
			Transform child = t.GetChild(i);
			child.gameObject.SetActive(true);
			ActivateChildren(child);
		}
	}

	/// <summary>
	/// Fits the object's box collider to its widgets.
	/// </summary>
	public static void UpdateWidgetCollider(GameObject go)
	{
		if (go == null) return;
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box == null) return;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform);
		box.center = b.center;
		box.size = new Vector3(b.size.x, b.size.y, 0f);
	}
}

public static class NGUIMath
{
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return CalculateRelativeWidgetBounds(trans, trans);
	}

	/// <summary>
	/// Bounds of the enabled widgets under the content, in the space of relativeTo.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		if (content == null || relativeTo == null) return new Bounds(Vector3.zero, Vector3.zero);
		UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>();
		bool found = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (UIWidget w in widgets) {
			if (!w.enabled) continue;
			foreach (Vector3 corner in w.worldCorners) {
				Vector3 p = relativeTo.InverseTransformPoint(corner);
				if (!found) {
					min = max = p;
					found = true;
				} else {
					min = Vector3.Min(min, p);
					max = Vector3.Max(max, p);
				}
			}
		}
		if (!found) return new Bounds(relativeTo.InverseTransformPoint(content.position), Vector3.zero);
		Bounds b = new Bounds(min, Vector3.zero);
		b.Encapsulate(max);
		return b;
	}

	/// <summary>
	/// Where the pivot lies in a rectangle, from (0,0) at the bottom-left to (1,1) at the top-right.
	/// </summary>
	internal static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		Vector2 v = Vector2.zero;
		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
		return v;
	}

	/// <summary>
	/// The move that brings a rectangle inside an area; a rectangle larger than the area is moved only
	/// as far as needed to cover it.
	/// </summary>
	internal static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
	{
		return new Vector2(Constrain(minRect.x, maxRect.x, minArea.x, maxArea.x), Constrain(minRect.y, maxRect.y, minArea.y, maxArea.y));
	}

	static float Constrain(float min, float max, float areaMin, float areaMax)
	{
		bool larger = max - min > areaMax - areaMin;
		if (larger ? min > areaMin : min < areaMin) return areaMin - min;
		if (larger ? max < areaMax : max > areaMax) return areaMax - max;
		return 0f;
	}
}

/// <summary>
/// Text is measured with a plain rule: each glyph is as wide as the font size, half that for
/// single-byte and half-width characters; colour and style tags in brackets take no room.
/// </summary>
public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified,
	}

	static float GlyphWidth(char c, int size)
	{
		bool half = c < 0x100 || (c >= 0xFF61 && c <= 0xFF9F);
		return half ? size * 0.5f : size;
	}

	/// <summary>
	/// Length of the tag that starts at index i ([rrggbb], [rrggbbaa], [-], [b], [/b], [url=...] ...), or 0.
	/// </summary>
	static int TagLength(string text, int i)
	{
		if (text[i] != '[') return 0;
		int end = text.IndexOf(']', i + 1);
		if (end < 0) return 0;
		string tag = text.Substring(i + 1, end - i - 1);
		if (tag.StartsWith("/")) tag = tag.Substring(1);
		switch (tag) {
		case "-": case "b": case "i": case "u": case "s": case "c": case "sub": case "sup": case "url":
			return end - i + 1;
		}
		if (tag.StartsWith("url=")) return end - i + 1;
		if (tag.Length != 6 && tag.Length != 8) return 0;
		foreach (char c in tag) {
			if (!System.Uri.IsHexDigit(c)) return 0;
		}
		return end - i + 1;
	}

	/// <summary>
	/// The text with line breaks added wherever a line would pass the width.
	/// </summary>
	internal static string WrapText(string text, int width, int size, int spacingX)
	{
		if (string.IsNullOrEmpty(text)) return "";
		StringBuilder sb = new StringBuilder(text.Length + 8);
		float x = 0f;
		for (int i = 0; i < text.Length; ++i) {
			int tag = TagLength(text, i);
			if (tag > 0) {
				sb.Append(text, i, tag);
				i += tag - 1;
				continue;
			}
			char c = text[i];
			if (c == '\n') {
				sb.Append(c);
				x = 0f;
				continue;
			}
			float w = GlyphWidth(c, size) + spacingX;
			if (x > 0f && x + w > width) {
				sb.Append('\n');
				x = 0f;
			}
			sb.Append(c);
			x += w;
		}
		return sb.ToString();
	}

	internal static int LineCount(string text)
	{
		int n = 1;
		foreach (char c in text) {
			if (c == '\n') ++n;
		}
		return n;
	}

	internal static float MaxLineWidth(string text, int size, int spacingX)
	{
		float x = 0f, max = 0f;
		for (int i = 0; i < text.Length; ++i) {
			int tag = TagLength(text, i);
			if (tag > 0) {
				i += tag - 1;
				continue;
			}
			if (text[i] == '\n') {
				x = 0f;
				continue;
			}
			x += GlyphWidth(text[i], size) + spacingX;
			max = Mathf.Max(max, x);
		}
		return max;
	}
}
