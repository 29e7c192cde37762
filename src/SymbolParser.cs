/*
 * Defines the shared contract for platform symbol parsers. Subclasses load symbols for an
 * executable and its modules, resolve addresses to file, function and line, and unload them. The
 * base class holds the symbol server path used for searching, a default callstack line format, and
 * the standard Dispose and finalizer pattern that subclasses extend.
 */
using System;
using System.Runtime.InteropServices;

namespace StandaloneSymbolParser
{
	public abstract class SymbolParser : IDisposable
	{
		/// <summary>
		/// This is a fixed default path. Subclasses may read it as the symbol search location.
		/// </summary>
		protected String DefaultSymbolServer = @"R:\BuilderSymbols";
		public String SymbolServer
		{
			get
			{
				return DefaultSymbolServer;
			}
			set
			{
				// Null is rejected, so SymbolServer is never null.
				if ( value == null )
				{
					throw new System.ArgumentNullException("value");
				}

				DefaultSymbolServer = value;
			}
		}

		public SymbolParser()
		{
		}

		~SymbolParser()
		{
			Dispose(false);
		}

		private void __Dispose()
		{
		}

		public virtual String FormatCallstackLine(String FileName, String Function, Int32 LineNumber)
		{
			//Don't Localize
			return String.Format("{0}() [{1}:{2}]\r\n", Function, FileName.Length > 0 ? FileName : "???", LineNumber);
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
		{
			if ( disposing )
			{
				__Dispose();
			}
		}

		public void Dispose()
		{
			// Suppressing finalization after a full dispose stops the finalizer from running
			// Dispose(false) later.
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public abstract Boolean LoadSymbols(String ExePath, ModuleInfo[] Modules);
		public abstract void UnloadSymbols();

		[return: MarshalAs(UnmanagedType.U1)]
		public abstract Boolean ResolveAddressToSymboInfo(UInt64 Address, ref String OutFileName, ref String OutFunction, ref Int32 OutLineNumber);
	}
}
