using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using CrtImplementationDetails;
using std;

internal unsafe partial class Module1
{
	/// <summary>
	/// uint.MaxValue: this code never runs inside DllMain.
	/// </summary>
	internal static uint __native_dllmain_reason = uint.MaxValue;

	[FixedAddressValueType]
	internal static __enative_startup_state __native_startup_state;

	[FixedAddressValueType]
	internal static bool ProcessEntered;

	[FixedAddressValueType]
	internal static bool AppDomainEntered;

	[FixedAddressValueType]
	internal static bool NativeStartupOwned;

	[FixedAddressValueType]
	internal static bool UninitializationNeeded;

	[FixedAddressValueType]
	internal static int PendingExitCount;

	[FixedAddressValueType]
	internal static delegate*<void>* OnExitBegin;

	[FixedAddressValueType]
	internal static delegate*<void>* OnExitEnd;

	[FixedAddressValueType]
	internal static uint ExitListSize;

	internal static _Fac_node* FacetListHead;

	internal static double TanOverflow;

	internal static double TransverseMercatorTolerance;

	internal static double GeodesicTiny;

	internal static double GeodesicTol0;

	internal static double GeodesicTol1;

	internal static double GeodesicTol2;

	internal static double GeodesicXThreshold;

	internal static double StereographicTolerance;

	/// <summary>
	/// The empty conversion state that a file buffer starts with.
	/// </summary>
	internal static int InitialConversionState;

	/// <summary>
	/// The module initializer: every member of the program runs after the start below.
	/// </summary>
	[SecuritySafeCritical]
	static Module1()
	{
		LanguageSupport languageSupport;
		ConstructLanguageSupport(&languageSupport);
		try
		{
			InitializeModule(&languageSupport);
		}
		finally
		{
			DestroyLanguageSupport(&languageSupport);
		}
	}

	[STAThread]
	internal static int Main(string[] args)
	{
		return main(args);
	}

	/// <summary>
	/// Each stage first names itself in the handle, so a failure reports where the start stopped.
	/// The tolerances are set in dependency order: GeodesicTol1 reads GeodesicTol0, and
	/// GeodesicXThreshold reads GeodesicTol2.
	/// </summary>
	[SecurityCritical]
	internal static void InitializeModuleCore(LanguageSupport* self)
	{
		InitializeDefaultAppDomain(self);
		SetGcHandleTarget((ManagedStringRoot*)self, "The C++ module failed to load while running its static initializers.\n");
		GeodesicTol0 = DoubleEpsilon();
		InitializeTransverseMercatorTolerance();
		InitializeGeodesicTiny();
		InitializeGeodesicTol1();
		InitializeGeodesicTol2();
		InitializeGeodesicXThreshold();
		InitializeStereographicTolerance();
		TanOverflow = 1.0 / (DoubleEpsilon() * DoubleEpsilon());
		InitializeUninitializer(self);
		UnloadRegistered = 1;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasPerAppDomainInit()
	{
		return true;
	}

	/// <summary>
	/// No native C runtime start runs in this module; its initializers are all managed.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasNativeInit()
	{
		return false;
	}

	[SecurityCritical]
	internal static void RunDefaultAppDomainInitialization()
	{
		IsDefaultDomain = AppDomain.CurrentDomain.IsDefaultAppDomain();
		AppDomainEntered = true;
		UninitializationNeeded = true;
	}

	[SecurityCritical]
	internal static void UninitializeDefaultDomain()
	{
		if (UninitializationNeeded)
		{
			ExitCallback(null);
			UninitializationNeeded = false;
		}
	}

	/// <summary>
	/// The list exists only once _initatexit_m has given it a size; until then its pointer fields
	/// are left untouched.
	/// </summary>
	[SecurityCritical]
	internal static void _exit_callback()
	{
		if (ExitListSize != 0u)
		{
			RunExitList(false);
			ExitListSize = 0u;
		}
	}

	[SecurityCritical]
	internal static void _app_exit_callback()
	{
		if (__exit_list_size_app_domain != 0u)
		{
			RunExitList(true);
			__exit_list_size_app_domain = 0u;
		}
	}

	/// <summary>
	/// Calls the entries of the module's or the domain's exit list from the last registered to
	/// the first, then frees the list. The list keeps four-byte entries between its encoded begin
	/// and end. Kept out of line: Mono cannot compile a method that touches a pointer to a function
	/// pointer, so only a program that built a list reaches this.
	/// </summary>
	[SecurityCritical]
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void RunExitList(bool appDomain)
	{
		fixed (delegate*<void>** appBegin = &__onexitbegin_app_domain, appEnd = &__onexitend_app_domain, moduleBegin = &OnExitBegin, moduleEnd = &OnExitEnd)
		{
			delegate*<void>** onExitBegin = appDomain ? appBegin : moduleBegin;
			delegate*<void>** onExitEnd = appDomain ? appEnd : moduleEnd;
			if (*onExitBegin == null)
			{
				return;
			}
			byte* begin = (byte*)DecodePointer((void*)(*(int*)onExitBegin));
			byte* end = (byte*)DecodePointer((void*)(*(int*)onExitEnd));
			for (byte* entry = end - 4; entry >= begin; entry -= 4)
			{
				delegate*<void> function = (delegate*<void>)(void*)(*(int*)entry);
				if (function != null)
				{
					function();
				}
			}
			Marshal.FreeHGlobal(new IntPtr(begin));
			*onExitBegin = null;
			*onExitEnd = null;
		}
	}

	[SecurityCritical]
	internal static int _atexit_m(delegate*<void> func)
	{
		fixed (uint* size = &ExitListSize)
		{
			fixed (delegate*<void>** end = &OnExitEnd)
			{
				fixed (delegate*<void>** begin = &OnExitBegin)
				{
					return _atexit_helper(func, size, end, begin);
				}
			}
		}
	}

	internal static void FacetCleanup()
	{
		_Fac_tidy_reg_t registration;
		TidyFacets(&registration);
	}

	/// <summary>
	/// A node owns the facet it holds at +4, which goes with it.
	/// </summary>
	internal static void DestroyFacetNode(_Fac_node* self)
	{
		uint facet = (uint)(*(int*)((long)self + 4L));
		if (facet != 0)
		{
			delete((void*)facet);
		}
	}

	/// <summary>
	/// Keeps value alive behind a GCHandle whose value is stored in ManagedValueHandle.
	/// </summary>
	[SecurityCritical]
	internal static void StoreManagedValue(object value)
	{
		ManagedValueHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
	}

	[SecurityCritical]
	internal static object GetLockObject()
	{
		if (ManagedValueHandle == null)
		{
			return null;
		}
		return GCHandle.FromIntPtr(new IntPtr(ManagedValueHandle)).Target;
	}

	[SecurityCritical]
	internal static void ReleaseManagedValue()
	{
		if (ManagedValueHandle != null)
		{
			GCHandle.FromIntPtr(new IntPtr(ManagedValueHandle)).Free();
			ManagedValueHandle = null;
		}
	}

	/// <summary>
	/// Creates the locale's codecvt facet and registers it, so FacetCleanup frees it at exit.
	/// </summary>
	internal static CharCodecvt* UseCodecvtFacet(locale* _Loc)
	{
		locale.facet* facet = null;
		axs(&facet, _Loc);
		RegisterFacet((_Facet_base*)facet);
		return (CharCodecvt*)facet;
	}

	/// <summary>
	/// self is the stream's ios part at +80; its string buffer starts 64 bytes before it.
	/// </summary>
	internal static void DestroyStringBuffer(StringStream* self)
	{
		TidyStringBuffer((StringBuffer*)((long)self - 64L));
	}

	/// <summary>
	/// self is the stream's ios part at +120; its file buffer starts 96 bytes before it, so the
	/// FILE slot is 16 bytes back. A file the buffer opened (flag at +76) is closed, and the slot
	/// cleared so the stream no longer reads as open.
	/// </summary>
	internal static void DestroyFileStreamBase(NativeFileStream* self)
	{
		FileBuffer* buffer = (FileBuffer*)((long)self - 96L);
		uint file = (uint)(*(int*)((long)buffer + 80L));
		if (file != 0 && *(sbyte*)((long)buffer + 76L) != 0)
		{
			fclose((_iobuf*)file);
		}
		*(int*)((long)buffer + 80L) = 0;
	}

	/// <summary>
	/// Opens filename by the stream mode bits (1 in, 2 out, 16 truncate, 32 binary) and attaches it
	/// to the file buffer at +24, so the FILE slot at +104 is non-zero exactly when the open
	/// worked.
	/// </summary>
	internal static void OpenFile(NativeFileStream* self, sbyte* filename, int mode, int prot)
	{
		_iobuf* file = axu(filename, mode, prot);
		if (file != null)
		{
			InitializeFileBuffer((FileBuffer*)((long)self + 24L), file, FileBuffer._Initfl._Openfl);
		}
		else
		{
			*(int*)((long)self + 104L) = 0;
		}
	}
}
