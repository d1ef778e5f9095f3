using UnityEngine;

/// <summary>
/// Drives every tween in _twArr as one unit; null arrays and null entries are skipped in each
/// method, so an empty or partly filled list is allowed.
/// </summary>
public class UITweenerGroup : MonoBehaviour {
	
	#region FIELD_STYLE
	[SerializeField] private UITweener[] _twArr;
	#endregion // FIELD_STYLE

	
	#region CONSTRUCT_METHODS
	#endregion // CONSTRUCT_METHODS


	#region OVERRIDE_METHODS 
	#endregion // OVERRIDE_METHODS


	#region PUBLIC_UNITY_METHODS 
	public void Sample( float val ) {
		if( _twArr != null ) {
			foreach( UITweener _tw in _twArr ) {
				if( _tw != null ) {

					// tweenFactor is set before sampling so a later play continues from val
					// instead of jumping back.
					_tw.tweenFactor = val;
					_tw.Sample( val, true );
				} // end of if
			} // end of foreach
		} // end of if
	} // end of Sample( float val ) ,

	// Forcibly sets the values to where they would be at the beginning of the tween.
	public void ResetTween() {
		if( _twArr != null ) {
			foreach( UITweener _tw in _twArr ) {
				if( _tw != null ) {

					_tw.tweenFactor = 0;
					// Unlike Sample, passes false as the second argument, so the reset is not
					// treated as a finished tween.
					_tw.Sample( 0, false );
				} // end of if
			} // end of foreach
		} // end of if
	} // end of ResetTween() ,

	public void PlayForward() {
		if( _twArr != null ) {
			foreach( UITweener _tw in _twArr ) {
				if( _tw != null ) {

					_tw.PlayForward();
				} // end of if
			} // end of foreach
		} // end of if
	}  // end of function PlayForward() ,


	public bool IsDone() {
		if( _twArr != null ) {
			foreach( UITweener _tw in _twArr ) {
				if( _tw != null ) {

					// A tween counts as running while enabled; Stop disables them, so after Stop
					// this returns true.
					if( _tw.enabled == true ) {
						return false;
					} // end of if
				} // end of if
			} // end of foreach
		} // end of if

		// Also true when the array is null or empty.
		return true;
	} // end of function IsDone() ,

	public void PlayReverse() {
		if( _twArr != null ) {
			foreach( UITweener _tw in _twArr ) {
				if( _tw != null ) {

					_tw.PlayReverse();
				} // end of if
			} // end of foreach
		} // end of if
	}  // end of function PlayReverse() ,


	public void Stop() {
		if( _twArr != null ) {
			foreach( UITweener _tw in _twArr ) {
				if( _tw != null ) {

					_tw.enabled = false;
				} // end of if
			} // end of foreach
		} // end of if
	} // end of function Stop () ,
	#endregion // PUBLIC_UNITY_METHODS


	#region PROTECTED_UNITY_METHODS 
	#endregion // PROTECTED_UNITY_METHODS


	#region PRIVATE_METHODS 
	#endregion // PRIVATE_METHODS
} // end of class UITweenerGroup
