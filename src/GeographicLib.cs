using System.Runtime.InteropServices;

// The geodesy classes that Module1 reaches by byte offset; the layouts are in the comments of
// the members that set them up (Module1.Geodesy.cs).
namespace GeographicLib
{
	[StructLayout(LayoutKind.Sequential, Size = 112)]
	internal struct TransverseMercator
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 64)]
	internal struct PolarStereographic
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 64)]
	internal struct Geodesic
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 328)]
	internal struct GeodesicLine
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 12)]
	internal struct GeographicErr
	{
	}
}
