/*
 * Extension methods that replace one component of a Transform's world position, local position or
 * local scale while keeping the other two, plus one that resets the local position, rotation and
 * scale.
 */
using UnityEngine;

public static class TransformExtension
{

	//
	// Position
	//

	public static void SetPositionX( this Transform self, float x )
	{
		// Transform.position returns a Vector3 copy, so a field cannot be assigned in place; the
		// whole vector is rebuilt from the current values and written back.
		Vector3 pos = new Vector3( x, self.position.y, self.position.z );
		self.position = pos;
	}

	public static void SetPositionY( this Transform self, float y )
	{
		Vector3 pos = new Vector3( self.position.x, y, self.position.z );
		self.position = pos;
	}

	public static void SetPositionZ( this Transform self, float z )
	{
		Vector3 pos = new Vector3( self.position.x, self.position.y, z );
		self.position = pos;
	}

	//
	// LocalPosition
	//

	public static void SetLocalPositionX( this Transform self, float x )
	{
		// The local variants work in parent space; on a root Transform they give the same result
		// as the world setters.
		Vector3 pos = new Vector3( x, self.localPosition.y, self.localPosition.z );
		self.localPosition = pos;
	}

	public static void SetLocalPositionY( this Transform self, float y )
	{
		Vector3 pos = new Vector3( self.localPosition.x, y, self.localPosition.z );
		self.localPosition = pos;
	}

	public static void SetLocalPositionZ( this Transform self, float z )
	{
		Vector3 pos = new Vector3( self.localPosition.x, self.localPosition.y, z );
		self.localPosition = pos;
	}

	//
	// LocalScale
	//

	public static void SetLocalScaleX( this Transform self, float x )
	{
		// Only local scale is offered, because Transform's world scale, lossyScale, is read-only.
		Vector3 scale = new Vector3( x, self.localScale.y, self.localScale.z );
		self.localScale = scale;
	}

	public static void SetLocalScaleY( this Transform self, float y )
	{
		Vector3 scale = new Vector3( self.localScale.x, y, self.localScale.z );
		self.localScale = scale;
	}

	public static void SetLocalScaleZ( this Transform self, float z )
	{
		Vector3 scale = new Vector3( self.localScale.x, self.localScale.y, z );
		self.localScale = scale;
	}


	//
	// Clear Transform parameters.
	//
	public static void Identity( this Transform self )
	{
		// This is the same reset InstantiateChild applies to a new clone: parent origin, no
		// rotation, unit scale.
		self.localPosition = Vector3.zero;
		self.localRotation = Quaternion.identity;
		self.localScale = Vector3.one;
	}
}
