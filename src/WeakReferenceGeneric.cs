/*
 * Wraps WeakReference with a Target typed as T, casting the stored object on each read.
 */
using System;

public class WeakReferenceGeneric<T> : WeakReference
{
	public WeakReferenceGeneric(T target) : base(target){}
	public WeakReferenceGeneric(T target, bool trackResurrection) : base(target, trackResurrection) {}

    public T Target
    {
        get
        {
			// Once the target is collected, base.Target is null, and casting null to a value type
			// T throws.
			return (T)base.Target;
        }
        set
        {
			base.Target = value;
        }
    }
}
