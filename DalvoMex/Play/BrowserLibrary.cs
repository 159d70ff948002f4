// The host's part of the WebGL build: maps Link's [DllImport("__Internal")] to the browser stand-in (stubs/WebGL, libopenwindow.so).
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Play
{
	public static class BrowserLibrary
	{
		public const string FileName = "libopenwindow.so";
		static bool installed;

		public static void Install()
		{
			if (installed)
				return;
			installed = true;
			try
			{
				NativeLibrary.SetDllImportResolver(typeof(Link).Assembly, Resolve);
			}
			catch (InvalidOperationException)
			{
				// A resolver is already set for the game assembly.
			}
		}

		static IntPtr Resolve(string libraryName, Assembly assembly, DllImportSearchPath? searchPath)
		{
			if (libraryName != "__Internal")
				return IntPtr.Zero;
			foreach (string dir in new[] { AppContext.BaseDirectory, Path.GetDirectoryName(typeof(BrowserLibrary).Assembly.Location) })
			{
				string file = string.IsNullOrEmpty(dir) ? null : Path.Combine(dir, FileName);
				if (file != null && File.Exists(file))
					return NativeLibrary.Load(file);
			}
			return IntPtr.Zero;
		}
	}
}
