/*
 * Helpers for the parser tests: a fresh temporary folder, a build tool run that must exit with
 * zero, and a resolve call returned as one tuple.
 */
using System;
using System.Diagnostics;
using System.IO;
using StandaloneSymbolParser;
using Xunit;

internal static class Tools
{
	public static String NewFolder()
	{
		return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
	}

	/// <summary>
	/// Runs a build tool in Folder and returns what it printed; it must succeed.
	/// </summary>
	public static String Run(String Folder, String FileName, String Arguments)
	{
		ProcessStartInfo StartInfo = new ProcessStartInfo(FileName, Arguments);
		StartInfo.WorkingDirectory = Folder;
		StartInfo.RedirectStandardOutput = true;

		using ( Process Tool = Process.Start(StartInfo) )
		{
			// Output is read to the end before waiting, so a tool that fills the pipe can't block
			// with no one reading.
			String Output = Tool.StandardOutput.ReadToEnd();
			Tool.WaitForExit();
			Assert.Equal(0, Tool.ExitCode);
			return Output;
		}
	}

	public static (Boolean, String, String, Int32) Resolve(SymbolParser Parser, UInt64 Address)
	{
		// The outputs start as null and zero, so the tuple shows only what the parser wrote, on
		// failure too.
		String OutFileName = null;
		String OutFunction = null;
		Int32 OutLineNumber = 0;

		Boolean bFound = Parser.ResolveAddressToSymboInfo(Address, ref OutFileName, ref OutFunction, ref OutLineNumber);
		return (bFound, OutFileName, OutFunction, OutLineNumber);
	}
}
