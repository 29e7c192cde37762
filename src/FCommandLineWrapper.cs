using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace StandaloneSymbolParser
{
	/// <summary>
	/// A command-line tool kept running: a request is one line written, the answer read a line at a
	/// time. The Process is held through a GCHandle, so that the wrapper can live behind a pointer.
	/// </summary>
	public unsafe struct FCommandLineWrapper
	{
		private IntPtr ProcessHandle;

		public static FCommandLineWrapper* Start(String FileName, params String[] Arguments)
		{
			ProcessStartInfo StartInfo = new ProcessStartInfo(FileName, Arguments);
			StartInfo.UseShellExecute = false;
			StartInfo.RedirectStandardInput = true;
			StartInfo.RedirectStandardOutput = true;

			Process Tool = Process.Start(StartInfo);
			FCommandLineWrapper* Wrapper = (FCommandLineWrapper*)Marshal.AllocHGlobal(sizeof(FCommandLineWrapper));
			Wrapper->ProcessHandle = GCHandle.ToIntPtr(GCHandle.Alloc(Tool));
			return Wrapper;
		}

		/// <summary>
		/// False once the tool is stopped.
		/// </summary>
		public Boolean WriteLine(String Line)
		{
			if ( ProcessHandle == IntPtr.Zero )
			{
				return false;
			}

			Process Tool = (Process)GCHandle.FromIntPtr(ProcessHandle).Target;
			Tool.StandardInput.WriteLine(Line);
			Tool.StandardInput.Flush();
			return true;
		}

		public String ReadLine()
		{
			return ((Process)GCHandle.FromIntPtr(ProcessHandle).Target).StandardOutput.ReadLine();
		}

		/// <summary>
		/// Reads the function, then "file:line", "??" for what the tool can't place; fills the
		/// outputs only when both a function and a file were named.
		/// </summary>
		public Boolean ReadSymbol(ref String OutFileName, ref String OutFunction, ref Int32 OutLineNumber)
		{
			String Function = ReadLine();
			Match Location = Regex.Match(ReadLine(), @"^(.*?):(\d+)");

			if ( Function == "??" || !Location.Success || Location.Groups[1].Value == "??" )
			{
				return false;
			}

			OutFunction = Function;
			OutFileName = Location.Groups[1].Value;
			OutLineNumber = Int32.Parse(Location.Groups[2].Value);
			return true;
		}

		/// <summary>
		/// Closing its input ends the tool; stopping twice does nothing.
		/// </summary>
		public void Stop()
		{
			if ( ProcessHandle != IntPtr.Zero )
			{
				GCHandle Handle = GCHandle.FromIntPtr(ProcessHandle);
				Process Tool = (Process)Handle.Target;
				Tool.StandardInput.Close();
				Tool.WaitForExit();
				Tool.Dispose();
				Handle.Free();
				ProcessHandle = IntPtr.Zero;
			}
		}
	}
}
