// Stand-in for the DIA SDK (Windows only): a session on a module image's debug data, handed on to
// llvm-symbolizer, which finds the PDB beside the image.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace StandaloneSymbolParser
{
	public unsafe struct IDiaSession
	{
		private FCommandLineWrapper* Symbolizer;
		private UInt64 LoadAddress;

		/// <summary>
		/// The image at ExePath or, by its file name, in a folder of SearchPath; null if in none.
		/// </summary>
		public static IDiaSession* loadDataForExe(String ExePath, String SearchPath)
		{
			String ImagePath = ExePath;
			String[] Folders = SearchPath.Split(';');

			for ( Int32 FolderIndex = 0; !File.Exists(ImagePath); FolderIndex++ )
			{
				if ( FolderIndex == Folders.Length )
				{
					return null;
				}
				ImagePath = Path.Combine(Folders[FolderIndex], Path.GetFileName(ExePath));
			}

			IDiaSession* Session = (IDiaSession*)Marshal.AllocHGlobal(sizeof(IDiaSession));
			Session->Symbolizer = FCommandLineWrapper.Start("llvm-symbolizer", "--relative-address", "--obj=" + ImagePath);
			Session->LoadAddress = 0;
			return Session;
		}

		public void put_loadAddress(UInt64 Address)
		{
			LoadAddress = Address;
		}

		public Boolean findSymbolByVA(UInt64 Address, ref String OutFileName, ref String OutFunction, ref Int32 OutLineNumber)
		{
			Symbolizer->WriteLine(String.Format("0x{0:X}", Address - LoadAddress));
			Boolean bFound = Symbolizer->ReadSymbol(ref OutFileName, ref OutFunction, ref OutLineNumber);
			Symbolizer->ReadLine();
			return bFound;
		}

		public void Release()
		{
			Symbolizer->Stop();
			Marshal.FreeHGlobal((IntPtr)Symbolizer);
			Marshal.FreeHGlobal((IntPtr)Unsafe.AsPointer(ref this));
		}
	}
}
