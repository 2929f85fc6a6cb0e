/*
 * Gives the native string, stream, locale and error objects fixed-size blocks so that Module1 can
 * hold pointers to them and pass them to native routines. Only the sizes carry meaning.
 * Module1.Strings lays its strings out within the 24 bytes of CharString and WideString, and
 * Module1.Segy keeps a NativeFileStream at +256 of each SEG-Y file object, reading and writing
 * through that same address as an InputStream or OutputStream.
 */
using System.Runtime.InteropServices;

// Native classes of the C++ standard library that Module1 reaches by byte offset. Each is an
// opaque block of the size the code touches; the fields are read and written through pointers.
namespace std
{
	/// <summary>
	/// Module1.Strings keeps the first 16 bytes as inline characters or a heap pointer at +0, the
	/// size at +16 and the capacity at +20. That fills 24 bytes. Inline, the capacity is 16 - 1 =
	/// 15 narrow characters plus the terminator.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 24)]
	internal struct CharString
	{
	}

	/// <summary>
	/// Same layout with 2-byte characters: 16 / 2 - 1 = 7 inline characters before GrowStorage
	/// moves them to the heap.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 24)]
	internal struct WideString
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 24)]
	internal struct StringValue
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 24)]
	internal struct StringData
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 24)]
	internal struct WideStringValue
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 24)]
	internal struct WideStringData
	{
	}

	/// <summary>
	/// Size 1 is the least a struct can take; pointers to these blocks carry only an address.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 1)]
	internal struct CharAllocator
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 1)]
	internal struct WideCharAllocator
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 1)]
	internal struct CharAllocatorWrapper
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 1)]
	internal struct WideCharAllocatorWrapper
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct StringIterator
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct StringConstIterator
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 1)]
	internal struct _Iterator_base0
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct _Iterator_base12
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 1)]
	internal struct _Container_base0
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct _Container_base12
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 1)]
	internal struct FillChar
	{
	}

	/// <summary>
	/// Module1 fills one through awi and turns it into a byte offset with ToStreamOffset. This lets
	/// ComputeFrequencyParameters return to a saved position and OpenInput measure the file size.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 24)]
	internal struct StreamPosition
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 56)]
	internal struct StreamBuffer
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 88)]
	internal struct FileBuffer
	{
		/// <summary>
		/// One member, so its value is 0.
		/// </summary>
		internal enum _Initfl
		{
			_Openfl
		}
	}

	[StructLayout(LayoutKind.Sequential, Size = 64)]
	internal struct StringBuffer
	{
	}

	/// <summary>
	/// At +256 in a CSegyFile, 192 bytes end exactly at +448, where the trace count begins.
	/// OpenInput takes a zero 104 bytes into it (+360 of the file object) as a failed open.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 192)]
	internal struct NativeFileStream
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 176)]
	internal struct StringStream
	{
	}

	/// <summary>
	/// The address of the NativeFileStream is used as this, so its first 88 bytes are read through
	/// here.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 88)]
	internal struct InputStream
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 88)]
	internal struct OutputStream
	{
		[StructLayout(LayoutKind.Sequential, Size = 8)]
		internal struct sentry
		{
		}
	}

	[StructLayout(LayoutKind.Sequential, Size = 72)]
	internal struct BasicIos
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 56)]
	internal struct ios_base
	{
		[StructLayout(LayoutKind.Sequential, Size = 20)]
		internal struct failure
		{
		}
	}

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct locale
	{
		[StructLayout(LayoutKind.Sequential, Size = 4)]
		internal struct id
		{
		}

		[StructLayout(LayoutKind.Sequential, Size = 8)]
		internal struct facet
		{
		}

		[StructLayout(LayoutKind.Sequential, Size = 24)]
		internal struct _Locimp
		{
		}
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct codecvt_base
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct CharCodecvt
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct StreamManipulator
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct StreamBufferView
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 12)]
	internal struct exception
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 12)]
	internal struct runtime_error
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 20)]
	internal struct system_error
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 20)]
	internal struct _System_error
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 12)]
	internal struct bad_cast
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct error_code
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct error_condition
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct error_category
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct exception_ptr
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 1)]
	internal struct ValueHolder
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct _Fac_node
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct _Facet_base
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 1)]
	internal struct _Fac_tidy_reg_t
	{
	}
}
