/*
 * Builds a Windows executable with CodeView debug data. Checks that XenonSymbolParser finds it on
 * the symbol server by file name when the module's own path is missing, then maps addresses
 * relative to the module base.
 */
using System;
using System.IO;
using StandaloneSymbolParser;
using Xunit;

public class XenonSymbolParserTests
{
	private static readonly String Folder = Tools.NewFolder();
	/// <summary>
	/// This path does not exist, so loading can succeed only through the image of the same name in
	/// Folder.
	/// </summary>
	private static readonly String MissingImage = Path.Combine(Folder, "missing", "game.exe");
	private static readonly ModuleInfo[] Modules = { new ModuleInfo(0x82000000, 0x10000, 1, Guid.Empty, MissingImage) };

	static XenonSymbolParserTests()
	{
		File.WriteAllText(Path.Combine(Folder, "game.c"), "int Twice(int V)\n{\n\treturn V * 2;\n}\n\nint Start(void)\n{\n\treturn Twice(21);\n}\n");
		Tools.Run(Folder, "clang", "--target=x86_64-pc-windows-msvc -g -gcodeview -c game.c -o game.obj");
		Tools.Run(Folder, "lld-link", "/debug /entry:Start /nodefaultlib /subsystem:console game.obj /out:game.exe");
	}

	private static XenonSymbolParser NewParser()
	{
		XenonSymbolParser Parser = new XenonSymbolParser();
		Parser.SymbolServer = Folder;
		return Parser;
	}

	[Fact]
	public void ResolvesThroughTheModuleFoundOnTheSymbolServer()
	{
		using ( XenonSymbolParser Parser = NewParser() )
		{
			Assert.True(Parser.LoadSymbols(MissingImage, Modules));
			// lld-link puts .text at RVA 0x1000: Twice there, Start at 0x1010.
			Assert.Equal((true, Path.Combine(Folder, "game.c"), "Twice", 3), Tools.Resolve(Parser, 0x82001005));
			// 0x82001014 less the base 0x82000000 is 0x1014, inside Start.
			Assert.Equal((true, Path.Combine(Folder, "game.c"), "Start", 8), Tools.Resolve(Parser, 0x82001014));
			// 0x90000000 lies past the module's end at 0x82010000; the call fails but still writes
			// "???" and the address in hex.
			Assert.Equal((false, "???", "90000000", 0), Tools.Resolve(Parser, 0x90000000));
		}
	}

	[Fact]
	public void ResolvesNothingAfterUnloadAndLoadsNoModuleFoundNowhere()
	{
		XenonSymbolParser Parser = NewParser();
		Assert.True(Parser.LoadSymbols(MissingImage, Modules));
		Parser.UnloadSymbols();
		Assert.False(Tools.Resolve(Parser, 0x82001005).Item1);
		Parser.Dispose();

		using ( XenonSymbolParser Unfound = new XenonSymbolParser() )
		{
			// Without SymbolServer being set, the image at the missing path isn't found and the
			// load fails.
			Assert.False(Unfound.LoadSymbols(MissingImage, Modules));
		}
	}
}
