/*
 * Checks the shared callstack line format, with an empty file name shown as "???", and that
 * setting SymbolServer to null is refused.
 */
using System;
using StandaloneSymbolParser;
using Xunit;

public class SymbolParserTests
{
	[Fact]
	public void BaseFormatsCallstackLineAndSymbolServerRejectsNull()
	{
		using ( XenonSymbolParser Parser = new XenonSymbolParser() )
		{
			Assert.Equal("Foo() [a.cpp:12]\r\n", Parser.FormatCallstackLine("a.cpp", "Foo", 12));
			Assert.Equal("Foo() [???:12]\r\n", Parser.FormatCallstackLine("", "Foo", 12));
			Assert.Throws<ArgumentNullException>(() => Parser.SymbolServer = null);
		}
	}
}
