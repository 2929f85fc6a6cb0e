using System;
using std;

internal unsafe partial class Module1
{
	/// <summary>
	/// A zeroed block from @new, so it lies where the 32-bit pointer fields can hold it.
	/// </summary>
	internal static void* NewZeroed(uint size)
	{
		byte* block = (byte*)@new(size);
		for (uint i = 0u; i < size; i++)
		{
			block[i] = 0;
		}
		return block;
	}

	/// <summary>
	/// The 240-byte header at +8 and room for the sample count at +64 of floats at +24, both owned
	/// (+68) until ReleaseBuffers.
	/// </summary>
	internal static void AllocateBuffers(CSegyTrace* self)
	{
		*(int*)((long)self + 8L) = (int)@new(240u);
		*(int*)((long)self + 24L) = (int)@new((uint)(*(int*)((long)self + 64L) * 4));
		*(sbyte*)((long)self + 68L) = 1;
	}

	/// <summary>
	/// Year, day of year, hour, minute and second go to trace header bytes 157-166.
	/// </summary>
	internal static void SetTimestamp(CSegyTrace* self, tm* time)
	{
		short* fields = (short*)(*(int*)((long)self + 8L) + 156L);
		fields[0] = (short)(time->tm_year + 1900);
		fields[1] = (short)(time->tm_yday + 1);
		fields[2] = (short)time->tm_hour;
		fields[3] = (short)time->tm_min;
		fields[4] = (short)time->tm_sec;
	}

	/// <summary>
	/// Makes the FFT tables (+72 real, +76 half-complex, +80 workspace) for the sample count, once
	/// per count (+88), and fills the response at +84: one gain per half-complex slot, slot j
	/// holding frequency index (j + 1) / 2 at 1 / (n dt) Hz apart, dt being the trace header's
	/// interval (bytes 117-118, in microseconds). The gain is 1 inside the band from the low
	/// frequency (+40) to the high (+32) and 0 outside, rising and falling along half a cosine
	/// over the taper width (+48) just inside each edge.
	/// </summary>
	internal static void DesignFilter(CSegyTrace* self)
	{
		uint n = (uint)(*(int*)((long)self + 64L));
		if ((uint)(*(int*)((long)self + 88L)) != n || *(int*)((long)self + 72L) == 0)
		{
			if (*(int*)((long)self + 72L) != 0)
			{
				gsl_fft_real_wavetable_free((gsl_fft_real_wavetable*)(uint)(*(int*)((long)self + 72L)));
				gsl_fft_halfcomplex_wavetable_free((gsl_fft_halfcomplex_wavetable*)(uint)(*(int*)((long)self + 76L)));
				gsl_fft_real_workspace_free((gsl_fft_real_workspace*)(uint)(*(int*)((long)self + 80L)));
			}
			uint response = (uint)(*(int*)((long)self + 84L));
			if (response != 0)
			{
				awj((void*)response);
			}
			*(int*)((long)self + 72L) = (int)gsl_fft_real_wavetable_alloc(n);
			*(int*)((long)self + 76L) = (int)gsl_fft_halfcomplex_wavetable_alloc(n);
			*(int*)((long)self + 80L) = (int)gsl_fft_real_workspace_alloc(n);
			*(int*)((long)self + 84L) = (int)@new(n * 8u);
			*(int*)((long)self + 88L) = (int)n;
		}
		double interval = *(ushort*)(*(int*)((long)self + 8L) + 116L) * 1E-06;
		double low = *(double*)((long)self + 40L);
		double high = *(double*)((long)self + 32L);
		double taper = *(double*)((long)self + 48L);
		double* gain = (double*)(uint)(*(int*)((long)self + 84L));
		for (uint j = 0u; j < n; j++)
		{
			double frequency = (j + 1u) / 2u / (n * interval);
			double value = 0.0;
			if (frequency >= low && frequency <= high)
			{
				value = 1.0;
				if (frequency < low + taper)
				{
					value = (1.0 - Math.Cos(Math.PI * (frequency - low) / taper)) * 0.5;
				}
				if (frequency > high - taper)
				{
					value *= (1.0 - Math.Cos(Math.PI * (high - frequency) / taper)) * 0.5;
				}
			}
			gain[j] = value;
		}
	}

	/// <summary>
	/// Filters the samples at +24 by the response DesignFilter made: forward transform, one gain
	/// per slot, inverse transform (which divides by n).
	/// </summary>
	internal static void ApplyFilter(CSegyTrace* self)
	{
		int n = *(int*)((long)self + 64L);
		float* samples = (float*)(uint)(*(int*)((long)self + 24L));
		double* gain = (double*)(uint)(*(int*)((long)self + 84L));
		double[] data = new double[n];
		fixed (double* values = data)
		{
			for (int i = 0; i < n; i++)
			{
				values[i] = samples[i];
			}
			gsl_fft_real_transform(values, 1u, (uint)n, (gsl_fft_real_wavetable*)(uint)(*(int*)((long)self + 72L)), (gsl_fft_real_workspace*)(uint)(*(int*)((long)self + 80L)));
			for (int i = 0; i < n; i++)
			{
				values[i] *= gain[i];
			}
			gsl_fft_halfcomplex_inverse(values, 1u, (uint)n, (gsl_fft_halfcomplex_wavetable*)(uint)(*(int*)((long)self + 76L)), (gsl_fft_real_workspace*)(uint)(*(int*)((long)self + 80L)));
			for (int i = 0; i < n; i++)
			{
				samples[i] = (float)values[i];
			}
		}
	}

	/// <summary>
	/// Reads a whole trace: ReadTrace positions, reads the header and counts, then the samples it
	/// stepped over are read back and converted by the format code at +456 (1 IBM float, 2 int32,
	/// 3 int16, otherwise IEEE float) in the file's byte order (+212) to floats at +24. They are
	/// then scaled when +500 is set and band-passed when +512 is set.
	/// </summary>
	internal static void ReadTraceCore(CSegyFileIn* self, CSegyTrace* segy, int TraceNumber)
	{
		int samples = GetSamplesPerTrace((CSegyFile*)self);
		if (GetSampleCount(segy) != (uint)samples || *(int*)((long)segy + 8L) == 0)
		{
			SetSampleCount(segy, samples);
		}
		ReadTrace(self, segy, TraceNumber);
		InputStream* stream = (InputStream*)((long)self + 256L);
		uint bytes = (uint)(*(int*)((long)self + 220L) - 240);
		awh(stream, -(long)bytes, 1);
		float* values = (float*)(uint)(*(int*)((long)segy + 24L));
		awz(stream, (sbyte*)values, bytes);
		if (*(sbyte*)((long)self + 212L) != 0)
		{
			if (*(int*)((long)self + 216L) == 2)
			{
				SwapArray((short*)values, samples);
			}
			else
			{
				SwapArray((int*)values, samples);
			}
		}
		switch (GetDataFormatCode((CSegyFile*)self))
		{
		case 1:
			ibm2ieee(values, values, samples);
			break;
		case 2:
			for (int i = 0; i < samples; i++)
			{
				values[i] = ((int*)values)[i];
			}
			break;
		case 3:
			// Each float lies at or after its int16, so widening from the end reads every value
			// before it is overwritten.
			for (int i = samples - 1; i >= 0; i--)
			{
				values[i] = ((short*)values)[i];
			}
			break;
		}
		if (*(sbyte*)((long)self + 500L) != 0)
		{
			float factor = (float)(*(double*)((long)self + 504L));
			for (int i = 0; i < samples; i++)
			{
				values[i] *= factor;
			}
		}
		if (*(sbyte*)((long)self + 512L) != 0)
		{
			SetFilterBand(segy, *(double*)((long)self + 600L), *(double*)((long)self + 592L), *(double*)((long)self + 608L));
			ApplyFilter(segy);
		}
	}

	/// <summary>
	/// Sample interval (+464, s, binary header bytes 3217-3218), Nyquist (+488), the low (+480) and
	/// high (+472) frequency of the data as read (the filter band, or 1 / trace length and
	/// Nyquist), and the minimum (+560), maximum (+568), mean (+576) and standard deviation (+584)
	/// of every sample of every trace as GetTrace reads it. The reading position and trace counter
	/// are restored afterwards.
	/// </summary>
	internal static void ComputeFrequencyParameters(CSegyFileIn* self)
	{
		int samples = GetSamplesPerTrace((CSegyFile*)self);
		double interval = *(ushort*)(*(int*)((long)self + 208L) + 3216L) * 1E-06;
		*(double*)((long)self + 464L) = interval;
		*(double*)((long)self + 488L) = 1.0 / (2.0 * interval);
		if (*(sbyte*)((long)self + 512L) != 0)
		{
			*(double*)((long)self + 480L) = *(double*)((long)self + 600L);
			*(double*)((long)self + 472L) = *(double*)((long)self + 592L);
		}
		else
		{
			*(double*)((long)self + 480L) = 1.0 / (samples * interval);
			*(double*)((long)self + 472L) = *(double*)((long)self + 488L);
		}
		InputStream* stream = (InputStream*)((long)self + 256L);
		StreamPosition position;
		awi(stream, &position);
		int counter = *(int*)((long)self + 496L);
		CSegyTrace* trace = (CSegyTrace*)NewZeroed(96u);
		double minimum = 0.0;
		double maximum = 0.0;
		double sum = 0.0;
		double squares = 0.0;
		long count = 0L;
		int traces = *(int*)((long)self + 224L);
		for (int t = 0; t < traces; t++)
		{
			GetTrace(self, trace, t);
			float* values = (float*)(uint)(*(int*)((long)trace + 24L));
			for (int i = 0; i < samples; i++)
			{
				double value = values[i];
				if (count == 0 || value < minimum)
				{
					minimum = value;
				}
				if (count == 0 || value > maximum)
				{
					maximum = value;
				}
				sum += value;
				squares += value * value;
				count++;
			}
		}
		ReleaseBuffers(trace);
		delete(trace);
		awh(stream, ToStreamOffset(&position), 0);
		*(int*)((long)self + 496L) = counter;
		double mean = (count != 0) ? (sum / count) : 0.0;
		*(double*)((long)self + 560L) = minimum;
		*(double*)((long)self + 568L) = maximum;
		*(double*)((long)self + 576L) = mean;
		*(double*)((long)self + 584L) = (count != 0) ? Math.Sqrt(Math.Max(0.0, squares / count - mean * mean)) : 0.0;
		*(sbyte*)((long)self + 552L) = 1;
	}

	/// <summary>
	/// Opens an input: the 3600-byte header at +208, the byte order (+212) told by the format code
	/// at bytes 3225-3226 (a standard big-endian file reads as no valid code here, so it is
	/// swapped), the format code, samples per trace (+452), the record size (+220) and the trace
	/// count (+224, +448) from the file size. The binary header is kept in this machine's order.
	/// </summary>
	internal static bool OpenInput(CSegyFileIn* self, sbyte* filename)
	{
		*(int*)((long)self + 208L) = 0;
		OpenFile((NativeFileStream*)((long)self + 256L), filename, 33, 64);
		if (*(int*)((long)self + 360L) == 0)
		{
			return false;
		}
		InputStream* stream = (InputStream*)((long)self + 256L);
		sbyte* header = (sbyte*)NewZeroed(3600u);
		*(int*)((long)self + 208L) = (int)header;
		awz(stream, header, 3600L);
		short code = *(short*)(header + 3224);
		*(sbyte*)((long)self + 212L) = (sbyte)((code < 1 || code > 16) ? 1 : 0);
		if (*(sbyte*)((long)self + 212L) != 0)
		{
			SwapBinaryHeader((CSegyFile*)self);
		}
		SetDataFormatCode((CSegyFile*)self, *(short*)(header + 3224));
		short samples = *(short*)(header + 3220);
		*(short*)((long)self + 452L) = samples;
		*(int*)((long)self + 220L) = 240 + samples * *(int*)((long)self + 216L);
		awh(stream, 0L, 2);
		StreamPosition end;
		awi(stream, &end);
		long traces = Math.Max(0L, (ToStreamOffset(&end) - 3600L) / *(int*)((long)self + 220L));
		*(int*)((long)self + 224L) = (int)traces;
		*(int*)((long)self + 448L) = (int)traces;
		awh(stream, 3600L, 0);
		*(int*)((long)self + 496L) = 0;
		*(sbyte*)((long)self + 232L) = 1;
		*(sbyte*)((long)self + 233L) = 1;
		return true;
	}

	/// <summary>
	/// Gives the output the source's 3600-byte header, byte order, format and samples per trace,
	/// and writes the header in that byte order.
	/// </summary>
	internal static void WriteFileHeader(CSegyFileOut* self, CSegyFileIn* source)
	{
		sbyte* header = (sbyte*)@new(3600u);
		memmove(header, (void*)(uint)(*(int*)((long)source + 208L)), 3600u);
		*(int*)((long)self + 208L) = (int)header;
		*(sbyte*)((long)self + 212L) = *(sbyte*)((long)source + 212L);
		SetDataFormatCode((CSegyFile*)self, GetDataFormatCode((CSegyFile*)source));
		*(short*)((long)self + 452L) = GetSamplesPerTrace((CSegyFile*)source);
		*(int*)((long)self + 220L) = *(int*)((long)source + 220L);
		bool swap = *(sbyte*)((long)self + 212L) != 0;
		if (swap)
		{
			SwapBinaryHeader((CSegyFile*)self);
		}
		awy((OutputStream*)((long)self + 256L), header, 3600L);
		if (swap)
		{
			SwapBinaryHeader((CSegyFile*)self);
		}
	}

	/// <summary>
	/// Appends a trace: its sequence number (bytes 1-4) becomes the output's count plus one, and
	/// header and samples are written in the output's format and byte order. The trace's own
	/// header is restored afterwards.
	/// </summary>
	internal static void WriteTrace(CSegyFileOut* self, CSegyTrace* trace)
	{
		OutputStream* stream = (OutputStream*)((long)self + 256L);
		bool swap = *(sbyte*)((long)self + 212L) != 0;
		int count = *(int*)((long)self + 448L) + 1;
		*(int*)(*(int*)((long)trace + 8L)) = count;
		if (swap)
		{
			SwapHeaderBytes(trace);
		}
		awy(stream, (sbyte*)(uint)(*(int*)((long)trace + 8L)), 240L);
		if (swap)
		{
			SwapHeaderBytes(trace);
		}
		int samples = (int)GetSampleCount(trace);
		float* values = (float*)(uint)(*(int*)((long)trace + 24L));
		uint bytes = (uint)(samples * *(int*)((long)self + 216L));
		byte* buffer = (byte*)@new(bytes);
		switch (GetDataFormatCode((CSegyFile*)self))
		{
		case 1:
			ieee2ibm(buffer, values, samples);
			break;
		case 2:
			for (int i = 0; i < samples; i++)
			{
				((int*)buffer)[i] = (int)Math.Round(values[i]);
			}
			break;
		case 3:
			for (int i = 0; i < samples; i++)
			{
				((short*)buffer)[i] = (short)Math.Round(values[i]);
			}
			break;
		default:
			memmove(buffer, values, bytes);
			break;
		}
		if (swap)
		{
			if (*(int*)((long)self + 216L) == 2)
			{
				SwapArray((short*)buffer, samples);
			}
			else
			{
				SwapArray((int*)buffer, samples);
			}
		}
		awy(stream, (sbyte*)buffer, bytes);
		delete(buffer);
		*(int*)((long)self + 448L) = count;
	}

	/// <summary>
	/// Closes an input's or output's file and frees its header and the object itself.
	/// </summary>
	internal static void CloseSegyFile(CSegyFile* self)
	{
		DestroyFileStream((NativeFileStream*)((long)self + 256L));
		ReleaseHeader(self);
		delete(self);
	}
}
