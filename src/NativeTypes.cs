using System.Runtime.InteropServices;

// The program's own native classes and the C runtime's structures, reached by byte offset.

/// <summary>
/// One trace: the 240-byte header buffer at +8, the raw time at +16, the float samples at +24,
/// the filter band at +32 (high), +40 (low), +48 (taper) with its flag at +56, the sample count at
/// +64, the ownership byte at +68, the FFT tables at +72, +76, +80, the filter buffer at +84 and
/// the count the tables were made for at +88.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 96)]
internal struct CSegyTrace
{
}

/// <summary>
/// The header buffer at +208, the swap byte at +212, bytes per sample at +216, the record size at
/// +220, the trace count at +224, open and ready bytes at +232 and +233, the file stream at +256,
/// the trace count at +448, samples per trace at +452 and the format code at +456.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 464)]
internal struct CSegyFile
{
}

[StructLayout(LayoutKind.Sequential, Size = 616)]
internal struct CSegyFileIn
{
}

[StructLayout(LayoutKind.Sequential, Size = 504)]
internal struct CSegyFileOut
{
}

[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct _iobuf
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct tm
{
	public int tm_sec;

	public int tm_min;

	public int tm_hour;

	public int tm_mday;

	public int tm_mon;

	public int tm_year;

	public int tm_wday;

	public int tm_yday;

	public int tm_isdst;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct gsl_fft_real_wavetable
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct gsl_fft_halfcomplex_wavetable
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct gsl_fft_real_workspace
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct _s__ThrowInfo
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct _EXCEPTION_POINTERS
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct _GUID
{
}

internal enum __enative_startup_state
{
	__uninitialized
}
