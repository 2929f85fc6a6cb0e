using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Writes and reads small SEG-Y files for the tests, independently of the program: a 3200-byte
/// text header, the 400-byte binary header (interval at 3216, samples per trace at 3220, format
/// at 3224), then each trace's 240-byte header (sequence number at 0, samples at 114, interval
/// at 116, X coordinate at 180, here the same as the sequence number) and samples.
/// </summary>
internal static class SegyFiles
{
	private static readonly List<string> Made = new List<string>();

	internal static string TempPath()
	{
		string path = Path.Combine(Path.GetTempPath(), "segy-test-" + Guid.NewGuid().ToString("N") + ".sgy");
		Made.Add(path);
		return path;
	}

	internal static void DeleteAll()
	{
		foreach (string path in Made)
		{
			File.Delete(path);
		}
		Made.Clear();
	}

	internal static string Write(bool bigEndian, short format, short intervalMicroseconds, params float[][] traces)
	{
		string path = TempPath();
		int samples = traces[0].Length;
		List<byte> bytes = new List<byte>(new byte[3600]);
		for (int i = 0; i < 3200; i++)
		{
			bytes[i] = 0x40;
		}
		Put(bytes, 3216, Order(BitConverter.GetBytes(intervalMicroseconds), bigEndian));
		Put(bytes, 3220, Order(BitConverter.GetBytes((short)samples), bigEndian));
		Put(bytes, 3224, Order(BitConverter.GetBytes(format), bigEndian));
		for (int t = 0; t < traces.Length; t++)
		{
			byte[] header = new byte[240];
			Array.Copy(Order(BitConverter.GetBytes(100 + t), bigEndian), 0, header, 0, 4);
			Array.Copy(Order(BitConverter.GetBytes((short)samples), bigEndian), 0, header, 114, 2);
			Array.Copy(Order(BitConverter.GetBytes(intervalMicroseconds), bigEndian), 0, header, 116, 2);
			Array.Copy(Order(BitConverter.GetBytes(100 + t), bigEndian), 0, header, 180, 4);
			bytes.AddRange(header);
			foreach (float value in traces[t])
			{
				bytes.AddRange(Order(Encode(value, format), bigEndian));
			}
		}
		File.WriteAllBytes(path, bytes.ToArray());
		return path;
	}

	/// <summary>
	/// The file's header bytes, and each trace's sequence number and samples.
	/// </summary>
	internal static byte[] Read(string path, bool bigEndian, short format, out List<int> sequence, out List<float[]> traces)
	{
		byte[] bytes = File.ReadAllBytes(path);
		int samples = BitConverter.ToInt16(Order(Slice(bytes, 3220, 2), bigEndian), 0);
		int size = (format == 3) ? 2 : 4;
		sequence = new List<int>();
		traces = new List<float[]>();
		for (int offset = 3600; offset < bytes.Length; offset += 240 + samples * size)
		{
			sequence.Add(BitConverter.ToInt32(Order(Slice(bytes, offset, 4), bigEndian), 0));
			float[] values = new float[samples];
			for (int i = 0; i < samples; i++)
			{
				values[i] = Decode(Order(Slice(bytes, offset + 240 + i * size, size), bigEndian), format);
			}
			traces.Add(values);
		}
		return Slice(bytes, 0, 3600);
	}

	private static void Put(List<byte> bytes, int offset, byte[] value)
	{
		for (int i = 0; i < value.Length; i++)
		{
			bytes[offset + i] = value[i];
		}
	}

	internal static byte[] Slice(byte[] bytes, int offset, int count)
	{
		byte[] slice = new byte[count];
		Array.Copy(bytes, offset, slice, 0, count);
		return slice;
	}

	/// <summary>
	/// Between this (little-endian) machine's order and the file's.
	/// </summary>
	private static byte[] Order(byte[] bytes, bool bigEndian)
	{
		if (bigEndian)
		{
			Array.Reverse(bytes);
		}
		return bytes;
	}

	private static byte[] Encode(float value, short format)
	{
		switch (format)
		{
		case 1:
			return BitConverter.GetBytes(ToIbm(value));
		case 2:
			return BitConverter.GetBytes((int)value);
		case 3:
			return BitConverter.GetBytes((short)value);
		default:
			return BitConverter.GetBytes(value);
		}
	}

	private static float Decode(byte[] bytes, short format)
	{
		switch (format)
		{
		case 1:
			uint word = BitConverter.ToUInt32(bytes, 0);
			double fraction = (word & 0xFFFFFF) / 16777216.0;
			double magnitude = fraction * Math.Pow(16.0, (int)((word >> 24) & 0x7F) - 64);
			return (float)(((word >> 31) != 0) ? -magnitude : magnitude);
		case 2:
			return BitConverter.ToInt32(bytes, 0);
		case 3:
			return BitConverter.ToInt16(bytes, 0);
		default:
			return BitConverter.ToSingle(bytes, 0);
		}
	}

	/// <summary>
	/// sign, 7-bit exponent of 16 biased by 64, 24-bit fraction in [1/16, 1).
	/// </summary>
	internal static uint ToIbm(double value)
	{
		if (value == 0.0)
		{
			return 0u;
		}
		double magnitude = Math.Abs(value);
		int exponent = 64;
		while (magnitude >= 1.0)
		{
			magnitude /= 16.0;
			exponent++;
		}
		while (magnitude < 1.0 / 16.0)
		{
			magnitude *= 16.0;
			exponent--;
		}
		return ((value < 0.0) ? 0x80000000u : 0u) | (uint)exponent << 24 | (uint)(magnitude * 16777216.0);
	}
}
