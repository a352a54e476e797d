using System;

internal sealed class WeakPair
{
	public WeakReference primaryRef;

	public WeakReference secondaryRef;

	public Holder holder;

	public WeakPair()
	{
	}
}
