using System;
using System.Runtime.InteropServices;
using std;

internal unsafe partial class Module1
{
	/// <summary>
	/// Storage of a narrow (charSize 1) or wide (charSize 2) string: inline in its first 16 bytes
	/// while the capacity at +20 is below 16 / charSize, else through the pointer held there.
	/// </summary>
	internal static byte* GetStorage(void* self, uint charSize)
	{
		if ((uint)(*(int*)((long)self + 20L)) >= 16u / charSize)
		{
			return (byte*)(*(int*)self);
		}
		return (byte*)self;
	}

	/// <summary>
	/// Stores the size at +16 and writes the terminator after it.
	/// </summary>
	internal static void SetStorageSize(void* self, uint size, uint charSize)
	{
		*(int*)((long)self + 16L) = (int)size;
		byte* terminator = GetStorage(self, charSize) + size * charSize;
		for (uint i = 0u; i < charSize; i++)
		{
			terminator[i] = 0;
		}
	}

	/// <summary>
	/// Returns to the inline state. When built, a heap buffer's first newsize characters are
	/// copied inline and the buffer freed; the size becomes newsize.
	/// </summary>
	internal static void TidyStorage(void* self, [MarshalAs(UnmanagedType.U1)] bool built, uint newsize, uint charSize)
	{
		if (built && (uint)(*(int*)((long)self + 20L)) >= 16u / charSize)
		{
			byte* heap = (byte*)(*(int*)self);
			if (newsize != 0)
			{
				memmove(self, heap, newsize * charSize);
			}
			delete(heap);
		}
		*(int*)((long)self + 20L) = (int)(16u / charSize - 1);
		SetStorageSize(self, newsize, charSize);
	}

	/// <summary>
	/// Makes room for newsize characters, keeping the current ones, and tells whether anything is
	/// to be written. A new buffer rounds the request up to a multiple of 16 less one, and at
	/// least half again the old capacity.
	/// </summary>
	internal static bool GrowStorage(void* self, uint newsize, uint charSize)
	{
		uint maximum = (charSize == 1u) ? 4294967294u : 2147483646u;
		if (newsize > maximum)
		{
			throw new ArgumentOutOfRangeException("newsize", "string too long");
		}
		uint capacity = (uint)(*(int*)((long)self + 20L));
		if (capacity < newsize)
		{
			uint size = (uint)(*(int*)((long)self + 16L));
			uint newCapacity = newsize | 15u;
			if (newCapacity > maximum)
			{
				newCapacity = newsize;
			}
			else if (capacity / 2u > newCapacity / 3u && capacity <= maximum - capacity / 2u)
			{
				newCapacity = capacity + capacity / 2u;
			}
			byte* buffer = (byte*)@new((newCapacity + 1u) * charSize);
			if (buffer == null)
			{
				awo();
				return false;
			}
			if (size != 0)
			{
				memmove(buffer, GetStorage(self, charSize), size * charSize);
			}
			TidyStorage(self, true, 0u, charSize);
			*(int*)self = (int)buffer;
			*(int*)((long)self + 20L) = (int)newCapacity;
			SetStorageSize(self, size, charSize);
		}
		else if (newsize == 0)
		{
			SetStorageSize(self, 0u, charSize);
		}
		return newsize != 0;
	}

	internal static void TidyString(CharString* self, [MarshalAs(UnmanagedType.U1)] bool built, uint newsize)
	{
		TidyStorage(self, built, newsize, 1u);
	}

	internal static void TidyWideString(WideString* self, [MarshalAs(UnmanagedType.U1)] bool built, uint newsize)
	{
		TidyStorage(self, built, newsize, 2u);
	}

	/// <summary>
	/// A source inside this string is taken as the substring it is.
	/// </summary>
	internal static CharString* Assign(CharString* self, sbyte* _Ptr, uint _Count)
	{
		if (IsInside(self, _Ptr))
		{
			return Assign(self, self, (uint)(_Ptr - (sbyte*)GetStorage(self, 1u)), _Count);
		}
		if (GrowStorage(self, _Count, 1u))
		{
			CopyChars((sbyte*)GetStorage(self, 1u), _Ptr, _Count);
			SetStorageSize(self, _Count, 1u);
		}
		return self;
	}

	internal static CharString* Assign(CharString* self, CharString* _Right, uint _Roff, uint _Count)
	{
		AssignStorage(self, _Right, _Roff, _Count, 1u);
		return self;
	}

	internal static WideString* AssignWide(WideString* self, WideString* _Right, uint _Roff, uint _Count)
	{
		AssignStorage(self, _Right, _Roff, _Count, 2u);
		return self;
	}

	/// <summary>
	/// Assigns at most count characters of right from roff on; assigning from itself keeps that
	/// substring in place.
	/// </summary>
	internal static void AssignStorage(void* self, void* right, uint roff, uint count, uint charSize)
	{
		uint rightSize = (uint)(*(int*)((long)right + 16L));
		if (rightSize < roff)
		{
			throw new ArgumentOutOfRangeException("_Roff", "invalid string position");
		}
		uint number = Math.Min(count, rightSize - roff);
		if (self == right)
		{
			byte* first = GetStorage(self, charSize);
			memmove(first, first + roff * charSize, number * charSize);
			SetStorageSize(self, number, charSize);
		}
		else if (GrowStorage(self, number, charSize))
		{
			memmove(GetStorage(self, charSize), GetStorage(right, charSize) + roff * charSize, number * charSize);
			SetStorageSize(self, number, charSize);
		}
	}

	internal static CharString* Assign(CharString* self, uint _Count, sbyte _Ch)
	{
		if (GrowStorage(self, _Count, 1u))
		{
			sbyte* first = (sbyte*)GetStorage(self, 1u);
			for (uint i = 0u; i < _Count; i++)
			{
				first[i] = _Ch;
			}
			SetStorageSize(self, _Count, 1u);
		}
		return self;
	}

	/// <summary>
	/// A source inside this string is inserted as the substring it is.
	/// </summary>
	internal static CharString* Insert(CharString* self, uint _Off, sbyte* _Ptr, uint _Count)
	{
		if (IsInside(self, _Ptr))
		{
			return Insert(self, _Off, self, (uint)(_Ptr - (sbyte*)GetStorage(self, 1u)), _Count);
		}
		uint size = GetStringSize(self);
		if (size < _Off)
		{
			throw new ArgumentOutOfRangeException("_Off", "invalid string position");
		}
		if (_Count != 0 && GrowStorage(self, size + _Count, 1u))
		{
			sbyte* first = (sbyte*)GetStorage(self, 1u);
			CopyChars(first + _Off + _Count, first + _Off, size - _Off);
			CopyChars(first + _Off, _Ptr, _Count);
			SetStorageSize(self, size + _Count, 1u);
		}
		return self;
	}

	/// <summary>
	/// Inserting from itself copies the source as it stood before the characters at _Off moved up:
	/// the part before _Off from where it was, the rest from its new place.
	/// </summary>
	internal static CharString* Insert(CharString* self, uint _Off, CharString* _Right, uint _Roff, uint _Count)
	{
		uint size = GetStringSize(self);
		uint rightSize = GetStringSize(_Right);
		if (size < _Off || rightSize < _Roff)
		{
			throw new ArgumentOutOfRangeException("_Off", "invalid string position");
		}
		uint number = Math.Min(_Count, rightSize - _Roff);
		if (number != 0 && GrowStorage(self, size + number, 1u))
		{
			sbyte* first = (sbyte*)GetStorage(self, 1u);
			CopyChars(first + _Off + number, first + _Off, size - _Off);
			if (self == _Right)
			{
				uint before = (_Roff < _Off) ? Math.Min(number, _Off - _Roff) : 0u;
				CopyChars(first + _Off, first + _Roff, before);
				CopyChars(first + _Off + before, first + Math.Max(_Roff, _Off) + number, number - before);
			}
			else
			{
				CopyChars(first + _Off, (sbyte*)GetStorage(_Right, 1u) + _Roff, number);
			}
			SetStorageSize(self, size + number, 1u);
		}
		return self;
	}
}
