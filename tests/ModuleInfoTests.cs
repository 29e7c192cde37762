/*
 * Checks that ModuleInfo reads its binary record layout one record after another from the same
 * stream, and that the path constructor takes ModuleName from the path's file name and rejects a
 * null path.
 */
using System;
using System.IO;
using System.Text;
using StandaloneSymbolParser;
using Xunit;

public class ModuleInfoTests
{
	[Fact]
	public void ReadsRecordsWrittenBackToBack()
	{
		Guid[] Signatures = { Guid.NewGuid(), Guid.NewGuid() };
		MemoryStream Stream = new MemoryStream();
		BinaryWriter Writer = new BinaryWriter(Stream);

		// Each field is scaled by Index so that a mix-up between the two records shows; for Index
		// 2 the base is 0x104000000, which needs all 64 bits of the field.
		for ( UInt32 Index = 1; Index <= 2; Index++ )
		{
			Writer.Write(0x82000000UL * Index);
			Writer.Write(0x10000U * Index);
			Writer.Write(3U * Index);
			Writer.Write(4U * Index);
			Writer.Write(5U * Index);
			Writer.Write(Signatures[Index - 1].ToByteArray());
			// Each string is an Int32 UTF-8 byte count followed by the bytes; the non-ASCII name
			// makes the byte count larger than the character count, and the empty string is
			// written as a zero count alone.
			foreach ( String Text in new String[] { "模块" + Index, "", "game" + Index + ".xex" } )
			{
				Writer.Write(Encoding.UTF8.GetByteCount(Text));
				Writer.Write(Encoding.UTF8.GetBytes(Text));
			}
		}

		Stream.Position = 0;
		BinaryReader Reader = new BinaryReader(Stream);
		for ( UInt32 Index = 1; Index <= 2; Index++ )
		{
			ModuleInfo Info = new ModuleInfo(Reader);
			Assert.Equal((0x82000000UL * Index, 0x10000U * Index, 3U * Index, 4U * Index, 5U * Index), (Info.BaseOfImage, Info.ImageSize, Info.TimeDateStamp, Info.PdbSig, Info.PdbAge));
			Assert.Equal(Signatures[Index - 1], Info.PdbSig70);
			Assert.Equal(("模块" + Index, "", "game" + Index + ".xex"), (Info.ModuleName, Info.ImageName, Info.LoadedImageName));
		}
	}

	[Fact]
	public void ModuleNameIsTheFileNameOfThePath()
	{
		Assert.Equal("game.xex", new ModuleInfo(0x82000000, 0x10000, 1, Guid.Empty, "/symbols/game.xex").ModuleName);
		Assert.Throws<ArgumentNullException>(() => new ModuleInfo(0x82000000, 0x10000, 1, Guid.Empty, null));
	}
}
