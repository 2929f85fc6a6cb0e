/*
 * Supplies the native plumbing and numeric routines for a Windows Forms tool that reads and writes
 * SEG-Y seismic files. It declares imports from the C runtime, GSL's real FFT and other native
 * libraries, plus many static helpers that read and write native structures at fixed byte offsets;
 * pointers are held as 32-bit ints, so these layouts assume a 32-bit process. The helpers fall
 * into narrow and wide string and allocator support, stream and file buffering, SEG-Y trace and
 * header handling (byte swapping, IBM/IEEE float conversion, trace seeking, filter setup),
 * geodesic and polar stereographic math, and module startup and shutdown bookkeeping. Shared state
 * lives in the FixedAddressValueType static fields and in the structures passed in by pointer.
 * InitializeModule, the exit-list helpers and OnProcessExit coordinate through PendingExitCount
 * and the lock object, while main starts the UI.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using Combine_Segy;
using CrtImplementationDetails;
using GeographicLib;
using std;

internal unsafe partial class Module1
{
	/// <summary>
	/// Set to 1 by OnProcessExit through Interlocked.Exchange, so the exit work there runs at most
	/// once until ResetUnloadSignaled clears it.
	/// </summary>
	[FixedAddressValueType]
	internal static int UnloadSignaled;

	/// <summary>
	/// Progress flag for vtable setup; ResetVtableState returns it to Uninitialized.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State InitializedVtables;

	/// <summary>
	/// ResetIsDefaultDomain sets this back to false.
	/// </summary>
	[FixedAddressValueType]
	internal static bool IsDefaultDomain;

	[FixedAddressValueType]
	internal static Progress.State InitializedNative;

	/// <summary>
	/// OnProcessExit does nothing unless this is nonzero; ResetUnloadRegistered clears it.
	/// </summary>
	[FixedAddressValueType]
	internal static int UnloadRegistered;

	[FixedAddressValueType]
	internal static Progress.State InitializedPerProcess;

	[FixedAddressValueType]
	internal static Progress.State InitializedPerAppDomain;

	/// <summary>
	/// Slot capacity of the per-appdomain exit list. _initatexit_app_domain starts it at 32 entries
	/// of 4 bytes, and _atexit_helper grows it.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// Start of the per-appdomain exit list, kept encoded with EncodePointer. Callers must run
	/// DecodePointer on it before dereferencing.
	/// </summary>
	[FixedAddressValueType]
	internal static delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// One past the last registered entry, also encoded; it equals the begin pointer while the list
	/// is empty.
	/// </summary>
	[FixedAddressValueType]
	internal static delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Raw GCHandle value behind GetManagedValue; null means no value is held.
	/// </summary>
	[FixedAddressValueType]
	internal static void* ManagedValueHandle;

	/// <summary>
	/// Nesting depth for EnterNativeScope and ExitNativeScope; the lock object is released when it
	/// falls back to zero.
	/// </summary>
	[FixedAddressValueType]
	internal static int NativeLockDepth;

	/// <summary>
	/// The exit-list pointers are stored encoded. _atexit_helper decodes them with this before it
	/// reads or grows the list.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "DecodePointer", ExactSpelling = false, CharSet = CharSet.Ansi, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.StdCall, BestFitMapping = true, ThrowOnUnmappableChar = false)]
	[SuppressUnmanagedCodeSecurity]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	public static extern void* DecodePointer(void* Ptr);

	/// <summary>
	/// Re-encodes the list pointers after _atexit_helper or the _initatexit methods change them, so
	/// later reads must decode them again.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "EncodePointer", ExactSpelling = false, CharSet = CharSet.Ansi, SetLastError = false, PreserveSig = true, CallingConvention = CallingConvention.StdCall, BestFitMapping = true, ThrowOnUnmappableChar = false)]
	[SuppressUnmanagedCodeSecurity]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	public static extern void* EncodePointer(void* Ptr);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern locale.id* awf(locale.id* p0, uint p1);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern StreamPosition* awg(OutputStream* p0, StreamPosition* p1);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern InputStream* awh(InputStream* p0, StreamPosition p1);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern StreamPosition* awi(InputStream* p0, StreamPosition* p1);

	[DllImport("MathNet.Numerics.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void* @new(uint p0);

	[DllImport("MathNet.Numerics.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int __CxxQueryExceptionSize();

	[DllImport("MathNet.Numerics.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int __CxxDetectRethrow(void* p0);

	[DllImport("MathNet.Numerics.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	[DllImport("libgcc_s_sjlj-1.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern double _hypot(double p0, double p1);

	[DllImport("MathNet.Numerics.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

	[DllImport("MathNet.Numerics.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void delete(void* p0);

	[DllImport("MathNet.Numerics.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	[DllImport("MathNet.Numerics.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void awj(void* p0);

	[DllImport("MathNet.Numerics.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void* memmove(void* p0, void* p1, uint p2);

	[DllImport("MathNet.Numerics.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __ExceptionPtrCopy(void* p0, void* p1);

	[DllImport("MathNet.Numerics.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void awk(sbyte* p0);

	[DllImport("MathNet.Numerics.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void awl(sbyte* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern exception* awm(exception* p0, exception* p1);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void awn(exception* p0);

	[DllImport("msvcr90.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void awo();

	[DllImport("MathNet.Numerics.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern sbyte* awp(int p0);

	[DllImport("MathNet.Numerics.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern sbyte* awq(int p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint awr(locale.id* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static extern bool aws(codecvt_base* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static extern bool awt(ios_base* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void awu(StreamBuffer* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void awv(BasicIos* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void aww(BasicIos* p0, int p1, [MarshalAs(UnmanagedType.U1)] bool p2);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void awx(BasicIos* p0, int p1, [MarshalAs(UnmanagedType.U1)] bool p2);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern OutputStream* awy(OutputStream* p0, sbyte* p1, long p2);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern InputStream* awz(InputStream* p0, sbyte* p1, long p2);

	/// <summary>
	/// SeekTrace and ReadTrace call this with an absolute byte offset and a third argument of 0.
	/// ReadTrace also calls it with the record length minus 240 and a third argument of 1, after
	/// reading a header.
	/// </summary>
	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern InputStream* awh(InputStream* p0, long p1, int p2);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void axa(StreamBufferView* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int axb(CharCodecvt* p0, int* p1, sbyte* p2, sbyte* p3, sbyte** p4, sbyte* p5, sbyte* p6, sbyte** p7);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int axc(CharCodecvt* p0, int* p1, sbyte* p2, sbyte* p3, sbyte** p4, sbyte* p5, sbyte* p6, sbyte** p7);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern sbyte* axd(StreamBuffer* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern sbyte* axe(StreamBuffer* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern sbyte* axf(StreamBuffer* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern sbyte* axg(StreamBuffer* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern sbyte* axh(StreamBuffer* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern sbyte* axi(StreamBuffer* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern sbyte* axj(StreamBuffer* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern sbyte* axk(StreamBuffer* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern BasicIos* axl(BasicIos* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern StreamBufferView* axm(StreamBufferView* p0, StreamBuffer* p1, int p2);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int axn(CharCodecvt* p0, int* p1, sbyte* p2, sbyte* p3, sbyte** p4);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern StreamBuffer* axo(StreamBuffer* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern locale* axp(StreamBuffer* p0, locale* p1);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void axq(StreamBuffer* p0, sbyte* p1, sbyte* p2, sbyte* p3);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void axr(StreamBuffer* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void axr(StreamBuffer* p0, sbyte** p1, sbyte** p2, int* p3, sbyte** p4, sbyte** p5, int* p6);

	[DllImport("MathNet.Numerics.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint axs(locale.facet** p0, locale* p1);

	/// <summary>
	/// ReleaseBuffers frees the inverse wavetable at trace offset +76 with this and then zeroes
	/// that slot.
	/// </summary>
	[DllImport("libgsl.dll")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void gsl_fft_halfcomplex_wavetable_free(gsl_fft_halfcomplex_wavetable* p0);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int fclose(_iobuf* p0);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern tm* _localtime64(long* p0);

	[DllImport("libgsl.dll")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern gsl_fft_real_workspace* gsl_fft_real_workspace_alloc(uint p0);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint fwrite(void* p0, uint p1, uint p2, _iobuf* p3);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int memcpy_s(void* p0, uint p1, void* p2, uint p3);

	/// <summary>
	/// GSL's in-place real FFT over a double array with a stride; it needs a wavetable and
	/// workspace sized for the same length.
	/// </summary>
	[DllImport("libgsl.dll")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int gsl_fft_real_transform(double* p0, uint p1, uint p2, gsl_fft_real_wavetable* p3, gsl_fft_real_workspace* p4);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _lock_file(_iobuf* p0);

	/// <summary>
	/// SetBuffer uses this to switch the attached C file between buffered and unbuffered modes.
	/// </summary>
	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int setvbuf(_iobuf* p0, sbyte* p1, int p2, uint p3);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern sbyte* strncpy(sbyte* p0, sbyte* p1, uint p2);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int fsetpos(_iobuf* p0, long* p1);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int fgetc(_iobuf* p0);

	[DllImport("libgsl.dll")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern gsl_fft_halfcomplex_wavetable* gsl_fft_halfcomplex_wavetable_alloc(uint p0);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int fflush(_iobuf* p0);

	/// <summary>
	/// Takes a 64-bit offset, so file positions past 2 GB can be reached.
	/// </summary>
	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int _fseeki64(_iobuf* p0, long p1, int p2);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int fgetpos(_iobuf* p0, long* p1);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int ungetc(int p0, _iobuf* p1);

	[DllImport("libgsl.dll")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void gsl_fft_real_wavetable_free(gsl_fft_real_wavetable* p0);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _unlock_file(_iobuf* p0);

	[DllImport("MathNet.Numerics.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void* axt(uint p0);

	[DllImport("libgsl.dll")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern gsl_fft_real_wavetable* gsl_fft_real_wavetable_alloc(uint p0);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern _iobuf* axu(sbyte* p0, int p1, int p2);

	[DllImport("MathNet.Numerics.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern locale._Locimp* axv();

	[DllImport("MathNet.Numerics.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void axw(int p0);

	[DllImport("MathNet.Numerics.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void axx(int p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern bad_cast* axy(bad_cast* p0, sbyte* p1);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long _mktime64(tm* p0);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int fputc(int p0, _iobuf* p1);

	[DllImport("libgsl.dll")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void gsl_fft_real_workspace_free(gsl_fft_real_workspace* p0);

	/// <summary>
	/// GSL's inverse of the half-complex output from gsl_fft_real_transform; it uses the
	/// half-complex wavetable kept at trace offset +76.
	/// </summary>
	[DllImport("libgsl.dll")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int gsl_fft_halfcomplex_inverse(double* p0, uint p1, uint p2, gsl_fft_halfcomplex_wavetable* p3, gsl_fft_real_workspace* p4);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static extern bool axz(ios_base* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int aya(ios_base* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long ayb(ios_base* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long ayb(ios_base* p0, long p1);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern StreamBuffer* ayc(BasicIos* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern OutputStream* ayd(OutputStream* p0, StreamBuffer* p1, [MarshalAs(UnmanagedType.U1)] bool p2, int p3);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void aye(OutputStream* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern OutputStream* ayf(OutputStream* p0, int p1);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern sbyte* ayg(StreamBuffer* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void ayh(StreamBuffer* p0, int p1);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void ayi(StreamBuffer* p0, int p1);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void ayj(StreamBuffer* p0, sbyte* p1, sbyte* p2);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void ayj(StreamBuffer* p0, sbyte* p1, sbyte* p2, sbyte* p3);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern sbyte ayk(BasicIos* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern OutputStream* ayl(BasicIos* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void aym(OutputStream* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern OutputStream* ayn(OutputStream* p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int ayo(StreamBuffer* p0, sbyte p1);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern sbyte ayk(BasicIos* p0, sbyte p1);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern OutputStream* ayf(OutputStream* p0, double p1);

	[DllImport("MathNet.Numerics.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int toupper(int p0);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int strtol(sbyte* p0, sbyte** p1, int p2);

	[DllImport("MathNet.Numerics.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static extern bool ayp();

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern exception* awm(exception* p0, sbyte** p1);

	[DllImport("MathNet.Numerics.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern StreamManipulator* ayq(StreamManipulator* p0, long p1);

	[DllImport("msvcrt.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern double cosh(double p0);

	[DllImport("msvcrt.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern double sinh(double p0);

	[DllImport("MathNet.Numerics.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern double tanh(double p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void* _getFiberPtrId();

	[DllImport("msvcr90.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _amsg_exit(int p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __security_init_cookie();

	[DllImport("msvcr90.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Sleep(uint p0);

	[DllImport("msvcr90.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _cexit();

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	[DllImport("msvcr90.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void terminate();

	/// <summary>
	/// Computes sqrt(x*x + y*y) through the runtime's _hypot, which avoids the overflow of squaring
	/// large inputs directly.
	/// </summary>
	internal static double hypot(double x, double y)
	{
		return _hypot(x, y);
	}

	[SpecialName]
	internal unsafe static exception_ptr* AssignExceptionPtr(exception_ptr* self, exception_ptr* _Rhs)
	{
		// Copies through the runtime's exception pointer copy and returns self, so assignments can
		// be chained.
		__ExceptionPtrCopy(self, _Rhs);
		return self;
	}

	/// <summary>
	/// Placement form: it allocates nothing and hands back _Where unchanged.
	/// </summary>
	internal unsafe static void* @new(uint size, void* _Where)
	{
		return _Where;
	}

	/// <summary>
	/// Placement delete does nothing. The construct helpers below call it on their failure path, so
	/// no memory is freed there.
	/// </summary>
	internal unsafe static void delete(void* pointer, void* place)
	{
	}

	/// <summary>
	/// Counts bytes up to the first zero byte. The first byte is tested before the loop, so the
	/// do-while can start at the second byte. For "abc" the loop stops at the terminator and
	/// returns 3.
	/// </summary>
	internal unsafe static uint StringLength(sbyte* _First)
	{
		uint length;
		if (*_First == 0)
		{
			length = 0u;
		}
		else
		{
			sbyte* ptr = _First;
			do
			{
				ptr++;
			}
			while (*ptr != 0);
			length = (uint)(ptr - _First);
		}
		return length;
	}

	internal unsafe static sbyte* CopyChars(sbyte* _First1, sbyte* _First2, uint _Count)
	{
		sbyte* result;
		// A zero count returns the destination without calling memmove. Overlapping source and
		// destination are allowed because memmove handles overlap.
		if (_Count == 0u)
		{
			result = _First1;
		}
		else
		{
			result = (sbyte*)memmove(_First1, _First2, _Count);
		}
		return result;
	}

	internal unsafe static void AssignChar(sbyte* _Left, sbyte* _Right)
	{
		*_Left = *_Right;
	}

	internal unsafe static void AdoptParent(_Iterator_base12* self, _Container_base12* _Parent)
	{
		// A null parent leaves the iterator untouched. Otherwise the parent's first 32-bit word is
		// copied into the iterator's first word.
		if (_Parent != null)
		{
			*(int*)self = *(int*)_Parent;
		}
	}

	[SpecialName]
	internal unsafe static ValueHolder* InitializeCopy(ValueHolder* self, ValueHolder* other)
	{
		return self;
	}

	internal unsafe static void DestroyRuntimeError(runtime_error* self)
	{
		awn((exception*)self);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool CategoryEquals(error_category* self, error_category* _Right)
	{
		// Categories compare by address, so two categories are equal only when they are the same
		// object.
		return self == _Right;
	}

	internal unsafe static int GetErrorCodeValue(error_code* self)
	{
		// An error_code keeps its int value at +0 and its category pointer as a 32-bit value at
		// +4. error_condition uses the same layout below.
		return *(int*)self;
	}

	internal unsafe static error_category* GetErrorCodeCategory(error_code* self)
	{
		return (error_category*)(*(int*)((long)self + 4L));
	}

	internal unsafe static error_condition* InitializeErrorCondition(error_condition* self, int _Val, error_category* _Cat)
	{
		*(int*)self = _Val;
		*(int*)((long)self + 4L) = (int)_Cat;
		return self;
	}

	internal unsafe static int GetConditionValue(error_condition* self)
	{
		return *(int*)self;
	}

	internal unsafe static error_category* GetConditionCategory(error_condition* self)
	{
		return (error_category*)(*(int*)((long)self + 4L));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ConditionEquals(error_condition* self, error_condition* _Right)
	{
		// Both the category address at +4 and the value at +0 must match. With the same category
		// and values 5 and 6 this returns false.
		return *(int*)((long)self + 4L) == *(int*)((long)_Right + 4L) && *(int*)self == *(int*)_Right;
	}

	/// <summary>
	/// Pairs _Errval with this category by writing the value at +0 and the category's own address
	/// at +4 of result.
	/// </summary>
	internal unsafe static error_condition* CreateDefaultCondition(error_category* self, error_condition* result, int _Errval)
	{
		*(int*)result = _Errval;
		*(int*)((long)result + 4L) = (int)self;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsEquivalent(error_category* self, error_code* _Code, int _Errval)
	{
		// True only when the code's category is this very object and its value equals _Errval.
		return (int)self == *(int*)((long)_Code + 4L) && *(int*)_Code == _Errval;
	}

	/// <summary>
	/// Each exception-derived destructor here hands the object to awn as a plain exception pointer.
	/// </summary>
	internal unsafe static void DestroySystemErrorBase(_System_error* self)
	{
		awn((exception*)self);
	}

	internal unsafe static void DestroySystemError(system_error* self)
	{
		awn((exception*)self);
	}

	internal unsafe static void DestroyIosFailure(ios_base.failure* self)
	{
		awn((exception*)self);
	}

	/// <summary>
	/// Windows Forms needs a single-threaded apartment on the UI thread.
	/// </summary>
	[STAThread]
	internal static int main(string[] args)
	{
		// Visual styles and the text rendering default must be set before any window is created.
		// SetCompatibleTextRenderingDefault throws if a window already exists.
		Application.EnableVisualStyles();
		Application.SetCompatibleTextRenderingDefault(false);
		// Blocks until Form1 closes, and 0 is returned only afterward.
		Application.Run(new Form1());
		return 0;
	}

	/// <summary>
	/// Copy-constructs a narrow string. Size (+16) and capacity (+20) are zeroed and TidyString
	/// makes the string empty, so Assign starts from a known state. Offset 0 with count
	/// uint.MaxValue asks for the whole of _Right.
	/// </summary>
	[SpecialName]
	internal unsafe static CharString* ConstructString(CharString* self, CharString* _Right)
	{
		*(int*)((long)self + 16L) = 0;
		*(int*)((long)self + 20L) = 0;
		TidyString(self, false, 0u);
		Assign(self, _Right, 0u, uint.MaxValue);
		return self;
	}

	/// <summary>
	/// Builds a string from a zero-terminated buffer. The length is measured the same way
	/// StringLength does it, and the bytes before the terminator are then assigned.
	/// </summary>
	internal unsafe static CharString* ConstructString(CharString* self, sbyte* _Ptr)
	{
		*(int*)((long)self + 16L) = 0;
		*(int*)((long)self + 20L) = 0;
		TidyString(self, false, 0u);
		uint length;
		if (*_Ptr == 0)
		{
			length = 0u;
		}
		else
		{
			sbyte* ptr = _Ptr;
			do
			{
				ptr++;
			}
			while (*ptr != 0);
			length = (uint)(ptr - _Ptr);
		}
		Assign(self, _Ptr, length);
		return self;
	}

	internal unsafe static void DestroyString(CharString* self)
	{
		TidyString(self, true, 0u);
	}

	/// <summary>
	/// A stream position holds an offset at +0, a file position at +8 and a conversion state at
	/// +16. This form sets only the offset and zeroes the other two.
	/// </summary>
	internal unsafe static StreamPosition* ConstructStreamPosition(StreamPosition* self, long _Off)
	{
		*(long*)self = _Off;
		*(long*)((long)self + 8L) = 0L;
		*(int*)((long)self + 16L) = 0;
		return self;
	}

	/// <summary>
	/// The effective offset is the file position plus the offset. For example, 3600 at +8 and 240
	/// at +0 give 3840.
	/// </summary>
	internal unsafe static long ToStreamOffset(StreamPosition* self)
	{
		return *(long*)((long)self + 8L) + *(long*)self;
	}

	internal unsafe static CharString* Assign(CharString* self, sbyte* _Ptr)
	{
		uint length;
		if (*_Ptr == 0)
		{
			length = 0u;
		}
		else
		{
			sbyte* ptr = _Ptr;
			do
			{
				ptr++;
			}
			while (*ptr != 0);
			length = (uint)(ptr - _Ptr);
		}
		return Assign(self, _Ptr, length);
	}

	internal unsafe static uint GetStringSize(CharString* self)
	{
		// The current length in characters, excluding the terminator.
		return (uint)(*(int*)((long)self + 16L));
	}

	internal unsafe static CharAllocator* ConstructAllocator(CharAllocator* self)
	{
		return self;
	}

	/// <summary>
	/// Zeroes size and capacity; the allocator argument is not read.
	/// </summary>
	internal unsafe static StringValue* ConstructStringValue(StringValue* self, CharAllocator* allocator)
	{
		*(int*)((long)self + 16L) = 0;
		*(int*)((long)self + 20L) = 0;
		return self;
	}

	internal unsafe static CharAllocatorWrapper* GetValueAllocator(StringValue* self, CharAllocatorWrapper* result)
	{
		return result;
	}

	internal unsafe static CharAllocatorWrapper* CopyAllocatorWrapper(CharAllocatorWrapper* self, CharAllocatorWrapper* result)
	{
		return result;
	}

	/// <summary>
	/// Tells whether _Ptr points into the string's current characters. A capacity of 16 or more
	/// means the characters live on the heap at the pointer stored at +0; otherwise they sit inline
	/// starting at self. With 5 inline characters, self+4 gives true and self+5 gives false. A null
	/// pointer gives false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsInside(CharString* self, sbyte* _Ptr)
	{
		if (_Ptr != null)
		{
			uint capacity = (uint)(*(int*)((long)self + 20L));
			sbyte* first;
			if (capacity >= 16u)
			{
				first = (sbyte*)(*(int*)self);
			}
			else
			{
				first = (sbyte*)self;
			}
			if (_Ptr >= first)
			{
				sbyte* start;
				if (capacity >= 16u)
				{
					start = (sbyte*)(*(int*)self);
				}
				else
				{
					start = (sbyte*)self;
				}
				if (start + *(int*)((long)self + 16L) > _Ptr)
				{
					return true;
				}
			}
		}
		return false;
	}

	internal unsafe static CharAllocatorWrapper* ConstructAllocatorWrapper(CharAllocatorWrapper* self)
	{
		return self;
	}

	internal unsafe static CharAllocatorWrapper* ConstructAllocatorWrapper(CharAllocatorWrapper* self, CharAllocator* _Right)
	{
		return self;
	}

	internal unsafe static void DeallocateChars(CharAllocatorWrapper* self, sbyte* _Ptr, uint _Count)
	{
		delete(_Ptr);
	}

	internal unsafe static CharAllocator* RebindAllocator(CharAllocator* self, CharAllocator* _Al)
	{
		return self;
	}

	internal unsafe static StringData* ConstructStringData(StringData* self)
	{
		*(int*)((long)self + 16L) = 0;
		*(int*)((long)self + 20L) = 0;
		return self;
	}

	internal unsafe static uint GetMaxStringSize(CharString* self)
	{
		// One less than uint.MaxValue, which leaves room for the terminator.
		return 4294967294u;
	}

	internal unsafe static CharAllocator* SelectAllocatorOnCopy(CharAllocator* self, CharAllocator* result)
	{
		return result;
	}

	[SpecialName]
	internal unsafe static CharAllocator* ConstructAllocator(CharAllocator* self, CharAllocator* other)
	{
		return self;
	}

	internal unsafe static void DeallocateAllocatorChars(CharAllocator* self, sbyte* _Ptr, uint count)
	{
		delete(_Ptr);
	}

	[SpecialName]
	internal unsafe static WideCharAllocator* ConstructWideAllocator(WideCharAllocator* self, WideCharAllocator* other)
	{
		return self;
	}

	internal unsafe static sbyte* AllocateChars(CharAllocatorWrapper* self, uint _Count)
	{
		void* ptr = null;
		if (_Count != 0u)
		{
			if (uint.MaxValue < _Count || (ptr = @new(_Count)) == null)
			{
				awo();
				return null;
			}
		}
		return (sbyte*)ptr;
	}

	internal unsafe static uint GetWrapperMaxSize(CharAllocatorWrapper* self)
	{
		return uint.MaxValue;
	}

	internal unsafe static sbyte* AllocateAllocatorChars(CharAllocator* self, uint _Count)
	{
		void* ptr = null;
		if (_Count != 0u)
		{
			if (uint.MaxValue < _Count || (ptr = @new(_Count)) == null)
			{
				awo();
				return null;
			}
		}
		return (sbyte*)ptr;
	}

	internal unsafe static uint GetAllocatorMaxSize(CharAllocator* _Al)
	{
		return uint.MaxValue;
	}

	internal unsafe static uint GetMaxSize(CharAllocator* self)
	{
		return uint.MaxValue;
	}

	/// <summary>
	/// Stores the 32-bit pointer value from source into *_Ptr when _Ptr is non-null. If that store
	/// throws, the finally block calls placement delete on the same address.
	/// </summary>
	internal unsafe static void ConstructCharPointer(CharAllocatorWrapper* self, sbyte** _Ptr, sbyte** source)
	{
		bool constructed = false;
		try
		{
			if (_Ptr != null)
			{
				*(int*)_Ptr = *(int*)source;
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal unsafe static void DestroyCharPointer(CharAllocatorWrapper* self, sbyte** _Ptr)
	{
	}

	internal unsafe static sbyte* ForwardChars(sbyte* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Same allocation rule as AllocateChars, and the hint is ignored.
	/// </summary>
	internal unsafe static sbyte* AllocateCharsFor(uint _Count, sbyte* hint)
	{
		void* ptr = null;
		if (_Count != 0u)
		{
			if (uint.MaxValue < _Count || (ptr = @new(_Count)) == null)
			{
				awo();
				return null;
			}
		}
		return (sbyte*)ptr;
	}

	internal unsafe static sbyte** ForwardCharPointer(sbyte** _Arg)
	{
		return _Arg;
	}

	internal unsafe static void ConstructWithAllocator(CharAllocator* _Al, sbyte** _Ptr, sbyte** source)
	{
		bool constructed = false;
		try
		{
			if (_Ptr != null)
			{
				*(int*)_Ptr = *(int*)source;
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal unsafe static void DestroyWithAllocator(CharAllocator* _Al, sbyte** _Ptr)
	{
	}

	internal unsafe static void ConstructAllocated(CharAllocator* self, sbyte** _Ptr, sbyte** source)
	{
		bool constructed = false;
		try
		{
			if (_Ptr != null)
			{
				*(int*)_Ptr = *(int*)source;
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal unsafe static void DestroyAllocated(CharAllocator* self, sbyte** _Ptr)
	{
	}

	internal unsafe static tm* LocalTime(long* _Time)
	{
		return _localtime64(_Time);
	}

	internal unsafe static long MakeTime(tm* _Tm)
	{
		return _mktime64(_Tm);
	}

	/// <summary>
	/// Keeps only the low byte of the int, so 0x141 becomes 0x41.
	/// </summary>
	internal unsafe static sbyte ToChar(int* _Meta)
	{
		return (sbyte)(*_Meta);
	}

	internal unsafe static int ToInt(sbyte* _Ch)
	{
		// Widens through byte, so characters at or above 0x80 become 128 to 255 and can never
		// equal Eof's -1. For example 0xFF gives 255.
		return (byte)(*_Ch);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IntTypeEquals(int* _Left, int* _Right)
	{
		return *_Left == *_Right;
	}

	/// <summary>
	/// Maps -1 to 0 and returns every other value unchanged, so a successful result can't be
	/// mistaken for end of file.
	/// </summary>
	internal unsafe static int NotEof(int* _Meta)
	{
		int value = *_Meta;
		return (value == -1) ? 0 : value;
	}

	internal static int Eof()
	{
		return -1;
	}

	internal unsafe static void AdoptIterator(_Iterator_base0* self, void* parent)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ReadByte(sbyte* _Byte, _iobuf* _File)
	{
		// fgetc returns -1 at end of file or on error. In that case the output byte is left
		// unchanged and false is returned.
		int value = fgetc(_File);
		if (value == -1)
		{
			return false;
		}
		*_Byte = (sbyte)value;
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool WriteByte(sbyte _Byte, _iobuf* _File)
	{
		// fputc returns -1 when the write fails, so any other result counts as success.
		return fputc(_Byte, _File) != -1;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool UngetByte(sbyte* _Byte, _iobuf* _File)
	{
		// The cast to byte matters here: a signed 0xFF would otherwise be passed as -1, and ungetc
		// rejects -1.
		return ungetc((byte)(*_Byte), _File) != -1;
	}

	/// <summary>
	/// Discrete convolution z = x * y where each array has a length and a first index (ifx, ify,
	/// ifz). Output sample i sums x[j]*y[i-j] over every j for which both indexes fall inside their
	/// arrays.
	/// </summary>
	internal unsafe static void conv(int lx, int ifx, double* x, int ly, int ify, double* y, int lz, int ifz, double* z)
	{
		int ilx = lx + ifx - 1;
		int ily = ly + ify - 1;
		int ilz = lz + ifz - 1;
		// Moving each base pointer back by its first index lets x[j] be addressed directly by
		// logical index j.
		x -= ifx;
		y -= ify;
		z -= ifz;
		for (int i = ifz; i <= ilz; i++)
		{
			// Limits j so that i-j stays within y and j stays within x. If the range is empty, the
			// output sample is 0. For x={1,2}, y={3,4} and all first indexes 0, z comes out as
			// {3,10,8}.
			int jlow = i - ily;
			if (jlow < ifx)
			{
				jlow = ifx;
			}
			int jhigh = i - ify;
			if (jhigh > ilx)
			{
				jhigh = ilx;
			}
			double sum = 0.0;
			for (int j = jlow; j <= jhigh; j++)
			{
				sum = x[j] * y[i - j] + sum;
			}
			z[i] = sum;
		}
	}

	/// <summary>
	/// Converts len 32-bit IBM hexadecimal floats to IEEE singles. Each result is written at the
	/// same position in the destination, so to may equal from for in-place use. The input
	/// 0x41100000, which is IBM 1.0, becomes 0x3F800000.
	/// </summary>
	internal unsafe static void ibm2ieee(void* to, void* from, int len)
	{
		if (len > 0)
		{
			// The gap between the two buffers is kept as a byte offset, and only from advances in
			// the loop.
			long offset = (byte*)to - (byte*)from;
			do
			{
				len--;
				uint mantissa = *(uint*)from;
				int sign = (int)(mantissa >> 31);
				// Doubling drops the sign bit. The next shift then leaves the 7-bit base-16
				// exponent, and shifting left by 7 aligns the 24-bit fraction at the top of the
				// word.
				mantissa += mantissa;
				int exponent = (int)(mantissa >> 25);
				mantissa <<= 7;
				if (mantissa == 0)
				{
					exponent = 0;
				}
				else
				{
					// An IBM exponent E with bias 64 in base 16 maps to a biased IEEE exponent of
					// 4E-130. This assumes a leading bit at bit 31; each normalizing shift below
					// lowers it by one. For 1.0, E=65 gives 130, and three shifts bring it to 127.
					exponent = exponent * 4 - 130;
					while (mantissa < 2147483648u)
					{
						exponent--;
						mantissa += mantissa;
					}
					// Results below the normal range become denormals by shifting right. Anything
					// more than 24 steps below becomes a signed zero.
					if (exponent <= 0)
					{
						if (exponent < -24)
						{
							mantissa = 0u;
						}
						else
						{
							mantissa >>= -exponent;
						}
						exponent = 0;
					}
					else if (exponent >= 255)
					{
						// Values too large for IEEE single are clamped to exponent 254 rather than
						// becoming infinity.
						exponent = 254;
					}
					else
					{
						// Shifting out the leading 1 removes the implicit bit that IEEE does not
						// store.
						mantissa += mantissa;
					}
				}
				*(int*)((long)from + offset) = (sign << 8 | exponent) << 23 | (int)(mantissa >> 9);
				from = (byte*)from + 4L;
			}
			while (len > 0);
		}
	}

	/// <summary>
	/// The reverse of ibm2ieee: len IEEE singles become IBM hexadecimal floats, and in-place use is
	/// allowed. For example 0x3F800000 (1.0) becomes 0x41100000.
	/// </summary>
	internal unsafe static void ieee2ibm(void* to, void* from, int len)
	{
		if (len > 0)
		{
			long offset = (byte*)to - (byte*)from;
			do
			{
				len--;
				uint mantissa = *(uint*)from;
				int sign = (int)(mantissa >> 31);
				mantissa += mantissa;
				int exponent = (int)(mantissa >> 24);
				mantissa <<= 8;
				// Infinity and NaN inputs, with exponent 255, become the largest IBM magnitude,
				// keeping their sign.
				if (exponent == 255)
				{
					mantissa = 4294967040u;
					exponent = 127;
				}
				else if (exponent > 0 || mantissa != 0)
				{
					// For normal numbers the implicit leading 1 is put back at bit 31. Denormals
					// skip this and are normalized by the 4-bit loop below.
					if (exponent > 0)
					{
						mantissa = (mantissa >> 1) | 2147483648u;
					}
					// Adding 130 and then shifting the fraction right by (-exponent)&3 makes the
					// binary exponent a multiple of 4, after which it is divided by 4. For 1.0 the
					// exponent 127 becomes 257, the fraction moves right 3 bits, and the exponent
					// becomes 65.
					exponent += 130;
					mantissa >>= (-exponent) & 3;
					exponent = exponent + 3 >> 2;
					// An IBM fraction must have a nonzero leading hex digit, so it is shifted up 4
					// bits at a time while the exponent drops by one.
					while (mantissa < 268435456u)
					{
						exponent--;
						mantissa <<= 4;
					}
				}
				*(int*)((long)from + offset) = (sign << 7 | exponent) << 24 | (int)(mantissa >> 8);
				from = (byte*)from + 4L;
			}
			while (len > 0);
		}
	}

	/// <summary>
	/// Swaps the two bytes, for example 0x1234 becomes 0x3412.
	/// </summary>
	internal static ushort SwapBytes(ushort y)
	{
		return (ushort)((y & 255) * 256 + (y >> 8));
	}

	internal static short SwapBytes(short x)
	{
		return (short)(((ushort)x >> 8) + (x & 255) * 256);
	}

	internal static int SwapBytes(int x)
	{
		// Reverses all four bytes; 0x11223344 becomes 0x44332211. The masks on the right shifts
		// remove the copies of the sign bit that a signed shift brings in.
		return ((x & 65280) + x * 65536) * 256 + ((x >> 8) & 65280) + ((x >> 24) & 255);
	}

	internal static uint SwapBytes(uint y)
	{
		// The unsigned form needs no mask on the final shift, because an unsigned right shift
		// brings in zeros.
		return ((y & 65280u) + y * 65536u) * 256u + ((y >> 8) & 65280u) + (y >> 24);
	}

	internal static uint SwapUInt32Bytes(uint y)
	{
		return ((y & 65280u) + y * 65536u) * 256u + ((y >> 8) & 65280u) + (y >> 24);
	}

	/// <summary>
	/// Swaps each 16-bit element in place. The &amp; 255 after the shift removes sign bits carried
	/// in from negative values.
	/// </summary>
	internal unsafe static void SwapArray(short* values, int n)
	{
		for (int i = 0; i < n; i++)
		{
			int value = values[i];
			values[i] = (short)((value & 255) * 256 + ((value >> 8) & 255));
		}
	}

	internal unsafe static void SwapArray(ushort* values, int n)
	{
		for (int i = 0; i < n; i++)
		{
			int value = values[i];
			((short*)values)[i] = (short)((value & 255) * 256 + ((value >> 8) & 255));
		}
	}

	internal unsafe static void SwapArray(int* values, int n)
	{
		for (int i = 0; i < n; i++)
		{
			int value = values[i];
			values[i] = ((value & 65280) + value * 65536) * 256 + ((value >> 8) & 65280) + ((value >> 24) & 255);
		}
	}

	internal unsafe static void SwapArray(uint* values, int n)
	{
		for (int i = 0; i < n; i++)
		{
			int value = ((int*)values)[i];
			((int*)values)[i] = ((value & 65280) + value * 65536) * 256 + ((value >> 8) & 65280) + ((value >> 24) & 255);
		}
	}

	/// <summary>
	/// Works on the raw bits through an int view, so no float conversion touches the values while
	/// the bytes are reordered.
	/// </summary>
	internal unsafe static void SwapArray(float* values, int n)
	{
		for (int i = 0; i < n; i++)
		{
			int value = ((int*)values)[i];
			((int*)values)[i] = ((value << 16) | (value & 65280)) << 8 | ((value >> 24) & 255) | ((value >> 8) & 65280);
		}
	}

	/// <summary>
	/// Clears only the pointer slots at +72 to +88, which ReleaseBuffers treats as FFT tables, the
	/// workspace and the filtered buffer. It doesn't call their free functions.
	/// </summary>
	internal unsafe static void ResetFilterFields(CSegyTrace* self)
	{
		*(int*)((long)self + 84L) = 0;
		*(int*)((long)self + 88L) = 0;
		*(int*)((long)self + 80L) = 0;
		*(int*)((long)self + 76L) = 0;
		*(int*)((long)self + 72L) = 0;
	}

	/// <summary>
	/// Resets the owned-buffer flag (+68), the sample count (+64), the sample pointer (+24), the
	/// filter slots, the band-set flag (+56) and the option byte (+28). The header pointer at +8 is
	/// left alone.
	/// </summary>
	internal unsafe static void ClearTrace(CSegyTrace* self)
	{
		*(sbyte*)((long)self + 68L) = 0;
		*(int*)((long)self + 64L) = 0;
		*(int*)((long)self + 24L) = 0;
		*(int*)((long)self + 84L) = 0;
		*(int*)((long)self + 88L) = 0;
		*(int*)((long)self + 80L) = 0;
		*(int*)((long)self + 76L) = 0;
		*(int*)((long)self + 72L) = 0;
		*(sbyte*)((long)self + 56L) = 0;
		*(sbyte*)((long)self + 28L) = 0;
	}

	/// <summary>
	/// The old buffers are released before the new count is stored at +64, and AllocateBuffers runs
	/// only after the count is in place.
	/// </summary>
	internal unsafe static void SetSampleCount(CSegyTrace* self, int samples)
	{
		ReleaseBuffers(self);
		*(int*)((long)self + 64L) = samples;
		AllocateBuffers(self);
	}

	internal unsafe static void SetTraceOption(CSegyTrace* self, [MarshalAs(UnmanagedType.U1)] bool enabled)
	{
		*(bool*)((long)self + 28L) = enabled;
	}

	/// <summary>
	/// Buffers are freed only when the byte at +68 marks them as owned by this trace. The flag is
	/// cleared on every path, so a second call does nothing.
	/// </summary>
	internal unsafe static void ReleaseBuffers(CSegyTrace* self)
	{
		if (*(sbyte*)((long)self + 68L) != 0)
		{
			// Exceptions from freeing the sample, header and filtered buffers are caught here, so
			// the FFT objects below are still freed.
			try
			{
				uint samples = (uint)(*(int*)((long)self + 24L));
				if (samples != 0)
				{
					awj((void*)samples);
				}
				uint header = (uint)(*(int*)((long)self + 8L));
				if (header != 0)
				{
					delete((void*)header);
				}
				uint filtered = (uint)(*(int*)((long)self + 84L));
				if (filtered != 0)
				{
					awj((void*)filtered);
				}
			}
			catch (Exception)
			{
			}
			// Each FFT object is freed and its slot zeroed separately, so a partly built set of
			// objects is handled.
			uint wavetable = (uint)(*(int*)((long)self + 72L));
			if (wavetable != 0)
			{
				gsl_fft_real_wavetable_free((gsl_fft_real_wavetable*)wavetable);
				*(int*)((long)self + 72L) = 0;
			}
			uint workspace = (uint)(*(int*)((long)self + 80L));
			if (workspace != 0)
			{
				gsl_fft_real_workspace_free((gsl_fft_real_workspace*)workspace);
				*(int*)((long)self + 80L) = 0;
			}
			uint inverseWavetable = (uint)(*(int*)((long)self + 76L));
			if (inverseWavetable != 0)
			{
				gsl_fft_halfcomplex_wavetable_free((gsl_fft_halfcomplex_wavetable*)inverseWavetable);
				*(int*)((long)self + 76L) = 0;
			}
			*(int*)((long)self + 24L) = 0;
			*(int*)((long)self + 8L) = 0;
			*(int*)((long)self + 84L) = 0;
		}
		*(sbyte*)((long)self + 68L) = 0;
	}

	internal unsafe static uint GetSampleCount(CSegyTrace* self)
	{
		return (uint)(*(int*)((long)self + 64L));
	}

	/// <summary>
	/// Frees the sample buffer and header buffer without checking the +68 flag, stores n as the new
	/// count, and allocates again. The filtered buffer and the FFT objects are left as they are.
	/// </summary>
	internal unsafe static void ResizeSamples(CSegyTrace* self, uint n)
	{
		uint samples = (uint)(*(int*)((long)self + 24L));
		if (samples != 0)
		{
			awj((void*)samples);
		}
		*(int*)((long)self + 64L) = (int)n;
		uint header = (uint)(*(int*)((long)self + 8L));
		if (header != 0)
		{
			delete((void*)header);
		}
		AllocateBuffers(self);
	}

	/// <summary>
	/// Keeps the raw 64-bit time at +16, then passes the local broken-down time to the tm overload.
	/// </summary>
	internal unsafe static void SetTimestamp(CSegyTrace* self, long* t)
	{
		*(long*)((long)self + 16L) = *t;
		tm* time = _localtime64(t);
		SetTimestamp(self, time);
	}

	/// <summary>
	/// Converts the 240-byte trace header at +8 between byte orders in place, so calling it twice
	/// restores the original. Each run treats one span as fields of a single width: 32-bit at bytes
	/// 0-27, 16-bit at 28-35, 32-bit at 36-67, 16-bit at 68-71, 32-bit at 72-87, 16-bit at 88-179
	/// and 32-bit at 180-191. Bytes outside these spans are left as they are, and changing any
	/// count or offset shifts every later field.
	/// </summary>
	internal unsafe static void SwapHeaderBytes(CSegyTrace* self)
	{
		SwapArray((int*)(*(int*)((long)self + 8L)), 7);
		SwapArray((short*)(*(int*)((long)self + 8L) + 28L), 4);
		SwapArray((int*)(*(int*)((long)self + 8L) + 36L), 8);
		SwapArray((short*)(*(int*)((long)self + 8L) + 68L), 2);
		SwapArray((int*)(*(int*)((long)self + 8L) + 72L), 4);
		SwapArray((short*)(*(int*)((long)self + 8L) + 88L), 46);
		SwapArray((int*)(*(int*)((long)self + 8L) + 180L), 3);
	}

	/// <summary>
	/// Finds the histogram bin where the running count first exceeds percentile times the total,
	/// then maps that bin index onto 0..max as index*max/(n-1). For five bins of 1 each, max 100
	/// and percentile 0.5, the threshold is 2.5 and the count first exceeds it at bin 2, so the
	/// result is 50. n must be at least 2 for the mapping to be finite.
	/// </summary>
	internal unsafe static double HistogramPercentile(CSegyTrace* self, int* hist, int n, double max, double percentile)
	{
		int index = 0;
		double total = 0.0;
		for (int i = 0; i < n; i++)
		{
			total = hist[i] + total;
		}
		double running = 0.0;
		if (0 < n)
		{
			double threshold = total * percentile;
			for (int i = 0; i < n; i++)
			{
				running = hist[i] + running;
				index = i;
				if (running > threshold)
				{
					break;
				}
			}
		}
		// A result in bin 0 is raised to bin 1, so the smallest value returned is max/(n-1).
		if (index == 0)
		{
			index = 1;
		}
		return index * max / (n - 1);
	}

	/// <summary>
	/// DesignFilter runs at once, so the three frequencies must be stored first. The high frequency
	/// lives at +32 and the low at +40, the reverse of the parameter order. The byte at +56 marks a
	/// band as set, and ClearTrace clears it.
	/// </summary>
	internal unsafe static void SetFilterBand(CSegyTrace* self, double low_frequency, double high_frequency, double taper_frequency)
	{
		*(double*)((long)self + 40L) = low_frequency;
		*(double*)((long)self + 32L) = high_frequency;
		*(double*)((long)self + 48L) = taper_frequency;
		*(sbyte*)((long)self + 56L) = 1;
		DesignFilter(self);
	}

	/// <summary>
	/// The stream object at +120 inside this file stream is torn down first, and its ios part is
	/// then finalized through awv.
	/// </summary>
	internal unsafe static void DestroyFileStream(NativeFileStream* self)
	{
		NativeFileStream* stream = (NativeFileStream*)((long)self + 120L);
		DestroyFileStreamBase(stream);
		awv((BasicIos*)stream);
	}

	internal unsafe static void ReleaseHeader(CSegyFile* self)
	{
		// Frees the header buffer at +208 if present; the pointer itself is not cleared.
		uint header = (uint)(*(int*)((long)self + 208L));
		if (header != 0)
		{
			delete((void*)header);
		}
	}

	internal unsafe static short GetSamplesPerTrace(CSegyFile* self)
	{
		return *(short*)((long)self + 452L);
	}

	internal unsafe static int GetDataFormatCode(CSegyFile* self)
	{
		return *(int*)((long)self + 456L);
	}

	internal unsafe static uint GetTraceCount(CSegyFile* self)
	{
		return (uint)(*(int*)((long)self + 448L));
	}

	/// <summary>
	/// Also caches the bytes per sample at +216. Format code 3 is the SEG-Y 2-byte integer format,
	/// and every other code is given 4 bytes.
	/// </summary>
	internal unsafe static void SetDataFormatCode(CSegyFile* self, int value)
	{
		*(int*)((long)self + 456L) = value;
		*(int*)((long)self + 216L) = (value != 3) ? 4 : 2;
	}

	/// <summary>
	/// The byte at +212 marks a file whose byte order differs from this machine's. When it is set,
	/// each overload reverses bytes with the same arithmetic as SwapBytes; otherwise the value is
	/// returned unchanged.
	/// </summary>
	internal unsafe static int SwapIfNeeded(CSegyFile* file, int value)
	{
		if (*(sbyte*)((long)file + 212L) != 0)
		{
			return ((value & 65280) + value * 65536) * 256 + ((value >> 8) & 65280) + ((value >> 24) & 255);
		}
		return value;
	}

	internal unsafe static short SwapIfNeeded(CSegyFile* file, short value)
	{
		if (*(sbyte*)((long)file + 212L) != 0)
		{
			return (short)(((ushort)value >> 8) + (value & 255) * 256);
		}
		return value;
	}

	internal unsafe static ushort SwapIfNeeded(CSegyFile* file, ushort value)
	{
		if (*(sbyte*)((long)file + 212L) != 0)
		{
			return (ushort)((value & 255) * 256 + (value >> 8));
		}
		return value;
	}

	internal unsafe static uint SwapIfNeeded(CSegyFile* file, uint value)
	{
		if (*(sbyte*)((long)file + 212L) != 0)
		{
			return ((value & 65280u) + value * 65536u) * 256u + ((value >> 8) & 65280u) + (value >> 24);
		}
		return value;
	}

	/// <summary>
	/// Swaps the binary file header's byte order in place. It covers the 400 bytes that follow the
	/// 3200-byte text block in the header buffer at +208: three 32-bit fields at 3200-3211, then
	/// 194 16-bit fields up to byte 3600, which is where SeekTrace places trace 0.
	/// </summary>
	internal unsafe static void SwapBinaryHeader(CSegyFile* self)
	{
		SwapArray((int*)(*(int*)((long)self + 208L) + 3200L), 3);
		SwapArray((short*)(*(int*)((long)self + 208L) + 3212L), 194);
	}

	internal unsafe static void GetTrace(CSegyFileIn* self, CSegyTrace* segy, int TraceNumber)
	{
		ReadTraceCore(self, segy, TraceNumber);
	}

	/// <summary>
	/// Does nothing for negative numbers or when the byte at +233 is zero. Trace n starts at record
	/// length (+220) times n plus 3600, the size of the file headers. With 4240-byte records, trace
	/// 2 starts at byte 12080.
	/// </summary>
	internal unsafe static void SeekTrace(CSegyFileIn* self, int TraceNumber)
	{
		if (TraceNumber >= 0 && *(sbyte*)((long)self + 233L) != 0)
		{
			*(int*)((long)self + 496L) = TraceNumber;
			awh((InputStream*)((long)self + 256L), (long)(uint)(*(int*)((long)self + 220L) * TraceNumber + 3600), 0);
		}
	}

	/// <summary>
	/// Returns ceil(log2(GetSampleInterval value / GetNyquist value)) + 1. A ratio of 8 gives 3 + 1
	/// = 4.
	/// </summary>
	internal unsafe static int ComputeOctaveCount(CSegyFileIn* self)
	{
		// The cached frequency values are filled by ComputeFrequencyParameters whenever the byte
		// at +552 is zero. The getters below follow the same rule before reading their field.
		if (*(sbyte*)((long)self + 552L) == 0)
		{
			ComputeFrequencyParameters(self);
		}
		return (int)Math.Ceiling(Math.Log10(*(double*)((long)self + 464L) / *(double*)((long)self + 488L)) / Math.Log10(2.0)) + 1;
	}

	/// <summary>
	/// A non-negative TraceNumber first seeks to that trace; a negative one continues from the
	/// current position. Only the 240-byte trace header is read into the header buffer at +8 of
	/// segy, and the rest of the record is then skipped.
	/// </summary>
	internal unsafe static void ReadTrace(CSegyFileIn* self, CSegyTrace* segy, int TraceNumber)
	{
		if (TraceNumber >= 0)
		{
			*(int*)((long)self + 496L) = TraceNumber;
			awh((InputStream*)((long)self + 256L), (long)(uint)(*(int*)((long)self + 220L) * TraceNumber + 3600), 0);
		}
		int traceCount = *(int*)((long)self + 224L);
		// If the current index has run past the trace count at +224, it is pulled back to the last
		// trace and the stream is repositioned there.
		if (*(int*)((long)self + 496L) >= traceCount && *(sbyte*)((long)self + 233L) != 0)
		{
			int lastTrace = traceCount - 1;
			*(int*)((long)self + 496L) = lastTrace;
			awh((InputStream*)((long)self + 256L), (long)(uint)(*(int*)((long)self + 220L) * lastTrace + 3600), 0);
		}
		InputStream* stream = (InputStream*)((long)self + 256L);
		awz(stream, (sbyte*)(*(int*)((long)segy + 8L)), 240L);
		awh(stream, (long)(uint)(*(int*)((long)self + 220L) - 240), 1);
		// The header is swapped after it is read, so fields in segy are always in machine byte
		// order.
		if (*(sbyte*)((long)self + 212L) != 0)
		{
			SwapHeaderBytes(segy);
		}
		*(int*)((long)self + 496L) = *(int*)((long)self + 496L) + 1;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsOpen(CSegyFileIn* self)
	{
		return *(int*)((long)self + 360L) != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasFailed(CSegyFileIn* self)
	{
		return false;
	}

	/// <summary>
	/// Unlike SetFilterBand, this only stores the band and raises the flag at +512, with no filter
	/// designed here. The high frequency is stored before the low one, at +592 and +600.
	/// </summary>
	internal unsafe static void SetInputFilterBand(CSegyFileIn* self, double lowFrequency, double highFrequency, double taperFrequency)
	{
		*(sbyte*)((long)self + 512L) = 1;
		*(double*)((long)self + 592L) = highFrequency;
		*(double*)((long)self + 600L) = lowFrequency;
		*(double*)((long)self + 608L) = taperFrequency;
	}

	internal unsafe static void SetScaling(CSegyFileIn* self, [MarshalAs(UnmanagedType.U1)] bool enabled, double value)
	{
		*(bool*)((long)self + 500L) = enabled;
		*(double*)((long)self + 504L) = value;
	}

	internal unsafe static double GetSampleInterval(CSegyFileIn* self)
	{
		if (*(sbyte*)((long)self + 552L) == 0)
		{
			ComputeFrequencyParameters(self);
		}
		return *(double*)((long)self + 464L);
	}

	internal unsafe static double GetLowFrequency(CSegyFileIn* self)
	{
		if (*(sbyte*)((long)self + 552L) == 0)
		{
			ComputeFrequencyParameters(self);
		}
		return *(double*)((long)self + 480L);
	}

	internal unsafe static double GetHighFrequency(CSegyFileIn* self)
	{
		if (*(sbyte*)((long)self + 552L) == 0)
		{
			ComputeFrequencyParameters(self);
		}
		return *(double*)((long)self + 472L);
	}

	internal unsafe static double GetNyquist(CSegyFileIn* self)
	{
		if (*(sbyte*)((long)self + 552L) == 0)
		{
			ComputeFrequencyParameters(self);
		}
		return *(double*)((long)self + 488L);
	}

	internal unsafe static double GetStatisticMaximum(CSegyFileIn* self)
	{
		if (*(sbyte*)((long)self + 552L) == 0)
		{
			ComputeFrequencyParameters(self);
		}
		return *(double*)((long)self + 568L);
	}

	internal unsafe static double GetStatisticDeviation(CSegyFileIn* self)
	{
		if (*(sbyte*)((long)self + 552L) == 0)
		{
			ComputeFrequencyParameters(self);
		}
		return *(double*)((long)self + 584L);
	}

	internal unsafe static double GetStatisticMinimum(CSegyFileIn* self)
	{
		if (*(sbyte*)((long)self + 552L) == 0)
		{
			ComputeFrequencyParameters(self);
		}
		return *(double*)((long)self + 560L);
	}

	internal unsafe static double GetStatisticMean(CSegyFileIn* self)
	{
		if (*(sbyte*)((long)self + 552L) == 0)
		{
			ComputeFrequencyParameters(self);
		}
		return *(double*)((long)self + 576L);
	}

	/// <summary>
	/// The open flag at +232 and the byte at +496 are cleared before opening, so a failed open
	/// returns false. On success or failure the trace count at +448 is reset and the byte at +233
	/// is set.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool OpenOutput(CSegyFileOut* self, sbyte* filename)
	{
		*(sbyte*)((long)self + 232L) = 0;
		*(sbyte*)((long)self + 496L) = 0;
		OpenFile((NativeFileStream*)((long)self + 256L), filename, 50, 64);
		// The stream counts as open when the file handle slot at +360 is nonzero, the same test
		// IsOpen uses.
		if (*(int*)((long)self + 360L) != 0)
		{
			*(sbyte*)((long)self + 232L) = 1;
		}
		*(int*)((long)self + 448L) = 0;
		*(sbyte*)((long)self + 233L) = 1;
		return *(sbyte*)((long)self + 232L) != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsOpen(CSegyFileOut* self)
	{
		return *(int*)((long)self + 360L) != 0;
	}

	internal unsafe static CharString* ConstructString(CharString* self)
	{
		*(int*)((long)self + 16L) = 0;
		*(int*)((long)self + 20L) = 0;
		TidyString(self, false, 0u);
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsFileOpen(NativeFileStream* self)
	{
		return *(int*)((long)self + 104L) != 0;
	}

	/// <summary>
	/// A stream with no attached C file is skipped. LockFile and UnlockFile must be called in
	/// pairs.
	/// </summary>
	internal unsafe static void LockFile(FileBuffer* self)
	{
		uint file = (uint)(*(int*)((long)self + 80L));
		if (file != 0)
		{
			_lock_file((_iobuf*)file);
		}
	}

	internal unsafe static void UnlockFile(FileBuffer* self)
	{
		uint file = (uint)(*(int*)((long)self + 80L));
		if (file != 0)
		{
			_unlock_file((_iobuf*)file);
		}
	}

	/// <summary>
	/// Puts _Meta back in front of the read position. It first tries stepping back within the get
	/// area, which works when _Meta is -1 or matches the previous byte; then ungetc on the file
	/// when there is no converter at +64; and finally the one-byte back buffer at +68. Success
	/// returns _Meta, or 0 for -1, and failure returns -1.
	/// </summary>
	internal unsafe static int PutBackFail(FileBuffer* self, int _Meta)
	{
		if (axe((StreamBuffer*)self) != null && axd((StreamBuffer*)self) < axe((StreamBuffer*)self))
		{
			if (-1 == _Meta || (byte)(*(axe((StreamBuffer*)self) - 1)) == _Meta)
			{
				axi((StreamBuffer*)self);
				return (_Meta == -1) ? 0 : _Meta;
			}
		}
		uint file = (uint)(*(int*)((long)self + 80L));
		if (file != 0 && -1 != _Meta)
		{
			if (*(int*)((long)self + 64L) == 0 && ungetc((byte)_Meta, (_iobuf*)file) != -1)
			{
				return _Meta;
			}
			sbyte* backBuffer = (sbyte*)((long)self + 68L);
			if (axe((StreamBuffer*)self) != backBuffer)
			{
				*backBuffer = (sbyte)_Meta;
				SetBack(self);
				return _Meta;
			}
			return -1;
		}
		return -1;
	}

	internal unsafe static StreamBuffer* SetBuffer(FileBuffer* self, sbyte* _Buffer, long _Count)
	{
		uint file = (uint)(*(int*)((long)self + 80L));
		if (file != 0)
		{
			// Mode 4 is unbuffered in the C runtime's setvbuf and is used for a null buffer of
			// length zero; any other call uses 0, full buffering.
			int mode = ((_Buffer == null && _Count == 0L) ? 4 : 0);
			if (setvbuf((_iobuf*)file, _Buffer, mode, (uint)_Count) == 0)
			{
				// After setvbuf succeeds, the buffer pointers are rebuilt against the same file,
				// since setvbuf replaces the file's buffer.
				InitializeFileBuffer(self, (_iobuf*)(*(int*)((long)self + 80L)), FileBuffer._Initfl._Openfl);
				return (StreamBuffer*)self;
			}
		}
		return null;
	}

	internal unsafe static void InitializeCodecvt(FileBuffer* self, locale* _Loc)
	{
		CharCodecvt* codecvt = UseCodecvtFacet(_Loc);
		// When aws returns true for the facet, the converter slot at +64 is cleared. Otherwise the
		// facet is stored there and axr is called on the buffer.
		if (aws((codecvt_base*)codecvt))
		{
			*(int*)((long)self + 64L) = 0;
			return;
		}
		*(int*)((long)self + 64L) = (int)codecvt;
		axr((StreamBuffer*)self);
	}

	internal unsafe static CharString* ConstructString(CharString* self, uint _Count, sbyte _Ch)
	{
		*(int*)((long)self + 16L) = 0;
		*(int*)((long)self + 20L) = 0;
		TidyString(self, false, 0u);
		Assign(self, _Count, _Ch);
		return self;
	}

	/// <summary>
	/// The iterator gets the heap pointer when capacity is at least 16, and the inline storage at
	/// self otherwise, the same test as IsInside.
	/// </summary>
	internal unsafe static StringIterator* GetBegin(CharString* self, StringIterator* result)
	{
		sbyte* first;
		if ((uint)(*(int*)((long)self + 20L)) >= 16u)
		{
			first = (sbyte*)(*(int*)self);
		}
		else
		{
			first = (sbyte*)self;
		}
		*(int*)result = (int)first;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsFileAttached(FileBuffer* self)
	{
		return *(int*)((long)self + 80L) != 0;
	}

	/// <summary>
	/// Records whether the file was opened by this buffer (+76), clears +69, and resets the stream
	/// buffer pointers. For a non-null file, the pointers are connected to fields inside the C file
	/// structure. The file, the initial conversion state and an empty converter slot are then
	/// stored.
	/// </summary>
	internal unsafe static void InitializeFileBuffer(FileBuffer* self, _iobuf* _File, FileBuffer._Initfl _Which)
	{
		bool opened = _Which == FileBuffer._Initfl._Openfl;
		*(sbyte*)((long)self + 76L) = (sbyte)(opened ? 1 : 0);
		*(sbyte*)((long)self + 69L) = 0;
		axr((StreamBuffer*)self);
		if (_File != null)
		{
			sbyte** next = (sbyte**)((long)_File + 8L);
			int* count = (int*)((long)_File + 4L);
			axr((StreamBuffer*)self, next, (sbyte**)_File, count, next, (sbyte**)_File, count);
		}
		*(int*)((long)self + 80L) = (int)_File;
		*(int*)((long)self + 72L) = InitialConversionState;
		*(int*)((long)self + 64L) = 0;
	}

	internal unsafe static void SetCodecvt(FileBuffer* self, CharCodecvt* _Newpcvt)
	{
		if (aws((codecvt_base*)_Newpcvt))
		{
			*(int*)((long)self + 64L) = 0;
			return;
		}
		*(int*)((long)self + 64L) = (int)_Newpcvt;
		axr((StreamBuffer*)self);
	}

	/// <summary>
	/// Used after the one-byte back buffer has been read. If the get area still begins at +68, the
	/// saved get pointers at +56 and +60 are restored.
	/// </summary>
	internal unsafe static void ResetBack(FileBuffer* self)
	{
		if (axd((StreamBuffer*)self) == (sbyte*)((long)self + 68L))
		{
			sbyte* savedBegin = (sbyte*)(*(int*)((long)self + 56L));
			axq((StreamBuffer*)self, savedBegin, savedBegin, (sbyte*)(*(int*)((long)self + 60L)));
		}
	}

	/// <summary>
	/// Saves the current get pointers unless they already point at the back buffer, so a second
	/// put-back keeps the first saved position. The get area then becomes the single byte at +68.
	/// </summary>
	internal unsafe static void SetBack(FileBuffer* self)
	{
		sbyte* backBuffer = (sbyte*)((long)self + 68L);
		if (axd((StreamBuffer*)self) != backBuffer)
		{
			*(int*)((long)self + 56L) = (int)axd((StreamBuffer*)self);
			*(int*)((long)self + 60L) = (int)axg((StreamBuffer*)self);
		}
		axq((StreamBuffer*)self, backBuffer, backBuffer, backBuffer + 1);
	}

	/// <summary>
	/// Holds a conversion state and a file position with a zero offset, the counterpart of the
	/// offset-only overload.
	/// </summary>
	internal unsafe static StreamPosition* ConstructStreamPosition(StreamPosition* self, int _State, long _Fileposition)
	{
		*(long*)self = 0L;
		*(long*)((long)self + 8L) = _Fileposition;
		*(int*)((long)self + 16L) = _State;
		return self;
	}

	internal unsafe static int GetState(StreamPosition* self)
	{
		return *(int*)((long)self + 16L);
	}

	internal unsafe static long GetFilePosition(StreamPosition* self)
	{
		return *(long*)((long)self + 8L);
	}

	internal unsafe static sbyte* GetIteratorPointer(StringIterator* self)
	{
		return (sbyte*)(*(int*)self);
	}

	internal unsafe static sbyte* GetConstIteratorPointer(StringConstIterator* self)
	{
		return (sbyte*)(*(int*)self);
	}

	/// <summary>
	/// Only the character pointer is stored, as a 32-bit value; the container argument is ignored.
	/// </summary>
	internal unsafe static StringIterator* ConstructIterator(StringIterator* self, sbyte* _Parg, _Container_base0* _Pstring)
	{
		*(int*)self = (int)_Parg;
		return self;
	}

	internal unsafe static StringConstIterator* ConstructConstIterator(StringConstIterator* self, sbyte* _Parg, _Container_base0* _Pstring)
	{
		*(int*)self = (int)_Parg;
		return self;
	}

	internal static double abs(double _X)
	{
		return Math.Abs(_X);
	}

	internal unsafe static char* wmemmove(char* _S1, char* _S2, uint _N)
	{
		// The count is in 2-byte characters, so it is doubled into bytes; 5 characters move 10
		// bytes.
		return (char*)memmove(_S1, _S2, _N << 1);
	}

	internal unsafe static char* CopyWideChars(char* _First1, char* _First2, uint _Count)
	{
		char* result;
		if (_Count == 0u)
		{
			result = _First1;
		}
		else
		{
			result = (char*)memmove(_First1, _First2, _Count << 1);
		}
		return result;
	}

	internal unsafe static void AssignWideChar(char* _Left, char* _Right)
	{
		*(ushort*)_Left = *(ushort*)_Right;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool CharEquals(sbyte* _Left, sbyte* _Right)
	{
		return *_Left == *_Right;
	}

	internal unsafe static void DestroyGeographicErr(GeographicErr* self)
	{
		awn((exception*)self);
	}

	/// <summary>
	/// UTM zones are 6 degrees wide and start at -180, so the central meridian is 6*zone - 183.
	/// Zone 1 gives -177 and zone 31 gives 3.
	/// </summary>
	internal static double ZoneCentralMeridian(int zone)
	{
		return zone * 6 - 183;
	}

	/// <summary>
	/// As with DestroyFileStream, the object at +80 is torn down first and its ios part then
	/// finalized through awv.
	/// </summary>
	internal unsafe static void DestroyStringStream(StringStream* self)
	{
		StringStream* stream = (StringStream*)((long)self + 80L);
		DestroyStringBuffer(stream);
		awv((BasicIos*)stream);
	}

	/// <summary>
	/// UTM adds this false northing of 10,000,000 m in the southern hemisphere.
	/// </summary>
	internal static double SouthernFalseNorthing()
	{
		return 1E+07;
	}

	/// <summary>
	/// The new string is first made empty, then takes over _Right's characters, which leaves _Right
	/// empty.
	/// </summary>
	internal unsafe static CharString* MoveConstructString(CharString* self, CharString* _Right)
	{
		*(int*)((long)self + 16L) = 0;
		*(int*)((long)self + 20L) = 0;
		TidyString(self, false, 0u);
		TakeContents(self, _Right);
		return self;
	}

	internal unsafe static CharString* AssignString(CharString* self, CharString* _Right)
	{
		return Assign(self, _Right, 0u, uint.MaxValue);
	}

	internal unsafe static CharString* AssignString(CharString* self, sbyte* _Ptr)
	{
		uint length;
		if (*_Ptr == 0)
		{
			length = 0u;
		}
		else
		{
			sbyte* ptr = _Ptr;
			do
			{
				ptr++;
			}
			while (*ptr != 0);
			length = (uint)(ptr - _Ptr);
		}
		return Assign(self, _Ptr, length);
	}

	internal unsafe static void DestroyWideString(WideString* self)
	{
		TidyWideString(self, true, 0u);
	}

	/// <summary>
	/// Steps the read position back by one. A byte other than -1 is written there only when it
	/// matches the byte already there, or when bit 2 of the state word at +60 is clear.
	/// TranslateMode sets that bit for modes without the output bit. Success returns _Meta, or 0
	/// for -1.
	/// </summary>
	internal unsafe static int PutBackFailString(StringBuffer* self, int _Meta)
	{
		if (axe((StreamBuffer*)self) != null && axe((StreamBuffer*)self) > axd((StreamBuffer*)self))
		{
			if (-1 == _Meta || (sbyte)_Meta == *(axe((StreamBuffer*)self) - 1) || (*(int*)((long)self + 60L) & 2) == 0)
			{
				ayh((StreamBuffer*)self, -1);
				if (-1 != _Meta)
				{
					*axe((StreamBuffer*)self) = (sbyte)_Meta;
				}
				return (_Meta == -1) ? 0 : _Meta;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns the next unread byte as 0 to 255. Without one, and unless bit 4 of the state word is
	/// set, the readable end is extended to the high-water mark at +56. That mark is first raised
	/// to the current write position when needed. -1 is returned when nothing more can be read.
	/// </summary>
	internal unsafe static int Underflow(StringBuffer* self)
	{
		if (axe((StreamBuffer*)self) == null)
		{
			return -1;
		}
		if (axe((StreamBuffer*)self) < axg((StreamBuffer*)self))
		{
			return (byte)(*axe((StreamBuffer*)self));
		}
		if ((*(int*)((long)self + 60L) & 4) == 0 && axf((StreamBuffer*)self) != null
			&& (axf((StreamBuffer*)self) > axe((StreamBuffer*)self) || (sbyte*)(uint)(*(int*)((long)self + 56L)) > axe((StreamBuffer*)self)))
		{
			if ((sbyte*)(uint)(*(int*)((long)self + 56L)) < axf((StreamBuffer*)self))
			{
				*(int*)((long)self + 56L) = (int)axf((StreamBuffer*)self);
			}
			axq((StreamBuffer*)self, axd((StreamBuffer*)self), axe((StreamBuffer*)self), (sbyte*)(uint)(*(int*)((long)self + 56L)));
			return (byte)(*axe((StreamBuffer*)self));
		}
		return -1;
	}

	internal unsafe static CharString* ConstructString(CharString* self, CharString* _Right, uint _Roff, uint _Count, CharAllocator* _Al)
	{
		*(int*)((long)self + 16L) = 0;
		*(int*)((long)self + 20L) = 0;
		TidyString(self, false, 0u);
		Assign(self, _Right, _Roff, _Count);
		return self;
	}

	internal unsafe static CharString* ConstructString(CharString* self, sbyte* _Ptr, uint _Count)
	{
		*(int*)((long)self + 16L) = 0;
		*(int*)((long)self + 20L) = 0;
		TidyString(self, false, 0u);
		Assign(self, _Ptr, _Count);
		return self;
	}

	/// <summary>
	/// Short strings with capacity below 16 are copied byte for byte, including the terminator
	/// (size+1 bytes). Longer ones move by taking the heap pointer and clearing it in _Right, so
	/// only one string owns the buffer.
	/// </summary>
	internal unsafe static void TakeContents(CharString* self, CharString* _Right)
	{
		if ((uint)(*(int*)((long)_Right + 20L)) < 16u)
		{
			uint length = (uint)(*(int*)((long)_Right + 16L) + 1);
			if (length != 0)
			{
				memmove(self, _Right, length);
			}
		}
		else
		{
			bool constructed = false;
			try
			{
				if (self != null)
				{
					*(int*)self = *(int*)_Right;
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					delete(self, self);
				}
			}
			*(int*)_Right = 0;
		}
		*(int*)((long)self + 16L) = *(int*)((long)_Right + 16L);
		*(int*)((long)self + 20L) = *(int*)((long)_Right + 20L);
		TidyString(_Right, false, 0u);
	}

	internal unsafe static CharString* AssignOperator(CharString* self, CharString* _Right)
	{
		return Assign(self, _Right, 0u, uint.MaxValue);
	}

	internal unsafe static CharAllocator* GetStringAllocator(CharString* self, CharAllocator* result)
	{
		return result;
	}

	[SpecialName]
	internal unsafe static WideString* ConstructWideString(WideString* self, WideString* _Right)
	{
		*(int*)((long)self + 16L) = 0;
		*(int*)((long)self + 20L) = 0;
		TidyWideString(self, false, 0u);
		AssignWide(self, _Right, 0u, uint.MaxValue);
		return self;
	}

	internal unsafe static uint GetWideStringSize(WideString* self)
	{
		return (uint)(*(int*)((long)self + 16L));
	}

	internal unsafe static WideCharAllocator* ConstructWideAllocator(WideCharAllocator* self)
	{
		return self;
	}

	internal unsafe static WideStringValue* ConstructWideStringValue(WideStringValue* self, WideCharAllocator* allocator)
	{
		*(int*)((long)self + 16L) = 0;
		*(int*)((long)self + 20L) = 0;
		return self;
	}

	internal unsafe static WideCharAllocatorWrapper* GetWideValueAllocator(WideStringValue* self, WideCharAllocatorWrapper* result)
	{
		return result;
	}

	/// <summary>
	/// When bit 1 of the state word at +60 is set, the buffer is freed. All get and put pointers,
	/// the high-water mark and that bit are then cleared, so a second call frees nothing.
	/// </summary>
	internal unsafe static void TidyStringBuffer(StringBuffer* self)
	{
		if ((*(int*)((long)self + 60L) & 1) != 0)
		{
			if (axf((StreamBuffer*)self) != null)
			{
				axh((StreamBuffer*)self);
			}
			else
			{
				axg((StreamBuffer*)self);
			}
			axd((StreamBuffer*)self);
			delete(axd((StreamBuffer*)self));
		}
		axq((StreamBuffer*)self, null, null, null);
		ayj((StreamBuffer*)self, null, null);
		*(int*)((long)self + 56L) = 0;
		*(int*)((long)self + 60L) = *(int*)((long)self + 60L) & -2;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsSentryOk(OutputStream.sentry* self)
	{
		return *(sbyte*)((long)self + 4L) != 0;
	}

	/// <summary>
	/// Wide strings hold up to 7 characters inline, 8 including the terminator, so a capacity of 8
	/// or more means the heap pointer at +0 is used. The terminator is written at the new size.
	/// </summary>
	internal unsafe static void SetWideSize(WideString* self, uint _Newsize)
	{
		*(int*)((long)self + 16L) = (int)_Newsize;
		char* first;
		if ((uint)(*(int*)((long)self + 20L)) >= 8u)
		{
			first = (char*)(*(int*)self);
		}
		else
		{
			first = (char*)self;
		}
		first[_Newsize] = '\0';
	}

	internal unsafe static WideCharAllocatorWrapper* SelectWideAllocator(WideCharAllocatorWrapper* self, WideCharAllocatorWrapper* result)
	{
		return result;
	}

	internal unsafe static WideCharAllocatorWrapper* ConstructWideAllocatorWrapper(WideCharAllocatorWrapper* self)
	{
		return self;
	}

	internal unsafe static void DeallocateWideChars(WideCharAllocatorWrapper* self, char* _Ptr, uint _Count)
	{
		delete(_Ptr);
	}

	internal unsafe static WideStringData* ConstructWideStringData(WideStringData* self)
	{
		*(int*)((long)self + 16L) = 0;
		*(int*)((long)self + 20L) = 0;
		return self;
	}

	/// <summary>
	/// Turns open-mode bits into the string buffer's state bits. Bit 4 marks no input and bit 2 no
	/// output, while mode bits 8 and 4 map to 8 and 16. Mode 1 gives 2, mode 2 gives 4, and mode 3
	/// gives 0.
	/// </summary>
	internal unsafe static int TranslateMode(StringBuffer* self, int _Mode)
	{
		int state = ((_Mode & 1) != 0) ? 0 : 4;
		if ((_Mode & 2) == 0)
		{
			state |= 2;
		}
		if ((_Mode & 8) != 0)
		{
			state |= 8;
		}
		if ((_Mode & 4) != 0)
		{
			state |= 16;
		}
		return state;
	}

	internal unsafe static uint GetMaxWideStringSize(WideString* self)
	{
		// Half the narrow limit, because each character takes 2 bytes.
		return 2147483646u;
	}

	internal unsafe static void DeallocateWideAllocatorChars(WideCharAllocator* self, char* _Ptr, uint count)
	{
		delete(_Ptr);
	}

	internal unsafe static WideCharAllocatorWrapper* ConstructWideAllocatorWrapper(WideCharAllocatorWrapper* self, WideCharAllocator* _Right)
	{
		return self;
	}

	internal unsafe static WideCharAllocator* RebindWideAllocator(WideCharAllocator* self, WideCharAllocator* _Al)
	{
		return self;
	}

	internal unsafe static WideCharAllocator* SelectWideAllocatorOnCopy(WideCharAllocator* self, WideCharAllocator* result)
	{
		return result;
	}

	internal unsafe static char* AllocateWideChars(WideCharAllocatorWrapper* self, uint _Count)
	{
		void* ptr = null;
		if (_Count != 0u)
		{
			if (2147483647u < _Count || (ptr = @new(_Count << 1)) == null)
			{
				awo();
				return null;
			}
		}
		return (char*)ptr;
	}

	internal unsafe static uint GetWideWrapperMaxSize(WideCharAllocatorWrapper* self)
	{
		return 2147483647u;
	}

	internal unsafe static char* AllocateWideAllocatorChars(WideCharAllocator* self, uint _Count)
	{
		void* ptr = null;
		if (_Count != 0u)
		{
			if (2147483647u < _Count || (ptr = @new(_Count << 1)) == null)
			{
				awo();
				return null;
			}
		}
		return (char*)ptr;
	}

	internal unsafe static uint GetWideAllocatorMaxSize(WideCharAllocator* _Al)
	{
		return 2147483647u;
	}

	internal unsafe static uint GetWideMaxSize(WideCharAllocator* self)
	{
		return 2147483647u;
	}

	/// <summary>
	/// Returns a pointer to the smaller value; on a tie it returns _Left.
	/// </summary>
	internal unsafe static int* MinOf(int* _Left, int* _Right)
	{
		int* result;
		if (*_Right >= *_Left)
		{
			result = _Left;
		}
		else
		{
			result = _Right;
		}
		return result;
	}

	/// <summary>
	/// Returns a pointer to the larger value; on a tie it also returns _Left.
	/// </summary>
	internal unsafe static int* MaxOf(int* _Left, int* _Right)
	{
		int* result;
		if (*_Left >= *_Right)
		{
			result = _Left;
		}
		else
		{
			result = _Right;
		}
		return result;
	}

	internal unsafe static FillChar* InitializeFillChar(FillChar* self, sbyte _Ch)
	{
		*(sbyte*)self = _Ch;
		return self;
	}

	internal unsafe static CharString* MoveString(CharString* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void ConstructWidePointer(WideCharAllocatorWrapper* self, char** _Ptr, char** source)
	{
		bool constructed = false;
		try
		{
			if (_Ptr != null)
			{
				*(int*)_Ptr = *(int*)source;
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal unsafe static void DestroyWidePointer(WideCharAllocatorWrapper* self, char** _Ptr)
	{
	}

	internal unsafe static char* ForwardWideChars(char* _Val)
	{
		return _Val;
	}

	internal unsafe static char* AllocateWideCharsFor(uint _Count, char* hint)
	{
		void* ptr = null;
		if (_Count != 0u)
		{
			if (2147483647u < _Count || (ptr = @new(_Count << 1)) == null)
			{
				awo();
				return null;
			}
		}
		return (char*)ptr;
	}

	internal unsafe static CharString* AssignOperator(CharString* self, sbyte* _Ptr)
	{
		uint length;
		if (*_Ptr == 0)
		{
			length = 0u;
		}
		else
		{
			sbyte* ptr = _Ptr;
			do
			{
				ptr++;
			}
			while (*ptr != 0);
			length = (uint)(ptr - _Ptr);
		}
		return Assign(self, _Ptr, length);
	}

	/// <summary>
	/// Offset 0 with count uint.MaxValue inserts the whole of _Right.
	/// </summary>
	internal unsafe static CharString* Insert(CharString* self, uint _Off, CharString* _Right)
	{
		return Insert(self, _Off, _Right, 0u, uint.MaxValue);
	}

	internal unsafe static CharString* Insert(CharString* self, uint _Off, sbyte* _Ptr)
	{
		uint length;
		if (*_Ptr == 0)
		{
			length = 0u;
		}
		else
		{
			sbyte* ptr = _Ptr;
			do
			{
				ptr++;
			}
			while (*ptr != 0);
			length = (uint)(ptr - _Ptr);
		}
		return Insert(self, _Off, _Ptr, length);
	}

	internal unsafe static uint GetStringCapacity(CharString* self)
	{
		return (uint)(*(int*)((long)self + 20L));
	}

	internal unsafe static FillChar* AssignFillChar(FillChar* self, sbyte _Ch)
	{
		*(sbyte*)self = _Ch;
		return self;
	}

	internal unsafe static CharString* ForwardString(CharString* _Arg)
	{
		return _Arg;
	}

	internal unsafe static char** ForwardWidePointer(char** _Arg)
	{
		return _Arg;
	}

	internal unsafe static void ConstructWideWithAllocator(WideCharAllocator* _Al, char** _Ptr, char** source)
	{
		bool constructed = false;
		try
		{
			if (_Ptr != null)
			{
				*(int*)_Ptr = *(int*)source;
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal unsafe static void DestroyWideWithAllocator(WideCharAllocator* _Al, char** _Ptr)
	{
	}

	internal unsafe static void ConstructWideAllocated(WideCharAllocator* self, char** _Ptr, char** source)
	{
		bool constructed = false;
		try
		{
			if (_Ptr != null)
			{
				*(int*)_Ptr = *(int*)source;
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal unsafe static void DestroyWideAllocated(WideCharAllocator* self, char** _Ptr)
	{
	}

	/// <summary>
	/// The gap between 1.0 and the next double, 2^-52.
	/// </summary>
	internal static double DoubleEpsilon()
	{
		return 2.2204460492503131E-16;
	}

	internal static double Hypot(double x, double y)
	{
		return _hypot(x, y);
	}

	/// <summary>
	/// Accurate log(1+x) for small x. When 1+x rounds to 1, x itself is returned, so 1e-20 gives
	/// 1e-20. Otherwise log(sum) is scaled by x/(sum-1), which cancels the rounding in forming sum.
	/// </summary>
	internal static double Log1p(double x)
	{
		double sum = x + 1.0;
		double difference = sum - 1.0;
		return (difference == 0.0) ? x : (Math.Log(sum) * x / difference);
	}

	/// <summary>
	/// asinh(|x|) = log1p(|x| + x*x/(1+sqrt(1+x*x))) with the sign restored afterward; 0 gives 0.
	/// This form avoids cancellation for small arguments.
	/// </summary>
	internal static double Asinh(double x)
	{
		double value = Math.Abs(x);
		double root = _hypot(1.0, value);
		value = Log1p((value / (root + 1.0) + 1.0) * value);
		return (x < 0.0) ? (-value) : value;
	}

	/// <summary>
	/// atanh(|x|) = 0.5*log1p(2|x|/(1-|x|)) with the sign restored. For 0.5 this is 0.5*log1p(2),
	/// about 0.549, and |x| equal to 1 gives infinity.
	/// </summary>
	internal static double Atanh(double x)
	{
		double value = Math.Abs(x);
		value = Log1p(value * 2.0 / (1.0 - value)) * 0.5;
		return (x < 0.0) ? (-value) : value;
	}

	internal static double Pi()
	{
		return 3.1415926535897931;
	}

	internal static double DegreesToRadians()
	{
		return 0.017453292519943295;
	}

	/// <summary>
	/// WGS84 semi-major axis in metres; the inverse flattening below belongs to the same ellipsoid.
	/// </summary>
	internal static double WgsSemiMajorAxis()
	{
		return 6378137.0;
	}

	internal static double WgsInverseFlattening()
	{
		return 298.257223563;
	}

	/// <summary>
	/// The UTM central scale factor.
	/// </summary>
	internal static double UtmScaleFactor()
	{
		return 0.9996;
	}

	internal static double One()
	{
		return 1.0;
	}

	internal static double Square(double x)
	{
		return x * x;
	}

	/// <summary>
	/// Returns tan(x), unless its sign disagrees with x's because x has passed a pole. In that case
	/// TanOverflow is returned with x's sign, so just past pi/2 gives +TanOverflow.
	/// </summary>
	internal static double TanWithOverflow(double x)
	{
		double tangent = Math.Tan(x);
		if (x >= 0.0)
		{
			return (tangent >= 0.0) ? tangent : TanOverflow;
		}
		return (tangent < 0.0) ? tangent : (-TanOverflow);
	}

	/// <summary>
	/// When the field at +16 is non-negative, this returns e*atanh(e*x) with e the value at +40.
	/// Otherwise it uses -e*atan(e*x), which gives a real result for that case.
	/// </summary>
	internal unsafe static double ComputeIsometricTerm(TransverseMercator* self, double x)
	{
		double result;
		if (*(double*)((long)self + 16L) >= 0.0)
		{
			result = Atanh(x * *(double*)((long)self + 40L)) * *(double*)((long)self + 40L);
		}
		else
		{
			double eccentricity = *(double*)((long)self + 40L);
			result = -(Math.Atan(eccentricity * x) * eccentricity);
		}
		return result;
	}

	internal static void InitializeTransverseMercatorTolerance()
	{
		// Works out to about 1.49e-9.
		TransverseMercatorTolerance = Math.Sqrt(DoubleEpsilon()) * 0.1;
	}

	internal unsafe static double* MaxOf(double* _Left, double* _Right)
	{
		double* result;
		if (*_Left < *_Right)
		{
			result = _Right;
		}
		else
		{
			result = _Left;
		}
		return result;
	}

	internal static double DoubleMin()
	{
		return 2.2250738585072014E-308;
	}

	internal static double Cbrt(double x)
	{
		double value = Math.Pow(Math.Abs(x), 1.0 / 3.0);
		return (x < 0.0) ? (-value) : value;
	}

	internal static double SquareOf(double x)
	{
		return x * x;
	}

	/// <summary>
	/// Applies a single shift of 360, so inputs must lie in [-540, 540) for a result in [-180,
	/// 180). 190 gives -170, and 180 gives -180.
	/// </summary>
	internal static double AngleNormalize(double x)
	{
		double result;
		if (x >= 180.0)
		{
			result = x - 360.0;
		}
		else if (x < -180.0)
		{
			result = x + 360.0;
		}
		else
		{
			result = x;
		}
		return result;
	}

	internal static double AngleRound(double x)
	{
		double value = Math.Abs(x);
		// Magnitudes below 1/16 pass through 1/16 - (1/16 - |x|), which rounds them to the spacing
		// of doubles near 1/16. Something as small as 1e-20 becomes exactly 0, so near-zero angles
		// don't carry noise.
		value = (value < 0.0625) ? (0.0625 - (0.0625 - value)) : value;
		return (x < 0.0) ? (-value) : value;
	}

	/// <summary>
	/// Scales the pair so that sin² + cos² = 1. A pair of zeros gives NaN.
	/// </summary>
	internal unsafe static void SinCosNormalize(double* sinx, double* cosx)
	{
		double sine = *sinx;
		double cosine = *cosx;
		double norm = _hypot(sine, cosine);
		*sinx = *sinx / norm;
		*cosx = *cosx / norm;
	}

	internal static double Sq(double x)
	{
		return x * x;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsInitialized(GeodesicLine* self)
	{
		// Geodesic lines are set up by InitializeGeodesicLine. The value at +40 must be positive
		// for ComputeGeodesicPosition to do any work.
		return *(double*)((long)self + 40L) > 0.0;
	}

	internal static void InitializeGeodesicTiny()
	{
		GeodesicTiny = Math.Sqrt(DoubleMin());
	}

	internal static void InitializeGeodesicTol1()
	{
		// GeodesicTol0 must already be set when this runs.
		GeodesicTol1 = GeodesicTol0 * 100.0;
	}

	internal static void InitializeGeodesicTol2()
	{
		GeodesicTol2 = Math.Sqrt(DoubleEpsilon());
	}

	internal static void InitializeGeodesicXThreshold()
	{
		// Depends on GeodesicTol2, so InitializeGeodesicTol2 has to run first.
		GeodesicXThreshold = GeodesicTol2 * 1000.0;
	}

	/// <summary>
	/// Clenshaw summation of c[0]*sin(2x) + c[1]*sin(4x) + ... + c[n-1]*sin(2n x) from sin x and
	/// cos x. factor is 2*cos(2x), and an odd n takes the last coefficient before the loop. With
	/// n=1 the loop is skipped and the result is c[0]*sin(2x).
	/// </summary>
	internal unsafe static double ClenshawSum(double sinx, double cosx, double* c, int n)
	{
		double factor = (cosx - sinx) * 2.0 * (sinx + cosx);
		double y0;
		if ((n & 1) != 0)
		{
			n--;
			y0 = c[n];
		}
		else
		{
			y0 = 0.0;
		}
		double y1 = 0.0;
		while (n != 0)
		{
			n--;
			y1 = y0 * factor - y1 + c[n];
			n--;
			y0 = y1 * factor - y0 + c[n];
		}
		// 2*sin x*cos x is sin(2x), the outer factor of the recurrence.
		return sinx * 2.0 * cosx * y0;
	}

	internal unsafe static GeodesicLine* CreateGeodesicLine(Geodesic* self, GeodesicLine* result, double lat1, double lon1, double azi1)
	{
		InitializeGeodesicLine(result, self, lat1, lon1, azi1);
		return result;
	}

	/// <summary>
	/// Takes the difference of the C1 and C2 series between the two sigma points and scales each by
	/// its A factor plus 1. It yields the arc-length term s12s, the reduced-length term m12a and
	/// m0, the difference of the two scales.
	/// </summary>
	internal unsafe static void ComputeReducedLengthTerms(Geodesic* self, double k1, double sig12, double ssig1, double csig1, double ssig2, double csig2, double cbet1, double cbet2, double* s12s, double* m12a, double* m0, double* tc, double* zc)
	{
		ComputeC1Coefficients(k1, tc);
		ComputeC2Coefficients(k1, zc);
		double a1m1 = ComputeA3Scale(k1);
		double a1 = a1m1 + 1.0;
		double b1 = (ClenshawSum(ssig2, csig2, tc, 5) - ClenshawSum(ssig1, csig1, tc, 5)) * a1;
		double a2m1 = ComputeA1Scale(k1);
		double b2 = (ClenshawSum(ssig2, csig2, zc, 5) - ClenshawSum(ssig1, csig1, zc, 5)) * (a2m1 + 1.0);
		double difference = a1m1 - a2m1;
		*m0 = difference;
		double ep2 = *(double*)((long)self + 32L);
		*m12a = Math.Sqrt(1.0 - cbet2 * cbet2 * ep2) * (csig1 * ssig2) - Math.Sqrt(1.0 - cbet1 * cbet1 * ep2) * (ssig1 * csig2) - (b1 - b2 + difference * sig12) * (*(double*)((long)self + 24L) * csig1 * csig2);
		*s12s = a1 * sig12 + b1;
	}

	/// <summary>
	/// Copies four constants from the Geodesic into +24..+48, then caches the starting latitude,
	/// longitude and azimuth. Auxiliary sines and cosines, series coefficients and the starting
	/// Clenshaw sums are also cached, so ComputeGeodesicPosition only has to evaluate at the far
	/// end.
	/// </summary>
	internal unsafe static GeodesicLine* InitializeGeodesicLine(GeodesicLine* self, Geodesic* g, double lat1, double lon1, double azi1)
	{
		*(double*)((long)self + 24L) = *(double*)g;
		*(double*)((long)self + 32L) = *(double*)((long)g + 8L);
		*(double*)((long)self + 40L) = *(double*)((long)g + 56L);
		*(double*)((long)self + 48L) = *(double*)((long)g + 24L);
		azi1 = AngleRound(AngleNormalize(azi1));
		double lon = AngleNormalize(lon1);
		*(double*)self = lat1;
		*(double*)((long)self + 8L) = lon;
		*(double*)((long)self + 16L) = azi1;
		double alp1 = azi1 * DegreesToRadians();
		// An azimuth of -180 gets an exact zero sine and 90 gets an exact zero cosine, instead of
		// tiny leftovers from sin and cos of rounded radians.
		double salp1 = (azi1 == -180.0) ? 0.0 : Math.Sin(alp1);
		double calp1 = (azi1 == 90.0) ? 0.0 : Math.Cos(alp1);
		double phi = lat1 * DegreesToRadians();
		double sbet1 = Math.Sin(phi) * *(double*)((long)self + 48L);
		// At a pole the cosine is replaced by GeodesicTiny, so later divisions stay finite and the
		// azimuth still defines a direction.
		double cbet1 = (Math.Abs(lat1) == 90.0) ? GeodesicTiny : Math.Cos(phi);
		double norm = _hypot(sbet1, cbet1);
		sbet1 /= norm;
		cbet1 /= norm;
		*(double*)((long)self + 56L) = cbet1 * salp1;
		*(double*)((long)self + 64L) = _hypot(calp1, sbet1 * salp1);
		*(double*)((long)self + 80L) = sbet1;
		*(double*)((long)self + 112L) = sbet1 * *(double*)((long)self + 56L);
		// When both sbet1 and calp1 are zero the starting sigma would have no defined direction,
		// so its cosine is set to 1.
		double csig1 = (sbet1 == 0.0 && calp1 == 0.0) ? 1.0 : (cbet1 * calp1);
		*(double*)((long)self + 120L) = csig1;
		*(double*)((long)self + 88L) = csig1;
		SinCosNormalize((double*)((long)self + 80L), (double*)((long)self + 88L));
		SinCosNormalize((double*)((long)self + 112L), (double*)((long)self + 120L));
		double calp0 = *(double*)((long)self + 64L);
		double k2 = calp0 * calp0 * *(double*)((long)g + 40L);
		*(double*)((long)self + 72L) = k2;
		// An expansion parameter that is small for any k2 0 or greater; k2 = 0 gives 0. It feeds
		// every coefficient series below.
		double eps = k2 / ((Math.Sqrt(k2 + 1.0) + 1.0) * 2.0 + k2);
		*(double*)((long)self + 128L) = ComputeA3Scale(eps);
		*(double*)((long)self + 136L) = ComputeA1Scale(eps);
		// The coefficient arrays sit back to back: five doubles at +176, five at +216, five at
		// +256 and four at +296. Changing a series length would overlap the next array.
		double* c1a = (double*)((long)self + 176L);
		ComputeC1Coefficients(eps, c1a);
		ComputeC1pCoefficients(eps, (double*)((long)self + 216L));
		double* c2a = (double*)((long)self + 256L);
		ComputeC2Coefficients(eps, c2a);
		double* c3a = (double*)((long)self + 296L);
		ComputeC3Coefficients(*(double*)((long)g + 16L), eps, c3a);
		*(double*)((long)self + 152L) = ClenshawSum(*(double*)((long)self + 80L), *(double*)((long)self + 88L), c1a, 5);
		*(double*)((long)self + 160L) = ClenshawSum(*(double*)((long)self + 80L), *(double*)((long)self + 88L), c2a, 5);
		double b11 = *(double*)((long)self + 152L);
		double s = Math.Sin(b11);
		double c = Math.Cos(b11);
		double ssig1 = *(double*)((long)self + 80L);
		double csig1Normalized = *(double*)((long)self + 88L);
		*(double*)((long)self + 96L) = ssig1 * c + csig1Normalized * s;
		*(double*)((long)self + 104L) = csig1Normalized * c - ssig1 * s;
		*(double*)((long)self + 144L) = ComputeReducedTerm(*(double*)((long)g + 16L), eps) * *(double*)((long)self + 56L);
		*(double*)((long)self + 168L) = ClenshawSum(*(double*)((long)self + 80L), *(double*)((long)self + 88L), c3a, 4);
		return self;
	}

	/// <summary>
	/// Moves s12 along the line, as a distance or, when arcmode is set, as an arc in degrees. It
	/// fills latitude, longitude, azimuth and reduced length at the far point. The return value is
	/// the other measure: arc degrees in distance mode, distance in arc mode. An uninitialized line
	/// returns 0 and leaves the outputs untouched.
	/// </summary>
	internal unsafe static double ComputeGeodesicPosition(GeodesicLine* self, double s12, double* lat2, double* lon2, double* azi2, double* m12, [MarshalAs(UnmanagedType.U1)] bool arcmode)
	{
		double b1 = *(double*)((long)self + 40L);
		if (!(b1 > 0.0))
		{
			return 0.0;
		}
		double sum1 = 0.0;
		double sig12;
		double ssig12;
		double csig12;
		if (arcmode)
		{
			sig12 = s12 * DegreesToRadians();
			double remainder = Math.Abs(s12);
			// The remainder of |s12| modulo 180 picks exact values. Multiples of 180 give a sine
			// of exactly 0, and remainder 90 (such as 90 or 270) gives a cosine of exactly 0.
			remainder = remainder - Math.Floor(remainder / 180.0) * 180.0;
			ssig12 = (remainder == 0.0) ? 0.0 : Math.Sin(sig12);
			csig12 = (remainder == 90.0) ? 0.0 : Math.Cos(sig12);
		}
		else
		{
			// Distance mode first scales s12 to a first-guess arc, then corrects it with the
			// inverse series stored at +216 relative to the starting sum at +152.
			double tau12 = s12 / ((*(double*)((long)self + 128L) + 1.0) * b1);
			double s = Math.Sin(tau12);
			double c = Math.Cos(tau12);
			double ctau1 = *(double*)((long)self + 104L);
			double stau1 = *(double*)((long)self + 96L);
			sum1 = -ClenshawSum(stau1 * c + ctau1 * s, ctau1 * c - stau1 * s, (double*)((long)self + 216L), 5);
			sig12 = tau12 - (sum1 - *(double*)((long)self + 152L));
			ssig12 = Math.Sin(sig12);
			csig12 = Math.Cos(sig12);
		}
		double ssig1 = *(double*)((long)self + 80L);
		double csig1 = *(double*)((long)self + 88L);
		double ssig2 = csig1 * ssig12 + ssig1 * csig12;
		double csig2 = csig1 * csig12 - ssig1 * ssig12;
		if (arcmode)
		{
			sum1 = ClenshawSum(ssig2, csig2, (double*)((long)self + 176L), 5);
		}
		double calp0 = *(double*)((long)self + 64L);
		double sbet2 = calp0 * ssig2;
		double cbet2 = _hypot(*(double*)((long)self + 56L), calp0 * csig2);
		double salp0 = *(double*)((long)self + 56L);
		double somg2 = salp0 * ssig2;
		double calp2 = *(double*)((long)self + 64L) * csig2;
		double comg1 = *(double*)((long)self + 120L);
		double somg1 = *(double*)((long)self + 112L);
		double omg12 = Math.Atan2(comg1 * somg2 - somg1 * csig2, somg1 * somg2 + comg1 * csig2);
		double lon12 = ((ClenshawSum(ssig2, csig2, (double*)((long)self + 296L), 4) - *(double*)((long)self + 168L) + sig12) * *(double*)((long)self + 144L) + omg12) / DegreesToRadians();
		*lat2 = Math.Atan2(sbet2, *(double*)((long)self + 48L) * cbet2) / DegreesToRadians();
		*lon2 = AngleNormalize(lon12 - Math.Floor(lon12 / 360.0 + 0.5) * 360.0 + *(double*)((long)self + 8L));
		*azi2 = 0.0 - Math.Atan2(-salp0, calp2) / DegreesToRadians();
		// The first-series integral from the start to this point is the current sum minus the
		// starting sum at +152, scaled by (value at +128 + 1).
		double ab1 = (sum1 - *(double*)((long)self + 152L)) * (*(double*)((long)self + 128L) + 1.0);
		double a2m1 = *(double*)((long)self + 136L);
		double ab2 = (ClenshawSum(ssig2, csig2, (double*)((long)self + 256L), 5) - *(double*)((long)self + 160L)) * (a2m1 + 1.0);
		double k2 = *(double*)((long)self + 72L);
		*m12 = (Math.Sqrt(ssig2 * ssig2 * k2 + 1.0) * (csig1 * ssig2) - Math.Sqrt(ssig1 * ssig1 * k2 + 1.0) * (ssig1 * csig2) - ((*(double*)((long)self + 128L) - a2m1) * sig12 + (ab1 - ab2)) * (csig1 * csig2)) * *(double*)((long)self + 40L);
		double result;
		if (arcmode)
		{
			result = ((*(double*)((long)self + 128L) + 1.0) * sig12 + ab1) * *(double*)((long)self + 40L);
		}
		else
		{
			result = sig12 / DegreesToRadians();
		}
		return result;
	}

	/// <summary>
	/// With k1 = 0 this returns 0. The four coefficient functions below also give all zeros at k1 =
	/// 0.
	/// </summary>
	internal static double ComputeA3Scale(double k1)
	{
		double eps2 = k1 * k1;
		return ((eps2 + 16.0) * eps2 * 0.015625 + k1) / (1.0 - k1);
	}

	internal unsafe static void ComputeC1Coefficients(double k1, double* t)
	{
		double eps2 = k1 * k1;
		double d = eps2;
		*t = ((6.0 - eps2) * eps2 - 16.0) * k1 * 0.03125;
		*(double*)((long)t + 8L) = (eps2 - 2.0) * d * 0.03125;
		d *= k1;
		*(double*)((long)t + 16L) = (eps2 * 9.0 - 16.0) * d / 768.0;
		d *= k1;
		*(double*)((long)t + 24L) = d * -5.0 * 0.001953125;
		*(double*)((long)t + 32L) = d * k1 * -7.0 / 1280.0;
	}

	internal unsafe static void ComputeC1pCoefficients(double k1, double* tp)
	{
		double eps2 = k1 * k1;
		double d = eps2;
		*tp = ((eps2 * 205.0 - 432.0) * eps2 + 768.0) * k1 / 1536.0;
		*(double*)((long)tp + 8L) = (30.0 - eps2 * 37.0) * d / 96.0;
		d *= k1;
		*(double*)((long)tp + 16L) = (116.0 - eps2 * 225.0) * d / 384.0;
		d *= k1;
		*(double*)((long)tp + 24L) = d * 539.0 / 1536.0;
		*(double*)((long)tp + 32L) = d * k1 * 3467.0 / 7680.0;
	}

	internal static double ComputeA1Scale(double k1)
	{
		double eps2 = k1 * k1;
		return (eps2 * 9.0 + 16.0) * eps2 * 0.015625 * (1.0 - k1) - k1;
	}

	internal unsafe static void ComputeC2Coefficients(double k1, double* t)
	{
		double eps2 = k1 * k1;
		double d = eps2;
		*t = ((eps2 + 2.0) * eps2 + 16.0) * k1 * 0.03125;
		*(double*)((long)t + 8L) = (eps2 + 6.0) * d * 0.03125;
		d *= k1;
		*(double*)((long)t + 16L) = (eps2 * 15.0 + 80.0) * d / 768.0;
		d *= k1;
		*(double*)((long)t + 24L) = d * 35.0 * 0.001953125;
		*(double*)((long)t + 32L) = d * k1 * 63.0 / 1280.0;
	}

	/// <summary>
	/// At k1 = 0, n becomes f and ratio becomes 0, so the result is -(1024/1024)*((2-f)*f/(2-f)) =
	/// -f. A zero n uses ratio 2 to avoid 0/0.
	/// </summary>
	internal static double ComputeReducedTerm(double f, double k1)
	{
		double n = (f - k1) / (1.0 - k1);
		double ratio = (n != 0.0) ? (k1 * 2.0 / n) : 2.0;
		double ratio2 = ratio * ratio;
		return -(((-(ratio2 * ratio2 * n) - ratio2 * 16.0) * (n * n * n) + 1024.0) * 0.0009765625 * ((2.0 - f) * f / (2.0 - n)));
	}

	/// <summary>
	/// Fills four coefficients, from h[0] to h[3], from f and k1. eps here is 2*k1, and higher
	/// entries get higher powers of it.
	/// </summary>
	internal unsafe static void ComputeC3Coefficients(double f, double k1, double* h)
	{
		double n = (f - k1) / (1.0 - k1);
		double ratio = (n != 0.0) ? (k1 * 2.0 / n) : 2.0;
		double ratio2 = ratio * ratio;
		double eps = k1 * 2.0;
		double negativeRatio2 = -ratio2;
		*h = ((((negativeRatio2 - 16.0) * n - ratio2 * 2.0 - 32.0) * n - 64.0) * n + 128.0) * eps * 0.0009765625;
		double d = eps * eps;
		*(double*)((long)h + 8L) = (((negativeRatio2 - 8.0) * n - 24.0) * n + 32.0) * d * 0.00048828125;
		d *= eps;
		*(double*)((long)h + 16L) = (10.0 - n * 9.0) * d / 3072.0;
		*(double*)((long)h + 24L) = d * eps * 7.0 * 0.0001220703125;
	}

	internal unsafe static void SwapDoubles(double* _Left, double* _Right)
	{
		double value = *_Left;
		*_Left = *_Right;
		*_Right = value;
	}

	/// <summary>
	/// Returns _Left on a tie.
	/// </summary>
	internal unsafe static double* MinOf(double* _Left, double* _Right)
	{
		double* result;
		if (*_Right < *_Left)
		{
			result = _Right;
		}
		else
		{
			result = _Left;
		}
		return result;
	}

	internal unsafe static double* ForwardDouble(double* _Arg)
	{
		return _Arg;
	}

	internal static double PolarScaleFactor()
	{
		// The UPS central scale factor.
		return 0.994;
	}

	internal static double Squared(double x)
	{
		return x * x;
	}

	internal unsafe static double ComputeIsometricTerm(PolarStereographic* self, double x)
	{
		double result;
		if (*(double*)((long)self + 16L) >= 0.0)
		{
			result = Atanh(x * *(double*)((long)self + 32L)) * *(double*)((long)self + 32L);
		}
		else
		{
			double eccentricity = *(double*)((long)self + 32L);
			result = -(Math.Atan(eccentricity * x) * eccentricity);
		}
		return result;
	}

	internal static void InitializeStereographicTolerance()
	{
		StereographicTolerance = Math.Sqrt(DoubleEpsilon()) * 0.1;
	}

	/// <summary>
	/// Polar stereographic forward projection. A southern point is handled by negating its
	/// latitude, reusing the north-pole formulas, and flipping the sign of y and gamma. The scale
	/// factor k uses the polar value k0 when the denominator drops below epsilon. At the north pole
	/// this gives x = y = 0 and k = k0.
	/// </summary>
	internal unsafe static void ForwardStereographic(PolarStereographic* self, [MarshalAs(UnmanagedType.U1)] bool northp, double lat, double lon, double* x, double* y, double* gamma, double* k)
	{
		double signedLat = northp ? lat : (-lat);
		double colatitude = (90.0 - signedLat) * DegreesToRadians();
		double cosColatitude = Math.Cos(colatitude);
		double tau = Math.Exp(ComputeIsometricTerm(self, cosColatitude)) * (Math.Tan(colatitude * 0.5) * 2.0);
		double scale = Math.Sin(colatitude) / Math.Sqrt(1.0 - cosColatitude * cosColatitude * *(double*)((long)self + 24L));
		double k0 = *(double*)((long)self + 56L);
		double a = *(double*)self;
		double rho = a * k0 * tau / *(double*)((long)self + 48L);
		*k = (scale < DoubleEpsilon()) ? k0 : (rho / (a * scale));
		double normalizedLon = AngleNormalize(lon);
		double lambda = normalizedLon * DegreesToRadians();
		*x = ((normalizedLon == -180.0) ? 0.0 : Math.Sin(lambda)) * rho;
		double signedRho = northp ? (-rho) : rho;
		*y = ((Math.Abs(normalizedLon) == 90.0) ? 0.0 : Math.Cos(lambda)) * signedRho;
		*gamma = northp ? normalizedLon : (-normalizedLon);
	}

	/// <summary>
	/// Inverts ForwardStereographic. The spherical estimate 2*atan(tau/2) is refined with Newton
	/// steps, at most five, and the loop stops early once a step is smaller than
	/// StereographicTolerance.
	/// </summary>
	internal unsafe static void InverseStereographic(PolarStereographic* self, [MarshalAs(UnmanagedType.U1)] bool northp, double x, double y, double* lat, double* lon, double* gamma, double* k)
	{
		double rho = _hypot(x, y);
		double tau = *(double*)((long)self + 48L) * rho / (*(double*)self * *(double*)((long)self + 56L));
		double colatitude = Math.Atan(tau * 0.5) * 2.0;
		int iteration = 0;
		do
		{
			double cosColatitude = Math.Cos(colatitude);
			double expTerm = Math.Exp(ComputeIsometricTerm(self, cosColatitude));
			double half = colatitude * 0.5;
			double cosHalf = Math.Cos(half);
			double step = -((Math.Tan(half) * 2.0 * expTerm - tau) / (*(double*)((long)self + 40L) * expTerm / ((1.0 - cosColatitude * cosColatitude * *(double*)((long)self + 24L)) * (cosHalf * cosHalf))));
			colatitude = step + colatitude;
			if (Math.Abs(step) < StereographicTolerance)
			{
				break;
			}
			iteration++;
		}
		while (iteration < 5);
		int hemisphere = northp ? 1 : -1;
		*lat = (90.0 - colatitude / DegreesToRadians()) * hemisphere;
		*lon = Math.Atan2(-x, northp ? (-y) : y) / -DegreesToRadians();
		double cosResult = Math.Cos(colatitude);
		// At the pole scale is 0, so k falls back to the polar value k0 rather than dividing by
		// zero.
		double scale = Math.Sin(colatitude) / Math.Sqrt(1.0 - cosResult * cosResult * *(double*)((long)self + 24L));
		*k = (scale == 0.0) ? (*(double*)((long)self + 56L)) : (rho / (*(double*)self * scale));
		*gamma = northp ? (*lon) : (-*lon);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsProcessAttached()
	{
		// uint.MaxValue counts as no recorded reason; 0 and 1 are the attaching and detaching
		// values these helpers test.
		return __native_dllmain_reason != uint.MaxValue;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsProcessDetaching()
	{
		return __native_dllmain_reason == 1u;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsProcessAttaching()
	{
		return __native_dllmain_reason == 0u;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsOutsideDllMain()
	{
		// True outside attach and detach, including when no reason is recorded.
		if (__native_dllmain_reason == uint.MaxValue)
		{
			return true;
		}
		return __native_dllmain_reason != 1u && __native_dllmain_reason != 0u;
	}

	internal static void ThrowNestedLoadException(Exception innerException, Exception nestedException)
	{
		throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	internal static void ThrowModuleLoadException(string errorMessage)
	{
		throw new ModuleLoadException(errorMessage);
	}

	internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
	{
		throw new ModuleLoadException(errorMessage, innerException);
	}

	internal static void RegisterUninitializer(EventHandler handler)
	{
		ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	[SecuritySafeCritical]
	internal unsafe static Guid ToGuid(_GUID* guid)
	{
		// Reads the native 16-byte layout in order: a 32-bit value, two 16-bit values, then eight
		// single bytes.
		return new Guid((uint)(*(int*)guid), *(ushort*)((long)guid + 4L), *(ushort*)((long)guid + 6L), *(byte*)((long)guid + 8L), *(byte*)((long)guid + 9L), *(byte*)((long)guid + 10L), *(byte*)((long)guid + 11L), *(byte*)((long)guid + 12L), *(byte*)((long)guid + 13L), *(byte*)((long)guid + 14L), *(byte*)((long)guid + 15L));
	}

	[SecuritySafeCritical]
	internal unsafe static int DisposeCookie(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsInitialization()
	{
		// Work remains when per-appdomain setup hasn't been entered, or when native setup exists,
		// the process hasn't entered and native startup is still uninitialized.
		return (HasPerAppDomainInit() && !AppDomainEntered) || (HasNativeInit() && !ProcessEntered && __native_startup_state == __enative_startup_state.__uninitialized);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsUninitialization()
	{
		return UninitializationNeeded;
	}

	internal static void ResetUnloadRegistered()
	{
		UnloadRegistered = 0;
	}

	internal static void ResetUnloadSignaled()
	{
		UnloadSignaled = 0;
	}

	internal static void ResetIsDefaultDomain()
	{
		IsDefaultDomain = false;
	}

	internal static void ResetPerProcessState()
	{
		InitializedPerProcess = Progress.State.Uninitialized;
	}

	internal static void ResetNativeState()
	{
		InitializedNative = Progress.State.Uninitialized;
	}

	internal static void ResetPerAppDomainState()
	{
		InitializedPerAppDomain = Progress.State.Uninitialized;
	}

	internal static void ResetVtableState()
	{
		InitializedVtables = Progress.State.Uninitialized;
	}

	[SecurityCritical]
	internal unsafe static void InitializeDefaultAppDomain(LanguageSupport* self)
	{
		// Each stage first stores its own failure message in the GC handle. If a later step
		// throws, InitializeModule reports the message of the stage that was running.
		SetGcHandleTarget((ManagedStringRoot*)self, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		RunDefaultAppDomainInitialization();
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void InitializeUninitializer(LanguageSupport* self)
	{
		SetGcHandleTarget((ManagedStringRoot*)self, "The C++ module failed to load during registration for the unload events.\n");
		RegisterUninitializer(new EventHandler(OnProcessExit));
	}

	[SecurityCritical]
	internal static void RunAppExitCallback()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Runs the exit callbacks and clears the appdomain flag. The C runtime is shut down with
	/// _cexit only when this module owns native startup, and the native state is then reset so a
	/// later load starts fresh.
	/// </summary>
	[SecurityCritical]
	internal unsafe static int ExitCallback(void* cookie)
	{
		_exit_callback();
		AppDomainEntered = false;
		if (NativeStartupOwned)
		{
			_cexit();
			__native_startup_state = __enative_startup_state.__uninitialized;
			NativeStartupOwned = false;
		}
		ProcessEntered = false;
		return 0;
	}

	[SecurityCritical]
	[PrePrepareMethod]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void OnProcessExit(object source, EventArgs arguments)
	{
		// Interlocked.Exchange lets only the first caller through. Only the caller that drops
		// PendingExitCount to zero also uninitializes the default domain.
		if (UnloadRegistered != 0 && Interlocked.Exchange(ref UnloadSignaled, 1) == 0)
		{
			bool lastExit = Interlocked.Decrement(ref PendingExitCount) == 0;
			RunAppExitCallback();
			if (lastExit)
			{
				UninitializeDefaultDomain();
			}
		}
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void Cleanup(LanguageSupport* self, Exception innerException)
	{
		// Runs after a failed load. An exception during cleanup is rethrown with both exceptions,
		// so the original cause stays visible.
		try
		{
			bool lastExit = Interlocked.Decrement(ref PendingExitCount) == 0;
			RunAppExitCallback();
			if (lastExit)
			{
				UninitializeDefaultDomain();
			}
		}
		catch (Exception nestedException)
		{
			ThrowNestedLoadException(innerException, nestedException);
		}
	}

	[SecurityCritical]
	internal unsafe static LanguageSupport* ConstructLanguageSupport(LanguageSupport* self)
	{
		// Allocates an empty GCHandle and stores it as a 32-bit value at self. SetGcHandleTarget
		// and GetGcHandleTarget use it for the current failure message.
		AllocateGcHandle((ManagedStringRoot*)self);
		return self;
	}

	[SecurityCritical]
	internal unsafe static void DestroyLanguageSupport(LanguageSupport* self)
	{
		FreeGcHandle((ManagedStringRoot*)self);
	}

	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	internal unsafe static void InitializeModule(LanguageSupport* self)
	{
		bool registered = false;
		// The increment sits in the finally of an empty try inside a constrained region. A thread
		// abort can't split the increment from setting registered, so Cleanup runs only when the
		// count really went up.
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetGcHandleTarget((ManagedStringRoot*)self, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref PendingExitCount);
				registered = true;
			}
			InitializeModuleCore(self);
		}
		catch (Exception innerException)
		{
			if (registered)
			{
				Cleanup(self, innerException);
			}
			// The message reported is whichever stage message was stored last in the handle.
			ThrowModuleLoadException(GetGcHandleTarget((ManagedStringRoot*)self), innerException);
		}
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal unsafe static ManagedStringRoot* AllocateGcHandle(ManagedStringRoot* self)
	{
		IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
		*(int*)self = (int)handle.ToPointer();
		return self;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeGcHandle(ManagedStringRoot* self)
	{
		// The handle is freed and the slot zeroed, so later reads see no handle.
		GCHandle handle = (GCHandle)new IntPtr(*(int*)self);
		handle.Free();
		*(int*)self = 0;
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal unsafe static ManagedStringRoot* SetGcHandleTarget(ManagedStringRoot* self, string t)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)self);
		handle.Target = t;
		return self;
	}

	[SecuritySafeCritical]
	internal unsafe static string GetGcHandleTarget(ManagedStringRoot* self)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)self);
		return (string)handle.Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static ValueType GetManagedValue()
	{
		if (ManagedValueHandle != null)
		{
			// Boxes a GCHandle rebuilt from the stored pointer; null means nothing is held.
			return GCHandle.FromIntPtr(new IntPtr(ManagedValueHandle));
		}
		return null;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void SetManagedValue(object value)
	{
		// The old handle value is cleared before StoreManagedValue saves the new object.
		ManagedValueHandle = null;
		StoreManagedValue(value);
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasManagedValue()
	{
		return GetLockObject() != null;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void EnterNativeScope()
	{
		// The first entry creates the lock object and resets the depth, and nested entries only
		// add to the depth.
		if (!HasManagedValue())
		{
			SetManagedValue(new object());
			NativeLockDepth = 0;
		}
		NativeLockDepth++;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void ExitNativeScope()
	{
		// Each ExitNativeScope must match an EnterNativeScope; at depth zero the lock object is
		// released.
		NativeLockDepth--;
		if (NativeLockDepth == 0)
		{
			ReleaseManagedValue();
		}
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void LockManagedValue()
	{
		Monitor.Enter(GetLockObject());
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void UnlockManagedValue()
	{
		Monitor.Exit(GetLockObject());
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryLockManagedValue()
	{
		// Locks only when a lock object exists, and reports whether it did, so the caller unlocks
		// only in that case.
		bool locked = false;
		if (HasManagedValue())
		{
			LockManagedValue();
			locked = true;
		}
		return locked;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryUnlockManagedValue()
	{
		bool unlocked = false;
		if (HasManagedValue())
		{
			UnlockManagedValue();
			unlocked = true;
		}
		return unlocked;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryInitializeNativeState()
	{
		EnterNativeScope();
		return HasManagedValue();
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void ReleaseNativeState()
	{
		ExitNativeScope();
	}

	/// <summary>
	/// Appends func to an exit list whose begin and end are stored encoded. It returns 0 on success
	/// and -1 for a null func, when no lock object exists, or when the list can't grow.
	/// </summary>
	[SecurityCritical]
	internal unsafe static int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e)
	{
		delegate*<void> registered = null;
		if (func == null)
		{
			return -1;
		}
		if (TryLockManagedValue())
		{
			try
			{
				try
				{
					delegate*<void>* begin = (delegate*<void>*)DecodePointer((void*)(*(int*)__ponexitbegin_e));
					delegate*<void>* end = (delegate*<void>*)DecodePointer((void*)(*(int*)__ponexitend_e));
					// Each entry takes 4 bytes, so used/4 is the number of entries. The list is
					// full when size-1 is less than that number.
					int used = (int)((byte*)end - (byte*)begin);
					if ((uint)(*(int*)__pexit_list_size - 1) < ((uint)used >> 2))
					{
						try
						{
							// Grows by the current byte size, capped at 2048 bytes, with the slot
							// count growing to match. A size of 32 goes to 64 slots, 512 to 1024,
							// and 1024 to 1536.
							uint bytes = (uint)(*(int*)__pexit_list_size * 4);
							uint growth = (bytes < 2048u) ? bytes : 2048u;
							IntPtr block = Marshal.ReAllocHGlobal(new IntPtr(begin), new IntPtr((int)(bytes + growth)));
							end = (delegate*<void>*)((byte*)block.ToPointer() + used);
							begin = (delegate*<void>*)block.ToPointer();
							uint size = (uint)(*(int*)__pexit_list_size);
							uint extra = (512u < size) ? 512u : size;
							*(int*)__pexit_list_size = (int)(size + extra);
						}
						catch (OutOfMemoryException)
						{
							// If the larger growth fails, the list is retried with room for just 4
							// more entries.
							IntPtr block = Marshal.ReAllocHGlobal(new IntPtr(begin), new IntPtr(*(int*)__pexit_list_size * 4 + 16));
							end = (delegate*<void>*)((byte*)block.ToPointer() + ((byte*)end - (byte*)begin));
							begin = (delegate*<void>*)block.ToPointer();
							*(int*)__pexit_list_size = *(int*)__pexit_list_size + 4;
						}
					}
					*(int*)end = (int)(void*)func;
					end = (delegate*<void>*)((byte*)end + 4);
					registered = func;
					*(int*)__ponexitbegin_e = (int)EncodePointer(begin);
					*(int*)__ponexitend_e = (int)EncodePointer(end);
				}
				catch (OutOfMemoryException)
				{
				}
			}
			finally
			{
				TryUnlockManagedValue();
			}
			if (registered != null)
			{
				return 0;
			}
		}
		return -1;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static int _initatexit_m()
	{
		int result = 0;
		if (TryInitializeNativeState())
		{
			// 128 bytes hold 32 entries of 4 bytes; begin equals end while the list is empty.
			IntPtr ptr = Marshal.AllocHGlobal(128);
			OnExitBegin = (delegate*<void>*)EncodePointer(ptr.ToPointer());
			OnExitEnd = OnExitBegin;
			ExitListSize = 32u;
			result = 1;
		}
		return result;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		if (TryInitializeNativeState())
		{
			IntPtr ptr = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(ptr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		// Returns 1 even when the native state couldn't be set up, unlike _initatexit_m.
		return 1;
	}

	/// <summary>
	/// A facet node holds the next node at +0 and the facet at +4, both as 32-bit values.
	/// </summary>
	internal unsafe static _Fac_node* ConstructFacetNode(_Fac_node* self, _Fac_node* _Nextarg, _Facet_base* _Facptrarg)
	{
		*(int*)self = (int)_Nextarg;
		*(int*)((long)self + 4L) = (int)_Facptrarg;
		return self;
	}

	internal unsafe static void TidyFacets(_Fac_tidy_reg_t* self)
	{
		// Pops nodes from the head until the list is empty, destroying and freeing each one.
		while (FacetListHead != null)
		{
			_Fac_node* node = FacetListHead;
			FacetListHead = (_Fac_node*)(*(int*)FacetListHead);
			DestroyFacetNode(node);
			delete(node);
		}
	}

	internal unsafe static void* DeleteFacetNode(_Fac_node* self, uint flags)
	{
		DestroyFacetNode(self);
		// Bit 1 of flags decides whether the node's memory is freed after destruction.
		if ((flags & 1) != 0)
		{
			delete(self);
		}
		return self;
	}

	internal unsafe static void RegisterFacetCleanup()
	{
		// Queues FacetCleanup on the exit list built by _atexit_helper.
		_atexit_m((delegate*<void>)(&FacetCleanup));
	}

	/// <summary>
	/// Pushes the facet onto the front of the list in a new 8-byte node that points at the old
	/// head.
	/// </summary>
	internal unsafe static void RegisterFacet(_Facet_base* _This)
	{
		_Fac_node* node = (_Fac_node*)@new(8u);
		bool constructed = false;
		_Fac_node* result;
		try
		{
			if (node != null)
			{
				*(int*)node = (int)FacetListHead;
				*(int*)((long)node + 4L) = (int)_This;
				result = node;
			}
			else
			{
				result = null;
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(node);
			}
		}
		FacetListHead = result;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// Treats the pointer value as a metadata token, resolves it against this module and returns
	/// the native entry point of the resulting method.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
	{
		ModuleHandle moduleHandle = GetThisModuleHandle();
		RuntimeMethodHandle runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)(void*)methodToken);
		IntPtr functionPointer = runtimeMethodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}
}
