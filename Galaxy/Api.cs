using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Galaxy
{
	public class Api
	{
		
		/// <summary>
		/// Guards the PATH update in UpdatePathForLibs.
		/// </summary>
		private static bool setPluginPath = true;
		
		// On mac or unity editor we need to have an up-to-date library path
		private static void UpdatePathForLibs()
		{
			// No need to set PATH again
			if (!setPluginPath)
			{
				return;
			}
			setPluginPath = true;
			
			// Obtain the actual PATH on the machine
			string currentPath = Environment.GetEnvironmentVariable("PATH", EnvironmentVariableTarget.Process);
			
			// Get the plugins folder that galaxy DLLs are in
			string pluginPath = Application.dataPath.Replace('/', System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar + "Plugins";
			
			// Also sets PATH when not already set
			if (!currentPath.Contains(pluginPath))
			{
				// Adds the Plugins folder to this process's PATH so the native loader can find
				// libraries that GalaxyPlugin depends on. The Contains check keeps repeated calls
				// from adding it twice.
				Environment.SetEnvironmentVariable("PATH", currentPath + System.IO.Path.PathSeparator + pluginPath, EnvironmentVariableTarget.Process);
			}
			
			// Logs the resulting PATH so library load failures can be traced.
			Debug.Log("PATH: " + Environment.GetEnvironmentVariable("PATH", EnvironmentVariableTarget.Process));
		}
		
		// POD methods
		[DllImport("GalaxyPlugin")]
		private static extern IntPtr GetDebugMessage();

		/// <summary>
		/// Reads a null-terminated ANSI string from native memory. A null pointer yields null.
		/// </summary>
		public static string GetDebugMsg() { return Marshal.PtrToStringAnsi(GetDebugMessage()); }

		
		[DllImport("GalaxyPlugin")]
		public static extern void ClearDebugMessage();
		
		[DllImport("GalaxyPlugin")]
		public static extern bool IsDebugMessage();
		
		[DllImport("GalaxyPlugin")]
		private static extern bool TWAGInit();
		
		public static bool Init()
		{
			// PATH must be updated before the first call into GalaxyPlugin, because the native
			// library is loaded on that first call.
			UpdatePathForLibs();
			
			return TWAGInit();
		}
		
		[DllImport("GalaxyPlugin")]
		private static extern bool TWAGInitLocal(IntPtr galaxyPeerPath);
		
		public static bool InitLocal(string galaxyPeerPath)
		{
			UpdatePathForLibs();
			
			// The native side receives the path as an ANSI copy in unmanaged memory.
			IntPtr param = Marshal.StringToHGlobalAnsi(galaxyPeerPath);
			
			return TWAGInitLocal(param);
		}
		
		[DllImport("GalaxyPlugin")]
		public static extern void ProcessData();
		
		[DllImport("GalaxyPlugin")]
		public static extern void Shutdown();
	};
};
