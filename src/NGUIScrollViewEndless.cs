using UnityEngine;

public class NGUIScrollViewEndless : UIScrollView {

	private UIEndlessGrid	_girdEndless;
	private Transform		_trMy;

	// Use this for initialization
	void Start () {
		_girdEndless	= this.GetComponentInChildren<UIEndlessGrid>();
		_trMy			= this.GetComponent<Transform>();
	}

	override public void UpdateScrollbars( bool recalculateBounds )
	{
		if (mPanel == null) return;
		
		// These fields are only set in Start, so an update before Start is skipped.
		if(_girdEndless == null) return;
		if(_trMy == null) return;

		// Calculate the scrollbar values that would happen if unaffected by other panels
		if (horizontalScrollBar != null || verticalScrollBar != null)
		{
			if (recalculateBounds)
			{
				mCalculatedBounds = false;
				mShouldMove = shouldMove;
			}
			
			Bounds b = bounds;
			Vector2 min = b.min;
			Vector2 max = b.max;
			// Horizontal scroll bar
			if (horizontalScrollBar != null && max.x > min.x)
			{
				Vector4 clip = mPanel.finalClipRegion;
				int intViewSize = Mathf.RoundToInt(clip.z);
				// An odd view size is rounded down to even so that half of it is a whole number,
				// e.g. 641 gives 640 and a half of 320.
				if ((intViewSize & 1) != 0) intViewSize -= 1;
				float halfViewSize = intViewSize * 0.5f;
				halfViewSize = Mathf.Round(halfViewSize);
				// Soft clipping shrinks the usable view on each side by the softness.
				if (mPanel.clipping == UIDrawCall.Clipping.SoftClip) halfViewSize -= mPanel.clipSoftness.x;

				// The content size comes from the grid's item count instead of the live bounds, so
				// the scrollbar reflects all items, including those not currently instantiated.
				float contentSize = _girdEndless.itemWidth * _girdEndless.totalElem / _girdEndless.maxElemVer;
				float viewSize = halfViewSize * 2f;
				float contentMin = -halfViewSize;
				float contentMax = -halfViewSize + contentSize;
				float viewMin = clip.x - halfViewSize;
				float viewMax = clip.x + halfViewSize;
				
				// Visible content off the left edge (content is too high up)
				contentMin = viewMin - contentMin;

				// Visible content off the right edge (content is too low)
				contentMax -= viewMax;
			
				// Update the scroll bar
				UpdateScrollbars(horizontalScrollBar, contentMin, contentMax, contentSize, viewSize, false);
			}
			
			// Vertical scroll bar
			if (verticalScrollBar != null && max.y > min.y)
			{
				Vector4 clip = mPanel.finalClipRegion;
				int intViewSize = Mathf.RoundToInt(clip.w);
				if ((intViewSize & 1) != 0) intViewSize -= 1;
				float halfViewSize = intViewSize * 0.5f;
				halfViewSize = Mathf.Round(halfViewSize);
				if (mPanel.clipping == UIDrawCall.Clipping.SoftClip) halfViewSize -= mPanel.clipSoftness.y;

				float contentSize = _girdEndless.itemHeight * _girdEndless.totalElem / _girdEndless.maxElemHol;
				float viewSize = halfViewSize * 2f;
				// Vertical content grows downward from the top edge, so the minimum lies
				// contentSize below halfViewSize.
				float contentMin = halfViewSize - contentSize;
				float contentMax = halfViewSize;
				float viewMin = clip.y - halfViewSize;
				float viewMax = clip.y + halfViewSize;
				
				// Visible content off the bottom edge (content is too high up)
				contentMin = viewMin - contentMin;

				// Visible content off the top edge (content is too low)
				contentMax -= viewMax;

				// Update the scroll bar
				UpdateScrollbars(verticalScrollBar, contentMin, contentMax, contentSize, viewSize, true);
			}
		}
		else if (recalculateBounds)
		{
			mCalculatedBounds = false;
		}
	}
}
