// Stand-in for the native modules that the tray loads with kernel32 LoadLibrary/GetProcAddress, outside code
// that cannot be had here: the capture module (RTGrab.dll, loaded by RequestHandlers/TitanSDK.cs) and the
// per-title game-settings module of AGS 1.x titles (Games/<id>/<id>.dll, loaded by AGSService.cs). Any file that
// exists loads as such a module and exports what these callers ask for: StartStreaming, StopStreaming and
// GetCaptureStatus (one capture session, kept while the module is loaded), and ApplyRecommendedSettings /
// RestoreRecommendedSettings, which record in <id>.state.json beside the module whether the title's settings
// are applied or restored and with which arguments.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using MIVOVEX.ML.BackgroundSysTray.RequestHandlers;
using Newtonsoft.Json;

namespace MIVOVEX.ML.BackgroundSysTray.Simulation
{
	public static class NativeModules
	{
		// TitanSDK's TitanReturnStatus values that the capture module answers.
		private const int ErrorSuccess = 0, ErrorNotInitialized = 3, ErrorUndefinedBehavior = 5;

		private class Module
		{
			private readonly string stateFile;
			private TitanSDK.SharedStartStreamingParams? session;
			public readonly Dictionary<string, Delegate> Exports = new Dictionary<string, Delegate>();

			public Module(string path)
			{
				stateFile = Path.ChangeExtension(path, ".state.json");
				// Mono hands back the very delegate behind a pointer it made, so each export is a delegate of the
				// type that its caller casts the pointer to.
				Export(typeof(TitanSDK), "StartStreamingFunctionType", "StartStreaming");
				Export(typeof(TitanSDK), "StopStreamingFunctionType", "StopStreaming");
				Export(typeof(TitanSDK), "GetCaptureStatus", "GetCaptureStatus");
				Export(typeof(AGSLibraryHandler), "AGSFunction", "ApplyRecommendedSettings");
				Export(typeof(AGSLibraryHandler), "AGSFunction", "RestoreRecommendedSettings");
			}

			private void Export(Type caller, string delegateName, string name)
			{
				Exports[name] = Delegate.CreateDelegate(caller.GetNestedType(delegateName, BindingFlags.NonPublic), this, name);
			}

			private int StartStreaming(ref TitanSDK.SharedStartStreamingParams customParams)
			{
				if (session != null)
					return ErrorUndefinedBehavior;
				session = customParams;  // target file or URL, size, FPS, ...
				return ErrorSuccess;
			}

			private int StopStreaming()
			{
				if (session == null)
					return ErrorNotInitialized;
				session = null;
				return ErrorSuccess;
			}

			private bool GetCaptureStatus()
			{
				return session != null;
			}

			private int ApplyRecommendedSettings(string agsArgs)
			{
				return Record("applied", agsArgs);
			}

			private int RestoreRecommendedSettings(string agsArgs)
			{
				return Record("restored", agsArgs);
			}

			private int Record(string settings, string agsArgs)
			{
				if (String.IsNullOrEmpty(agsArgs))
					return 1;
				File.WriteAllText(stateFile, JsonConvert.SerializeObject(new { settings, arguments = agsArgs }));
				return 0;
			}
		}

		public static IntPtr Load(string fileName)
		{
			return File.Exists(fileName) ? NativeMethods.AddHandle(new Module(Path.GetFullPath(fileName))) : IntPtr.Zero;
		}

		public static IntPtr GetExport(IntPtr handle, string name)
		{
			Module module = NativeMethods.GetHandle<Module>(handle);
			Delegate export;
			if (module == null || name == null || !module.Exports.TryGetValue(name, out export))
				return IntPtr.Zero;
			return Marshal.GetFunctionPointerForDelegate(export);
		}

		public static bool Free(IntPtr handle)
		{
			return NativeMethods.RemoveHandle(handle) is Module;
		}
	}
}
