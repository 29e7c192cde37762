// Stand-ins for Windows' module handle type and dbghelp, which this machine lacks.
using System;

namespace StandaloneSymbolParser
{
	public struct HINSTANCE__
	{
	}

	public static class DbgHelp
	{
		// Nothing to free: the DIA stand-in keeps no dbghelp state.
		public static Boolean SymCleanup(Int64 Process)
		{
			return true;
		}
	}
}
