/*
 * Abstract base whose subclasses must each implement a parameterless Clear method.
 */
using UnityEngine;

public abstract class BaseLocalData
{
	public abstract void Clear ();
}
