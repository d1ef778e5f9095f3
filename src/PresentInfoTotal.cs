/*
 * Shows a current/max count with a counter suffix; SetTotal(3, 100) shows "3/100件".
 */
using UnityEngine;

public class PresentInfoTotal : BaseObject
{
	private UILabel _labelTotal = null;

	public void SetTotal( int cur, int max ) {
		if( _labelTotal != null ) {
			_labelTotal.text = string.Format( "{0}/{1}件", cur, max );
		}
	}

	private void Awake() {
		_labelTotal = WidgetUtil.FindChildByPath<UILabel>( cachedTransform, "LabelTotal" );
	}
}
