/*
 * Draws a character's attack range as a flat marker on the ground and tests whether other
 * characters fall inside such a range. Each instance serves one character and holds at most one
 * marker: a "Range" root object with one instantiated circle or square prefab under it, flattened
 * and scaled on X and Z, and tinted by the owner's side. DispRange and IsRangeIn read the same
 * skillRange fields and apply the same offset and box-edge rules. For shot-target range types,
 * both first move the center onto a found opponent through FindShotTarget. Every display call
 * clears the old marker, which also turns blinking off, so SetBlink only lasts if it is called
 * after the marker is shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharaRange
{
	/// <summary>
	/// Root transform of the current marker. Null means nothing is shown, and every method that
	/// updates a marker checks this first.
	/// </summary>
	private Transform _rangeMarker;
	private bool _blinkRange;
	/// <summary>
	/// Keeps accumulating while blinking and is never reset, so the blink phase carries over from
	/// one marker to the next.
	/// </summary>
	private float _blinkTime;
	public skillRange _skillRange;
	
	private CharaBehavior _myBehavior;
	
	public CharaRange(CharaBehavior parent)
	{
		_myBehavior = parent;
	}
	
	public void DispRangeMarkerCircle(float radius)
	{
		// The marker is placed at the character's world position first. It is then parented to the
		// character so it follows the character, and the parent setter keeps that world position.
		DispRangeMarkerCircle(_myBehavior._transform.position, Vector3.zero, radius);
		// 親は自身
		_rangeMarker.parent = _myBehavior._transform;
	}
	
	public void DispRangeMarkerCircle(Vector3 pos, Vector3 offset, float radius)
	{
		ClearRangeMarker();
		
		GameObject targetCircle = SingletonMonoBehaviour<InterfaceManager>.Instance._objTargetCircle;
		GameObject circle = (GameObject)Object.Instantiate(targetCircle);
		Transform circleTransform = circle.transform;
		
		// Position goes on the root and offset on the child, so UpdatePosition can move the root
		// without losing the offset.
		GameObject obj = new GameObject("Range");
		Transform root = obj.transform;
		root.localPosition = pos;
		
		circleTransform.parent = root;
		float diameter = radius * 2.0f;
		
		circleTransform.localPosition = offset;
		// A Y scale of zero flattens the prefab onto the ground. For example, radius 1.5 gives X
		// and Z scales of 3.
		circleTransform.localScale = new Vector3(diameter, 0.0f, diameter);
		
		Color color = CharaTypeExt.IsPlayer(_myBehavior._type) ? Constants.PlayerRangeColor : Constants.EnemyRangeColor;
		// Renderer.material gives this renderer its own material instance, so the tint affects
		// only this marker.
		circle.GetComponent<Renderer>().material.color = color;
		
		_rangeMarker = root;
	}
	
	public void DispRangeMarkerBox(float rangeX, float rangeZ, bool isFront, bool isShot = false)
	{
		DispRangeMarkerBox(_myBehavior._transform.position, Vector3.zero, rangeX, rangeZ, isFront, isShot);
		// 親は自身
		_rangeMarker.parent = _myBehavior._transform;
	}
	
	private void DispRangeMarkerBox(Vector3 pos, Vector3 offset, float rangeX, float rangeZ, bool isFront, bool isShot = false)
	{
		ClearRangeMarker();
		
		GameObject targetSquare = SingletonMonoBehaviour<InterfaceManager>.Instance._objTargetSquare;
		if(isShot){
			targetSquare = SingletonMonoBehaviour<InterfaceManager>.Instance._objTargetSquareShot;
		}
		GameObject square = (GameObject)Object.Instantiate(targetSquare);
		Transform squareTransform = square.transform;
		
		float startX = 0.0f, endX = 0.0f;
		
		// The box reaches 0.75 past offset.x on its facing side and runs rangeX the other way. For
		// example, with rangeX 4 and offset.x 0, facing front spans -3.25 to 0.75 with center
		// -1.25, and facing back spans -0.75 to 3.25.
		if(isFront){
			endX = offset.x + 0.75f;
			startX = endX - rangeX;
		} else {
			startX = offset.x - 0.75f;
			endX = startX + rangeX;
			if(isShot){
				// The shot prefab is turned about Y when the box runs toward +X.
				squareTransform.Rotate( 0, 180, 0 );
			}
		}
		
		// Z always starts 0.75 behind offset.z and runs rangeZ. For example, rangeZ 2 and offset.z
		// 0 give -0.75 to 1.25, centered at 0.25.
		float startZ = offset.z - 0.75f;
		float endZ = offset.z + rangeZ - 0.75f;
		
		GameObject obj = new GameObject("Range");
		Transform root = obj.transform;
		root.localPosition = pos;
		
		squareTransform.parent = root;
		
		float scaleX = endX - startX;
		float scaleZ = endZ - startZ;
		Vector3 localPos = new Vector3((startX + endX) * 0.5f, 0.0f, (startZ + endZ) * 0.5f);
		
		squareTransform.localPosition = localPos;
		squareTransform.localScale = new Vector3(scaleX, 0.0f, scaleZ);
		
		Color color = CharaTypeExt.IsPlayer(_myBehavior._type) ? Constants.PlayerRangeColor : Constants.EnemyRangeColor;
		square.GetComponent<Renderer>().material.color = color;
		
		_rangeMarker = root;
	}
	
	public void DispRangeMarkerElipse(Vector3 pos, Vector3 offset, float radiusX, float radiusZ, float angle)
	{
		ClearRangeMarker();
		
		GameObject targetCircle = SingletonMonoBehaviour<InterfaceManager>.Instance._objTargetCircle;
		GameObject circle = (GameObject)Object.Instantiate(targetCircle);
		Transform circleTransform = circle.transform;
		
		GameObject obj = new GameObject("Range");
		Transform root = obj.transform;
		root.localPosition = pos;
		
		circleTransform.parent = root;
		
		circleTransform.localPosition = offset;
		// Rotates the ellipse about Y. IsEllipseIn undoes this same rotation before testing.
		circleTransform.localRotation = Quaternion.Euler(new Vector3(0.0f, angle, 0.0f));
		circleTransform.localScale = new Vector3(radiusX * 2, 0.0f, radiusZ * 2);
		
		Color color = CharaTypeExt.IsPlayer(_myBehavior._type) ? Constants.PlayerRangeColor : Constants.EnemyRangeColor;
		circle.GetComponent<Renderer>().material.color = color;
		
		_rangeMarker = root;
	}
	
	public void DispRange(skillRange range, Vector3 pos, bool isForceFront = false, bool setTarget = true)
	{
		// A null range changes nothing, and any current marker stays.
		if(range == null)	return;
		
		bool isFront = _myBehavior._material.IsPlayerDirection();
		if(isForceFront)	isFront = true;
		
		Vector3 offset = Vector3.zero;
		switch(range.type)
		{
			case RangeType.CircleSelf:
			case RangeType.CircleAdjust:
			case RangeType.CircleTarget:
			case RangeType.CircleAdjustEnemyTarget:
			case RangeType.CircleTargetEnemyTarget:
				// When no opponent is found, this returns before any display call, so the previous
				// marker is neither cleared nor replaced.
				if(setTarget && range.type.IsFindShotTarget() && !FindShotTarget(ref pos, range.type)){
					return;
				}
				// offset_x is negated when facing front. An offset_x of 1 therefore shifts the
				// center to -1 when facing front and to +1 when facing back.
				float offsetX = isFront ? -range.offset_x : range.offset_x;
				offset.x += offsetX;
				offset.z += range.offset_y;
				DispRangeMarkerCircle(pos, offset, range.radius);
				break;
			case RangeType.CircleFix:
				offset = new Vector3(range.offset_x, 0, range.offset_y);
				// Fixed types ignore pos and are placed at the world origin plus the offset. They
				// are not parented to the character.
				DispRangeMarkerCircle(Vector3.zero, offset, range.radius);
				break;
			case RangeType.BoxSelf:
			case RangeType.BoxAdjust:
			case RangeType.BoxTarget:
			case RangeType.BoxAdjustEnemyTarget:
			case RangeType.BoxTargetEnemyTarget:
				if(setTarget && range.type.IsFindShotTarget() && !FindShotTarget(ref pos, range.type)){
					return;
				}
				float offsetXB = isFront ? -range.offset_x : range.offset_x;
				offset.x += offsetXB;
				offset.z += range.offset_y;
				// Target-relative boxes always use the shot prefab. BoxFix below uses the plain
				// square and always extends toward +X.
				DispRangeMarkerBox(pos, offset, range.size_x, range.size_y, isFront, true);
				break;
			case RangeType.BoxFix:
				offset = new Vector3(range.offset_x, 0, range.offset_y);
				DispRangeMarkerBox(Vector3.zero, offset, range.size_x, range.size_y, false);
				break;
		}
	}
	
	public bool IsDispRangeMarker()
	{
		return _rangeMarker != null;
	}
	
	public void SetBlink()
	{
		_blinkRange = true;
	}
	
	public void UpdateBlink()
	{
		if(_rangeMarker != null && _blinkRange){
			_blinkTime += PauseManager.GetDeltaTime();
			Color color = CharaTypeExt.IsPlayer(_myBehavior._type) ? Constants.PlayerRangeColor : Constants.EnemyRangeColor;
			// The sine runs at 8π radians per second, so alpha cycles from 0 to 1 every 0.25
			// seconds of paused-aware time.
			color.a = Mathf.Min(Mathf.Sin(_blinkTime * Mathf.PI * 8.0f) * 0.5f + 0.5f, 1.0f);
			
			// Only the first renderer found under the root is recolored.
			Renderer renderer = _rangeMarker.GetComponentInChildren<Renderer>();
			if(renderer != null){
				renderer.material.color = color;
			}
		}
	}
	
	public void UpdatePosition(Vector3 pos)
	{
		if(_rangeMarker != null){
			// Sets the root's world position. For a marker parented to the character, this
			// overrides its follow position.
			_rangeMarker.transform.position = pos;
		}
	}
	
	public void ClearRangeMarker()
	{
		if(_rangeMarker != null){
			Object.Destroy(_rangeMarker.gameObject);
			_rangeMarker = null;
		}
		_blinkRange = false;
	}
	
	public void SetAbilityRange(int layer, Color color)
	{
		if(_rangeMarker != null){
			Renderer renderer = _rangeMarker.GetComponentInChildren<Renderer>();
			if(renderer != null){
				renderer.material.color = color;
			}
			// Moves the whole marker hierarchy to the given layer, not only the renderer.
			_rangeMarker.gameObject.SetLayerRecursively(layer);
		}
	}
	
	public bool IsRangeIn(skillRange range, CharaBehavior target)
	{
		// Uses the character's own position and passes false, so no shot-target lookup happens.
		return IsRangeIn(range, target, _myBehavior._transform.position, false);
	}
	
	public bool IsRangeIn(skillRange range, CharaBehavior target, Vector3 pos, bool isAuto = true)
	{
		// A shooter-move character faces by its side; otherwise facing comes from its material
		// direction. The default isAuto is true, which enables the shot-target lookup.
		bool isFront = _myBehavior.IsShooterMove() ? _myBehavior._type.IsPlayer() : _myBehavior._material.IsPlayerDirection();
		return IsRangeIn(range, target, pos, isFront, isAuto);
	}
	
	public bool IsRangeIn(skillRange range, CharaBehavior target, Vector3 pos, bool isFront, bool setTarget)
	{
		if(range == null || target == null) return false;
		
		// Non-targetable characters are never in range, whatever the shape.
		if(!target.IsTargetable())	return false;
		
		Vector3 targetPos = target._transform.position;
		
		switch(range.type)
		{
			case RangeType.CircleSelf:
			case RangeType.CircleAdjust:
			case RangeType.CircleTarget:
			case RangeType.CircleAdjustEnemyTarget:
			case RangeType.CircleTargetEnemyTarget:
				Vector3 centerPos = pos;
				if(setTarget && range.type.IsFindShotTarget() && !FindShotTarget(ref centerPos, range.type)){
					return false;
				}
				// Uses the same offset rule as DispRange, so a hit matches the drawn circle.
				float offsetX = isFront ? -range.offset_x : range.offset_x;
				centerPos.x += offsetX;
				centerPos.z += range.offset_y;
				if(IsCircleIn(target, centerPos, range.radius)){
					return true;
				}
				break;
			case RangeType.CircleFix:
				Vector3 circleCenter = new Vector3(range.offset_x, 0.0f, range.offset_y);
				if(IsCircleIn(target, circleCenter, range.radius)){
					return true;
				}
				break;
			case RangeType.BoxSelf:
			case RangeType.BoxAdjust:
			case RangeType.BoxTarget:
			case RangeType.BoxAdjustEnemyTarget:
			case RangeType.BoxTargetEnemyTarget:
				Vector3 boxCenter = pos;
				if(setTarget && range.type.IsFindShotTarget() && !FindShotTarget(ref boxCenter, range.type)){
					return false;
				}
				float offsetXB = isFront ? -range.offset_x : range.offset_x;
				boxCenter.x += offsetXB;
				boxCenter.z += range.offset_y;
				
				// The box is padded by the target's bodyRadius on every side, so testing only the
				// target's center point still counts a body that reaches the box along an axis.
				// For example, facing front with boxCenter.x 0, size_x 4 and radius 0.5, X runs
				// from -3.75 to 1.25.
				float radius = target._param.bodyRadius;
				
				float startX = 0.0f, endX = 0.0f;
				
				if(isFront){
					endX = boxCenter.x + 0.75f + radius;
					startX = endX - range.size_x - radius * 2.0f;
				} else {
					startX = boxCenter.x - 0.75f - radius;
					endX = startX + range.size_x + radius * 2.0f;
				}
				
				float startZ = boxCenter.z - 0.75f - radius;
				float endZ = boxCenter.z + range.size_y - 0.75f + radius;
				
				if(startX <= targetPos.x && targetPos.x <= endX && startZ <= targetPos.z && targetPos.z <= endZ){
					return true;
				}
				break;
			case RangeType.BoxFix:
				Vector3 boxCenter2 = new Vector3(range.offset_x, 0.0f, range.offset_y);
				
				float radius2 = target._param.bodyRadius;
				
				// BoxFix always extends toward +X from its offset, matching the drawn BoxFix.
				float startX2 = boxCenter2.x - 0.75f - radius2;
				float endX2 = startX2 + range.size_x + radius2 * 2.0f;
				
				float startZ2 = boxCenter2.z - 0.75f - radius2;
				float endZ2 = boxCenter2.z + range.size_y - 0.75f + radius2;
				
				if(startX2 <= targetPos.x && targetPos.x <= endX2 && startZ2 <= targetPos.z && targetPos.z <= endZ2){
					return true;
				}
				break;
		}
		return false;
	}
	
	/// <summary>
	/// Asks CharacterManager for opposing characters around center. For enemy-target types, the
	/// current _enemyTarget wins if it is in the results; otherwise the first result is used.
	/// Center becomes that character's position, with z pinned to 3 for adjust types. When nothing
	/// is found, it returns false and center is unchanged.
	/// </summary>
	private bool FindShotTarget(ref Vector3 center, RangeType type)
	{
		CharaBehavior nearChara = null;
		List<BattleUtil.Pair<CharaBehavior, float>> results = SingletonMonoBehaviour<CharacterManager>.Instance.FindShot(_myBehavior, _myBehavior._type.GetOpposition(), center, 0);
		
		if(type.IsEnemyTarget() && _myBehavior._enemyTarget != null){
			for(int i = 0; i < results.Count; i++){
				if(results[i].Chara == _myBehavior._enemyTarget){
					nearChara = _myBehavior._enemyTarget;
					break;
				}
			}
		}
		
		if(nearChara == null && results.Count > 0){
			nearChara = results[0].Chara;
		}
		
		if(nearChara != null){
			center = nearChara._transform.position;
			if(type.IsAdjust()){
				center.z = 3.0f;
			}
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// len is the distance from the center to the edge of the target's body, and 0 on a miss. For
	/// example, radius 2, bodyRadius 0.5 and distance 2 is a hit, because 2 &lt; 2.5, with len 1.5.
	/// </summary>
	public bool IsCircleIn(CharaBehavior dst, float radius, out float len)
	{
		return IsCircleIn(dst, _myBehavior._transform.position, radius, out len);
	}
	
	public bool IsCircleIn(CharaBehavior dst, Vector3 pos, float radius, out float len)
	{
		if(!dst.IsTargetable()){
			len = 0.0f;
			return false;
		}
		
		if(radius <= 0.0f){
			len = 0.0f;
			return false;
		}
		
		Vector3 diff = dst._transform.position - pos;
		// Height is ignored, so only the ground-plane distance counts.
		diff.y = 0;
		
		float length = radius + dst._param.bodyRadius;
		// The comparison is strict, so a body exactly touching the circle counts as outside.
		if(diff.sqrMagnitude < length*length){
			len = diff.magnitude - dst._param.bodyRadius;
			return true;
		}
		
		len = 0f;
		return false;
	}
	
	public bool IsCircleIn(CharaBehavior dst, float radius)
	{
		return IsCircleIn(dst, _myBehavior._transform.position, radius);
	}
	
	public bool IsCircleIn(CharaBehavior dst, Vector3 pos, float radius)
	{
		if(!dst.IsTargetable()){
			return false;
		}
		
		if(radius <= 0.0f){
			return false;
		}
		
		Vector3 diff = dst._transform.position - pos;
		diff.y = 0;
		
		float length = radius + dst._param.bodyRadius;
		return diff.sqrMagnitude < length*length;
	}
	
	public bool IsEllipseIn(CharaBehavior dst, float radius, float elipseRate, float angle)
	{
		// elipseRate is passed straight through as the Z radius.
		return IsEllipseIn(dst, _myBehavior._transform.position, radius, elipseRate, angle);
	}
	
	public bool IsEllipseIn(CharaBehavior dst, Vector3 pos, float radiusX, float radiusZ, float angle)
	{
		if(!dst.IsTargetable()){
			return false;
		}
		
		if(radiusX <= 0.0f || radiusZ <= 0.0f){
			return false;
		}
		
		// Both radii are padded by bodyRadius. The offset is rotated by -angle into the ellipse's
		// frame, and the Z axis is scaled by radiusX/radiusZ, which turns the ellipse into a
		// circle of radiusX. For example, with radiusX 2, radiusZ 1, angle 0, no body radius and
		// diff (0, 0, 0.9): y = 1.8, and 3.24 < 4 is a hit.
		float Phi = -angle * Mathf.Deg2Rad;
		radiusX += dst._param.bodyRadius;
		radiusZ += dst._param.bodyRadius;
		
		Vector3 diff = dst._transform.position - pos;
		float x = diff.x*Mathf.Cos(Phi) + diff.z*Mathf.Sin(Phi);
		float y = (radiusX/radiusZ)*(diff.x*(-Mathf.Sin(Phi)) + diff.z*Mathf.Cos(Phi));
		return (x*x + y*y < radiusX*radiusX);
	}
}
