/*
 * Resolves addresses for one executable by running the external tool ppu-lv2-addr2line. The tool
 * is started with -f (print function names), -C (demangle) and -e (the executable). LoadSymbols
 * starts the tool, and each ResolveAddressToSymboInfo call writes one hex address line and reads
 * the reply. UnloadSymbols only stops the process. The wrapper's memory is freed by RelAddrToSym,
 * which runs on the next LoadSymbols or on Dispose.
 */
using System;
using System.Runtime.InteropServices;

namespace StandaloneSymbolParser
{
	public partial class PS3SymbolParser : SymbolParser
	{
		unsafe private FCommandLineWrapper* CmdLineProcess = null;
		private String ExecutablePath = null;

		unsafe private void RelAddrToSym()
		{
			if ( CmdLineProcess != null )
			{
				// The wrapper is stopped and its unmanaged memory freed, and the field is then
				// nulled so it is never freed twice.
				DeleteCommandLineWrapper(CmdLineProcess);
				CmdLineProcess = null;
			}
		}

		private void __Dispose()
		{
			RelAddrToSym();
			GC.SuppressFinalize(this);
		}

		unsafe private static void DeleteCommandLineWrapper(FCommandLineWrapper* CmdLine)
		{
			CmdLine->Stop();
			// The pointer must be non-null and allocated with AllocHGlobal, because FreeHGlobal
			// releases it. Both callers check for null first.
			Marshal.FreeHGlobal((IntPtr)CmdLine);
		}

		// Stops the tool; the wrapper stays for RelAddrToSym to free.
		unsafe private static void StopCommandLineWrapper(FCommandLineWrapper* CmdLine)
		{
			if ( CmdLine != null )
			{
				CmdLine->Stop();
			}
		}

		// A PS3 program is one ELF, so Modules is not used.
		[return: MarshalAs(UnmanagedType.U1)]
		unsafe public override Boolean LoadSymbols(String ExePath, ModuleInfo[] Modules)
		{
			// Any wrapper from an earlier load is freed before a new one is started.
			RelAddrToSym();
			ExecutablePath = ExePath;

			if ( !System.IO.File.Exists(ExecutablePath) )
			{
				// A missing file leaves CmdLineProcess null, so later lookups return false.
				return false;
			}

			CmdLineProcess = FCommandLineWrapper.Start("ppu-lv2-addr2line", "-f", "-C", "-e", ExecutablePath);
			return true;
		}

		unsafe public override void UnloadSymbols()
		{
			StopCommandLineWrapper(CmdLineProcess);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		unsafe public override Boolean ResolveAddressToSymboInfo(UInt64 Address, ref String OutFileName, ref String OutFunction, ref Int32 OutLineNumber)
		{
			// An address of 4096 is sent as "0x1000". A failed write returns false without reading
			// a reply.
			if ( CmdLineProcess == null || !CmdLineProcess->WriteLine(String.Format("0x{0:X}", Address)) )
			{
				return false;
			}

			return CmdLineProcess->ReadSymbol(ref OutFileName, ref OutFunction, ref OutLineNumber);
		}

		public override String FormatCallstackLine(String FileName, String Function, Int32 LineNumber)
		{
			//Append () to the function unless it already ends with them
			String AppendedFunction = null;
			
			if ( Function.EndsWith(")") )
			{
				AppendedFunction = Function;
			}
			else
			{
				AppendedFunction = String.Format("{0}()", Function);
			}

			//Don't Localize
			return String.Format("{0} [{1}:{2}]\r\n", AppendedFunction, FileName.Length > 0 ? FileName : "???", LineNumber);
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
		{
			if ( disposing )
			{
				// The finally block makes sure the base cleanup runs even if releasing the wrapper
				// throws.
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
				try
				{
					RelAddrToSym();
				}
				finally
				{
					base.Dispose(false);
				}
			}
		}
	}
}
