/*
 * Overlays a ulong and a double on the same bytes and, once per type, records whether a fixed
 * double stores as an expected bit pattern.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit)]
internal struct DoubleBitLayoutCheck
{
	public static bool DoubleLayoutMatches;

	[FieldOffset(0)]
	private ulong bits;

	[FieldOffset(0)]
	private double value;

	static DoubleBitLayoutCheck()
	{
		DoubleBitLayoutCheck probe = default(DoubleBitLayoutCheck);
		probe.value = 2.5842823409468779E+43;
		DoubleLayoutMatches = probe.bits == 5256416082139472972;
	}
}
