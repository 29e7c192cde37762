using System;
using System.Runtime.InteropServices;

namespace StandaloneSymbolParser
{
	public partial class PS3SymbolParser : SymbolParser
	{
		unsafe private FCommandLineWrapper* CmdLineProcess = null;
		private String ExecutablePath = null;

		/// <summary>
		/// Clears the pointer after deletion so a later call from Dispose or finalization does not
		/// delete it twice.
		/// </summary>
		unsafe private void RelAddrToSym()
		{
			if ( CmdLineProcess != null )
			{
				FCommandLineWrapper* CmdLine = CmdLineProcess;
				DeleteCommandLineWrapper(CmdLine);
				CmdLineProcess = null;
			}
		}

		private void __Dispose()
		{
			RelAddrToSym();
			GC.SuppressFinalize(this);
		}

		unsafe public override void UnloadSymbols()
		{
			释放源文件管理器(CmdLineProcess);
		}

		/// <summary>
		/// Avoids doubled parentheses when the tool already returns a signature: "Foo(int)" stays
		/// as is, "Foo" becomes "Foo()".
		/// </summary>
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
				// The finally ensures base cleanup runs even if releasing the command-line wrapper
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
