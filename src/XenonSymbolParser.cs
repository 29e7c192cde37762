/*
 * Resolves addresses by loading one native debug session per module and picking the session whose
 * address range contains the address. LoadSymbols appends a ModuleSymbolSession for each module
 * whose image is found. Sessions accumulate until UnloadSymbols disposes and clears them all.
 * Resolution always fills the outputs, falling back to "???" and the hex address, and it reports
 * through its return value whether a session actually found a symbol.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using static StandaloneSymbolParser.DbgHelp;

namespace StandaloneSymbolParser
{
	public partial class XenonSymbolParser : SymbolParser
	{
		private List<ModuleSymbolSession> SymbolSessions = new List<ModuleSymbolSession>();

		static unsafe private HINSTANCE__* DbgLibraryHandle = null;

		static XenonSymbolParser()
		{
		}

		public XenonSymbolParser()
		{
			
		}

		private void __Dispose()
		{
			if ( SymbolSessions.Count > 0 )
			{
				UnloadSymbols();
			}
		}

		/// <summary>
		/// Images are searched beside ExePath and in SymbolServer; a module found nowhere is left out.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		unsafe public override Boolean LoadSymbols(String ExePath, ModuleInfo[] Modules)
		{
			// The search path is the executable's folder, then SymbolServer, separated by ';'. For
			// example, "C:\Game\Foo.exe" gives "C:\Game;" followed by the server path.
			String SearchPath = String.Format("{0};{1}", System.IO.Path.GetDirectoryName(ExePath), SymbolServer);
			Boolean bLoaded = false;

			foreach ( ModuleInfo Module in Modules )
			{
				IDiaSession* Session = IDiaSession.loadDataForExe(Module.ImageName, SearchPath);
				if ( Session != null )
				{
					// The load address is set to the module's runtime base so that virtual
					// addresses passed later match this session.
					Session->put_loadAddress(Module.BaseOfImage);
					SymbolSessions.Add(new ModuleSymbolSession(Session, Module));
					bLoaded = true;
				}
			}

			// The result is true if at least one module loaded, and false for an empty array.
			return bLoaded;
		}

		unsafe public override void UnloadSymbols()
		{
			foreach ( ModuleSymbolSession iter in SymbolSessions )
			{
				if ( iter != null )
				{
					iter.Dispose();
				}
			}

			SymbolSessions.Clear();

			//Remove all PDBs from our symbol processing pool
			SymCleanup(this.GetHashCode());
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override Boolean ResolveAddressToSymboInfo(UInt64 Address, ref String OutFileName, ref String OutFunction, ref Int32 OutLineNumber)
		{
			// The outputs are reset first, so stale caller values never leak through when no
			// session matches.
			OutFileName = String.Empty;
			OutFunction = String.Empty;
			OutLineNumber = 0;

			Boolean bFoundSymbol = false;

			foreach ( ModuleSymbolSession iter in SymbolSessions )
			{
				//Only the module whose address range holds the address can resolve it
				if ( Address > iter.ModuleInformation.BaseOfImage && Address < iter.ModuleInformation.BaseOfImage + iter.ModuleInformation.ImageSize )
				{
					bFoundSymbol = iter.GetSymbolInformation(Address, ref OutFileName, ref OutFunction, ref OutLineNumber);
					break;
				}
			}
			if ( OutFileName == String.Empty )
			{
				OutFileName = "???";
			}
			if ( OutFunction == String.Empty )
			{
				// When no function was found, it falls back to the address in hex, so 0x82001234
				// becomes "82001234".
				OutFunction = Address.ToString("X");
			}

			return bFoundSymbol;
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
		{
			if ( disposing )
			{
				try
				{
					__Dispose();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				// On the finalizer path the sessions are not unloaded here. Each
				// ModuleSymbolSession has its own finalizer that releases its pointer.
				base.Dispose(false);
			}
		}
	}
}
