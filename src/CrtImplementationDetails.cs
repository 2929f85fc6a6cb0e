using System;
using System.Runtime.InteropServices;

// The module start and exit support that Module1's start members use.
namespace CrtImplementationDetails
{
	internal class Progress
	{
		internal enum State
		{
			Uninitialized
		}
	}

	/// <summary>
	/// Holds, through a GCHandle in its first four bytes, the message for the start stage now
	/// running.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct LanguageSupport
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct ManagedStringRoot
	{
	}

	internal class ModuleLoadException : Exception
	{
		public ModuleLoadException(string message)
			: base(message)
		{
		}

		public ModuleLoadException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	/// <summary>
	/// Carries the exception that stopped the load as InnerException and the one raised while
	/// cleaning up after it as NestedException.
	/// </summary>
	internal class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
			: base(message, innerException)
		{
			NestedException = nestedException;
		}

		public Exception NestedException { get; set; }
	}

	/// <summary>
	/// Runs the registered handlers once, on process exit or when the domain unloads.
	/// </summary>
	internal class ModuleUninitializer
	{
		internal static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

		private ModuleUninitializer()
		{
		}

		internal void AddHandler(EventHandler handler)
		{
			AppDomain.CurrentDomain.ProcessExit += handler;
			AppDomain.CurrentDomain.DomainUnload += handler;
		}
	}

	internal class ThisModule
	{
	}
}
