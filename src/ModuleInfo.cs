/*
 * Describes one loaded module: its base address, image size, debug-record signature and age, and
 * its names. It can be built directly from a path, or read field by field from a binary stream.
 * The stream layout is fixed: a little-endian header, a 16-byte GUID, then three length-prefixed
 * UTF-8 strings.
 */
using System;
using System.Text;
using System.IO;

namespace StandaloneSymbolParser
{
	public class ModuleInfo
	{
		public ModuleInfo(UInt64 BaseAddr, UInt32 ImgSize, UInt32 Age, Guid Signature, String Path)
		{
			// TimeDateStamp and PdbSig are not set here, so they stay zero. Only the stream
			// constructor fills them.
			BaseOfImage = BaseAddr;
			ImageSize = ImgSize;
			ImageName = Path;
			LoadedImageName = Path;
			PdbSig70 = Signature;
			PdbAge = Age;

			if ( Path == null )
			{
				throw new System.ArgumentNullException("Path");
			}

			// The module name is the path's last segment, so "C:\Bin\Foo.dll" gives "Foo.dll".
			ModuleName = System.IO.Path.GetFileName(Path);
		}

		public ModuleInfo(BinaryReader BinaryStream)
		{
			Byte[] StringBytes = null;

			// The reads must keep this order. The header holds one UInt64 and four UInt32 values,
			// which is 24 bytes, and the GUID takes the next 16 bytes.
			BaseOfImage		= BinaryStream.ReadUInt64();
			ImageSize		= BinaryStream.ReadUInt32();
			TimeDateStamp	= BinaryStream.ReadUInt32();
			PdbSig			= BinaryStream.ReadUInt32();
			PdbAge			= BinaryStream.ReadUInt32();

			// The arguments follow Guid(int, short, short, byte x8), so the 16 bytes are consumed
			// as 4+2+2+8.
			PdbSig70 = new Guid(
				BinaryStream.ReadInt32(),
				BinaryStream.ReadInt16(),
				BinaryStream.ReadInt16(),
				BinaryStream.ReadByte(),
				BinaryStream.ReadByte(),
				BinaryStream.ReadByte(),
				BinaryStream.ReadByte(),
				BinaryStream.ReadByte(),
				BinaryStream.ReadByte(),
				BinaryStream.ReadByte(),
				BinaryStream.ReadByte());

			Int32 ByteCount = 0;

			// Each string is an Int32 byte count and then that many bytes. A prefix of 5 followed
			// by "a.dll" yields "a.dll", and a prefix of 0 yields an empty string.
			ByteCount = BinaryStream.ReadInt32();
			StringBytes = BinaryStream.ReadBytes(ByteCount);
			ModuleName = System.Text.Encoding.UTF8.GetString(StringBytes);
			
			ByteCount = BinaryStream.ReadInt32();
			StringBytes = BinaryStream.ReadBytes(ByteCount);
			ImageName = System.Text.Encoding.UTF8.GetString(StringBytes);

			ByteCount = BinaryStream.ReadInt32();
			StringBytes = BinaryStream.ReadBytes(ByteCount);
			LoadedImageName = System.Text.Encoding.UTF8.GetString(StringBytes);
		}

		public UInt64	BaseOfImage;
		public UInt32	ImageSize;
		public UInt32	TimeDateStamp;
		public String	ModuleName;
		public String	ImageName;
		public String	LoadedImageName;
		public UInt32	PdbSig;
		public Guid		PdbSig70;
		public UInt32	PdbAge;
	}
}
