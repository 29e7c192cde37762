/*
 * Compiles a small C++ program into an ELF with debug data and uses nm to find the function
 * addresses. Checks that PS3SymbolParser resolves each address to the line of the function's
 * opening brace. Also checks that it fails on a missing ELF or after unload, and how it formats
 * callstack lines.
 */
using System;
using System.IO;
using StandaloneSymbolParser;
using Xunit;

public class PS3SymbolParserTests
{
	private static readonly String Folder = Tools.NewFolder();
	private static readonly String Elf = Path.Combine(Folder, "game.elf");
	private static readonly String Symbols;

	static PS3SymbolParserTests()
	{
		File.WriteAllText(Path.Combine(Folder, "game.cpp"), "int Twice(int V)\n{\n\treturn V * 2;\n}\n\nextern \"C\" int entry()\n{\n\treturn Twice(21);\n}\n");
		Tools.Run(Folder, "g++", "-g -nostdlib -Wl,-e,entry game.cpp -o game.elf");
		Symbols = Tools.Run(Folder, "nm", "game.elf");
	}

	private static UInt64 AddressOf(String Symbol)
	{
		// nm prints "address type name", so the hex before the first space is the address; a
		// symbol on no line throws.
		foreach ( String Line in Symbols.Split('\n') )
		{
			if ( Line.EndsWith(" " + Symbol) )
			{
				return Convert.ToUInt64(Line.Substring(0, Line.IndexOf(' ')), 16);
			}
		}
		throw new ArgumentException(Symbol);
	}

	[Fact]
	public void ResolvesEachFunctionToItsSourceLine()
	{
		using ( PS3SymbolParser Parser = new PS3SymbolParser() )
		{
			Assert.True(Parser.LoadSymbols(Elf, null));
			Assert.Equal((true, Path.Combine(Folder, "game.cpp"), "Twice(int)", 2), Tools.Resolve(Parser, AddressOf("_Z5Twicei")));
			Assert.Equal((true, Path.Combine(Folder, "game.cpp"), "entry", 7), Tools.Resolve(Parser, AddressOf("entry")));
			// An address with no symbol behind it must report not found.
			Assert.False(Tools.Resolve(Parser, 0x10).Item1);
		}
	}

	[Fact]
	public void LoadsOnlyAnElfThatExistsAndResolvesNothingAfterUnload()
	{
		PS3SymbolParser Parser = new PS3SymbolParser();
		Assert.False(Parser.LoadSymbols(Path.Combine(Folder, "missing.elf"), null));
		Assert.False(Tools.Resolve(Parser, AddressOf("entry")).Item1);

		Assert.True(Parser.LoadSymbols(Elf, null));
		Parser.UnloadSymbols();
		Assert.False(Tools.Resolve(Parser, AddressOf("entry")).Item1);
		Assert.True(Parser.LoadSymbols(Elf, null));
		Assert.True(Tools.Resolve(Parser, AddressOf("entry")).Item1);
		Parser.UnloadSymbols();
		Parser.Dispose();
	}

	[Fact]
	public void FormatKeepsASignatureAndAppendsParenthesesOtherwise()
	{
		using ( PS3SymbolParser Parser = new PS3SymbolParser() )
		{
			// A function name that already holds parentheses is kept as it is; a bare name gets
			// "()" added.
			Assert.Equal("Twice(int) [a.cpp:2]\r\n", Parser.FormatCallstackLine("a.cpp", "Twice(int)", 2));
			Assert.Equal("entry() [a.cpp:7]\r\n", Parser.FormatCallstackLine("a.cpp", "entry", 7));
		}
	}
}
