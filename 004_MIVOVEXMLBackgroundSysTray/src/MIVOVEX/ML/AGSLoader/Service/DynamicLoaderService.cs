/*
 * Loads an assembly from the bytes of a file and calls one named method on a class found in it by
 * reflection, reporting the outcome in an AGSBridgeReturnPayload. The constructor reads and loads
 * the file and sets Loaded. InvokeAGSMethod uses the held assembly directly, so it needs that load
 * to have succeeded and must not run after Dispose. Each call creates a fresh instance, exchanges
 * a time-stamped encrypted token through its Handshake method, then calls
 * SetConfigurationParameters, and only then calls the requested method with converted string
 * arguments.
 */
using MIVOVEX.DataAccessLibrary.DBProtection;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Model.Bridge.Game;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace MIVOVEX.ML.AGSLoader.Service
{
	public class DynamicLoaderService : IDisposable
	{
		/// <summary>
		/// True only when the bytes loaded without an exception; otherwise ErrorMessage holds the
		/// reason.
		/// </summary>
		public readonly bool Loaded = false;
		public string ErrorMessage;
		private Assembly _loadedAssembly = null;

		public DynamicLoaderService(string path)
		{
			if (!File.Exists(path))
			{
				ErrorMessage = $"{nameof(DynamicLoaderService)}: Unable to find file: " + path;
				Logger.Error(ErrorMessage);
				return;
			}

			try
			{
				byte[] assemblyContent = File.ReadAllBytes(path);
				_loadedAssembly = Assembly.Load(assemblyContent);
			}
			catch (Exception e)
			{
				ErrorMessage = $"{nameof(DynamicLoaderService)}: Failed to load library. Exception: " + e.Message + e.InnerException;
				Logger.Error(ErrorMessage);
				return;
			}

			Loaded = true;
		}

		public AGSBridgeReturnPayload InvokeAGSMethod(string dBFullPath, string methodName, string token, List<string> inputArgs, bool SimulationEnabled = false)
		{
			AGSBridgeReturnPayload returnPayload = new AGSBridgeReturnPayload();
			// The type named Detection.Detector is looked up first, and AGS.Wrapper is used only
			// when it is absent.
			Type dllClass = _loadedAssembly.GetType("Detection.Detector");
			if (dllClass == null)
			{
				dllClass = _loadedAssembly.GetType("AGS.Wrapper");
				if (dllClass == null)
				{
					returnPayload.ErrorMessage = "InvokeMethod: DLL does not contain AGS.Wrapper type";
					Logger.Error(returnPayload.ErrorMessage);
					returnPayload.Success = false;
					return returnPayload;
				}
			}

			var method = dllClass.GetMethod(methodName);
			if (method == null)
			{
				returnPayload.ErrorMessage = $"DLL does not support {methodName} function";
				Logger.Error(returnPayload.ErrorMessage);
				returnPayload.Success = false;
				return returnPayload;
			}

			// Stays null when a step fails before a call returns. The final check treats null as
			// failure and takes no ErrorCode from it.
			IntPtr? result = null;

			try
			{
				object classInstance = Activator.CreateInstance(dllClass);
				try
				{
					// This timestamp goes into the token sent to Handshake and is also the
					// reference for the age of the reply.
					var currentDate = DateTime.Now;
					//get handshake funtion
					var encryptedToken = DataProtection.Encrypt($"AGSVALUE_{currentDate.ToString("yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture)}", false);

					var handshakeMethod = dllClass.GetMethod("Handshake");

					if (handshakeMethod == null)
					{
						returnPayload.ErrorMessage = "DLL does not support HandshakeMethod function";
						Logger.Error(returnPayload.ErrorMessage);
						returnPayload.Success = false;
						return returnPayload;
					}

					var encodedHandshakeValue = handshakeMethod.Invoke(classInstance, new object[] { encryptedToken }) as string;
					
					var decodedHandshakeValue = DataProtection.Decrypt(encodedHandshakeValue);

					if (string.IsNullOrEmpty(decodedHandshakeValue))
					{
						returnPayload.Success = false;
						returnPayload.ErrorMessage = "DLL Handshake failed";
						Logger.Error(returnPayload.ErrorMessage);
						return returnPayload;
					}
					else
					{
						// The decrypted reply must split on '_' into exactly two parts: the prefix
						// GCPVALUE and a stamp in the same format. Example: sent at 10:00:00, a
						// reply stamped 10:01:29 is 89 seconds later and passes, while 10:01:30
						// gives 90 and fails. A stamp that ParseExact cannot read throws and lands
						// in the handshake catch below.
						var cmds = decodedHandshakeValue.Split('_');
						if (cmds.Length == 2)
						{
							var retDate = DateTime.ParseExact(cmds[1], "yyyy-MM-dd HH-mm-ss", null);
							var difference = retDate - currentDate;

							var seconds = difference.TotalSeconds;

							//in seconds
							if (cmds[0] != "GCPVALUE" || seconds >= 90)
							{
								returnPayload.Success = false;
								returnPayload.ErrorMessage = "DLL Handshake failed due to token";
								Logger.Error(returnPayload.ErrorMessage);
								return returnPayload;
							}
						}
						else
						{
							returnPayload.Success = false;
							returnPayload.ErrorMessage = "DLL Handshake failed due to mismatch params";
							Logger.Error(returnPayload.ErrorMessage);
							return returnPayload;
						}
					}
				}
				catch (Exception e)
				{
					returnPayload.Success = false;
					returnPayload.ErrorMessage = "Handshake exception: " + e.Message + e.InnerException;
					Logger.Error(returnPayload.ErrorMessage);
					return returnPayload;
				}

				MethodInfo dbLocationSetter = dllClass.GetMethod("SetConfigurationParameters");

				if (dbLocationSetter == null)
				{
					returnPayload.Success = false;
					returnPayload.ErrorMessage = "DLL does not support SetConfigurationParameters function";
					Logger.Error(returnPayload.ErrorMessage);
					return returnPayload;
				}

				bool iscorrect = false;
				try
				{
					if (SimulationEnabled)
					{
						// The bool formats as "True" in the interpolation, so the configuration
						// string ends with SIMULATION=True.
						result = dbLocationSetter.Invoke(classInstance, new object[] { $"AGS_DB_Loc={dBFullPath};AGS_DB_Key=Intel;SIMULATION={SimulationEnabled}" }) as IntPtr?;
					}
					else
					{
						result = dbLocationSetter.Invoke(classInstance, new object[] { $"AGS_DB_Loc=" + dBFullPath + ";AGS_DB_Key=Intel" }) as IntPtr?;
					}
					// Set only when the configuration call did not throw; its return value is
					// cleared before the requested method runs.
					iscorrect = true;
				}
				catch (Exception e)
				{
					// ErrorCode -1 marks a failed configuration call. Since Invoke threw, result
					// is still null, and the final branch keeps -1.
					iscorrect = false;
					Logger.Error($"InvokeMethod: Dll raised exception. " + e.InnerException + e.Message);
					returnPayload.Success = false;
					returnPayload.ErrorCode = -1;
					returnPayload.ErrorMessage = $"InvokeMethod: Dll raised exception. " + e.InnerException + e.Message;
				}

				if (iscorrect)
				{
					result = null;
					if (inputArgs != null && inputArgs.Count > 0)
					{
						// The requested method's return value must be an IntPtr. A void method or
						// any other return type leaves result null, which counts as failure.
						result = method.Invoke(classInstance, PrepareListOfArgsuments(method, inputArgs)) as IntPtr?;
					}
					else
					{
						result = method.Invoke(classInstance, new object[] { }) as IntPtr?;
					}

					Logger.Info($"{methodName} function invoked");
				}
			}
			catch (Exception e)
			{
				Logger.Error($"InvokeMethod: Dll raised exception. " + e.InnerException + e.Message);
				returnPayload.Success = false;
				returnPayload.ErrorCode = -2;
				returnPayload.ErrorMessage = $"InvokeMethod: Dll raised exception. " + e.InnerException + e.Message;
			}

			Logger.Info(result.HasValue ? $"Function exited with code {result}" : "Invoke failed");

			// A lifted comparison with null is false, so only a returned zero means success. A
			// nonzero value such as 5 becomes ErrorCode 5.
			if (result == IntPtr.Zero)
			{
				returnPayload.Success = true;
				return returnPayload;
			}
			else
			{
				returnPayload.Success = false;
				if (result != null)
					returnPayload.ErrorCode = (int)result.Value;
				return returnPayload;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Clearing the field and then running collect, wait for finalizers, collect also reclaims
		/// objects that could only be freed after their finalizers ran in the first pass.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				_loadedAssembly = null;
				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect();
			}
		}

		/// <summary>
		/// The argument count must equal the parameter count exactly, or null is returned. int and
		/// int? parameters are parsed with int.TryParse, and every other type receives the raw
		/// string. Example: for parameters (int, string), ["7","x"] gives [7,"x"], while ["a","x"]
		/// logs parameter 1 and returns null.
		/// </summary>
		private object[] PrepareListOfArgsuments(MethodInfo methodCall, List<string> args)
		{
			var returnParameters = new List<object>();
			ParameterInfo[] parametersInfo = methodCall.GetParameters();
			if (parametersInfo.Length != args.Count)
			{
				Logger.Error("PrepareListOfArgsuments: Function input parameters number issue");
				return null;
			}

			for (var index = 0; index < parametersInfo.Length; index++)
			{
				var parameter = parametersInfo[index];
				if (parameter.ParameterType == typeof(int) || parameter.ParameterType == typeof(int?))
				{
					if (!int.TryParse(args[index], out int intvalue))
					{
						Logger.Error("PrepareListOfArgsuments: Wrong function parameter (" + (index + 1) + ") type");
						return null;
					}
					returnParameters.Add(intvalue);
				}
				else
				{
					returnParameters.Add(args[index]);
				}
			}

			return returnParameters.ToArray();
		}
	}
}
