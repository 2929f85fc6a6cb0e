/*
 * Tests native pointer routines in place: IBM floats to IEEE and back, and swapping a trace
 * header's bytes twice.
 */
using Xunit;

public unsafe class ConversionTests
{
	[Fact]
	public void IbmFloatsConvertBothWays()
	{
		uint[] ibm = { 0x41100000u, 0xC276A000u, 0u };
		float[] ieee = new float[3];
		fixed (uint* from = ibm)
		fixed (float* to = ieee)
		{
			// 0x41100000 has exponent 65 and fraction 1/16, so 16 × 1/16 gives 1.0.
			Module1.ibm2ieee(to, from, 3);
			Assert.Equal(new[] { 1.0f, -118.625f, 0.0f }, ieee);
			uint[] back = new uint[3];
			fixed (uint* result = back)
			{
				Module1.ieee2ibm(result, to, 3);
			}
			Assert.Equal(ibm, back);
		}
	}

	[Fact]
	public void SwappingATraceHeaderTwiceRestoresIt()
	{
		CSegyTrace* trace = (CSegyTrace*)Module1.NewZeroed(96u);
		Module1.SetSampleCount(trace, 4);
		byte* header = (byte*)(uint)(*(int*)((long)trace + 8L));
		for (int i = 0; i < 240; i++)
		{
			header[i] = (byte)i;
		}
		Module1.SwapHeaderBytes(trace);
		// Each header field is reversed within its own width: four bytes at 0 and 180, two at 114.
		Assert.Equal(0x00010203, *(int*)header);
		Assert.Equal(0x7273, *(short*)(header + 114));
		Assert.Equal(183, header[180]);
		Module1.SwapHeaderBytes(trace);
		for (int i = 0; i < 240; i++)
		{
			Assert.Equal((byte)i, header[i]);
		}
		Module1.ReleaseBuffers(trace);
		Module1.delete(trace);
	}
}
