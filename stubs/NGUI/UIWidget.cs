// Stand-in for the UI library (NGUI): rects and widgets (UIRect, UIWidget, sprites, textures, labels) kept as plain values.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	GameObject mGo;
	Transform mTrans;

	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	public abstract float alpha { get; set; }

	/// <summary>
	/// Corners in world space: bottom-left, top-left, top-right, bottom-right.
	/// </summary>
	public abstract Vector3[] worldCorners { get; }
}

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public virtual Color color { get { return mColor; } set { mColor = value; } }

	public override float alpha {
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; color = c; }
	}

	public virtual Pivot pivot { get { return mPivot; } set { mPivot = value; } }

	public int depth { get { return mDepth; } set { mDepth = value; } }

	public virtual int width { get { return mWidth; } set { mWidth = Mathf.Max(value, 2); } }

	public virtual int height { get { return mHeight; } set { mHeight = Mathf.Max(value, 2); } }

	public Vector2 localSize { get { return new Vector2(width, height); } }

	/// <summary>
	/// Nothing is drawn, so no widget has a draw call.
	/// </summary>
	public UIDrawCall drawCall { get { return null; } }

	/// <summary>
	/// The widget's rectangle in its own space, placed by its pivot: bottom-left, top-left, top-right,
	/// bottom-right.
	/// </summary>
	Vector3[] localCorners {
		get {
			Vector2 po = NGUIMath.GetPivotOffset(pivot);
			float x0 = -po.x * width;
			float y0 = -po.y * height;
			float x1 = x0 + width;
			float y1 = y0 + height;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	public Vector3 localCenter {
		get {
			Vector3[] c = localCorners;
			return Vector3.Lerp(c[0], c[2], 0.5f);
		}
	}

	public override Vector3[] worldCorners {
		get {
			Vector3[] c = localCorners;
			Transform t = cachedTransform;
			for (int i = 0; i < 4; ++i) c[i] = t.TransformPoint(c[i]);
			return c;
		}
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	/// <summary>
	/// Sizes the widget to its content, where the content knows its size.
	/// </summary>
	public virtual void MakePixelPerfect() { }

	public virtual void MarkAsChanged() { }

	public void Invalidate(bool includeChildren) { }

	public void ParentHasChanged() { }
}

public abstract class UIBasicSprite : UIWidget
{
	public enum Flip
	{
		Nothing,
		Horizontally,
		Vertically,
		Both,
	}

	[SerializeField] protected float mFillAmount = 1f;
	[SerializeField] protected Flip mFlip = Flip.Nothing;

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }

	public Flip flip { get { return mFlip; } set { mFlip = value; } }
}

public class UISprite : UIBasicSprite
{
	UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

/// <summary>
/// The library's older name for a sliced sprite.
/// </summary>
public class UISlicedSprite : UISprite
{
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	[SerializeField] Material mMat;
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture { get { return mTexture != null ? mTexture : (mMat != null ? mMat.mainTexture : null); } set { mTexture = value; } }

	public Material material { get { return mMat; } set { mMat = value; } }

	public Rect uvRect { get { return mRect; } set { mRect = value; } }

	/// <summary>
	/// Keeps the width to height ratio of the texture when resized.
	/// </summary>
	public bool fixedAspect = false;

	public override void MakePixelPerfect()
	{
		Texture tex = mainTexture;
		if (tex == null) return;
		int w = Mathf.RoundToInt(tex.width * mRect.width);
		int h = Mathf.RoundToInt(tex.height * mRect.height);
		SetDimensions(w, h);
	}
}

/// <summary>
/// The text is kept as set. Layout is measured with a plain rule (see NGUIText): a glyph is as wide as
/// the font size, half that for single-byte characters.
/// </summary>
public class UILabel : UIWidget
{
	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;

	public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
	public Color effectColor = Color.black;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
	public int spacingX = 0;
	public int spacingY = 0;

	public string text {
		get { return mText; }
		set {
			mText = value ?? "";
			if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) FitToText();
		}
	}

	public int fontSize { get { return mFontSize; } set { mFontSize = Mathf.Max(value, 1); } }

	public Overflow overflowMethod {
		get { return mOverflow; }
		set { mOverflow = value; FitToText(); }
	}

	/// <summary>
	/// The size the text is shown at: shrunk, when the overflow says so, until the wrapped text fits
	/// the height.
	/// </summary>
	public int finalFontSize {
		get {
			int size = mFontSize;
			if (mOverflow != Overflow.ShrinkContent) return size;
			while (size > 1 && NGUIText.LineCount(NGUIText.WrapText(mText, width, size, spacingX)) * (size + spacingY) > height) --size;
			return size;
		}
	}

	/// <summary>
	/// The text with the line breaks that wrapping to the width adds.
	/// </summary>
	public string processedText {
		get {
			if (mOverflow == Overflow.ResizeFreely) return mText;
			return NGUIText.WrapText(mText, width, finalFontSize, spacingX);
		}
	}

	void FitToText()
	{
		if (mOverflow == Overflow.ResizeFreely) {
			mWidth = Mathf.Max(2, Mathf.CeilToInt(NGUIText.MaxLineWidth(mText, mFontSize, spacingX)));
			mHeight = Mathf.Max(2, NGUIText.LineCount(mText) * (mFontSize + spacingY));
		} else if (mOverflow == Overflow.ResizeHeight) {
			mHeight = Mathf.Max(2, NGUIText.LineCount(NGUIText.WrapText(mText, width, mFontSize, spacingX)) * (mFontSize + spacingY));
		}
	}
}
