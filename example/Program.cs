using System;
using StandaloneSymbolParser;

// Resolves the hex addresses on the command line and prints each line as FormatCallstackLine gives it:
//   ps3 <elf> <address>...
//   xenon <image> <base> <size> <address>...
public static class Program
{
	public static Int32 Main(String[] Args)
	{
		Boolean bXenon = Args[0] == "xenon";
		ModuleInfo[] Modules = null;
		Int32 FirstAddress = 2;

		if ( bXenon )
		{
			Modules = new ModuleInfo[] { new ModuleInfo(Convert.ToUInt64(Args[2], 16), Convert.ToUInt32(Args[3], 16), 0, Guid.Empty, Args[1]) };
			FirstAddress = 4;
		}

		using ( SymbolParser Parser = bXenon ? new XenonSymbolParser() : new PS3SymbolParser() )
		{
			if ( !Parser.LoadSymbols(Args[1], Modules) )
			{
				Console.WriteLine("No symbols could be loaded for {0}", Args[1]);
				return 1;
			}

			for ( Int32 ArgIndex = FirstAddress; ArgIndex < Args.Length; ArgIndex++ )
			{
				String FileName = String.Empty;
				String Function = String.Empty;
				Int32 LineNumber = 0;

				Parser.ResolveAddressToSymboInfo(Convert.ToUInt64(Args[ArgIndex], 16), ref FileName, ref Function, ref LineNumber);
				Console.Write(Parser.FormatCallstackLine(FileName, Function, LineNumber));
			}
		}

		return 0;
	}
}
