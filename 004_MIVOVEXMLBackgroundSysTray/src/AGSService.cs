/*
 * Runs per-game setting changes, file downloads and game detection for a bridge caller, using a
 * native library and a loader service. ProcessAGSPayload is the router: with AGS20Enabled it hands
 * the payload to AGSLoaderService, otherwise Optimize chooses between the apply and restore paths.
 * Those two paths find "<appFolder>\Games\<gameID>\<gameID>.dll" through GetAGSLibraryLocation and
 * GetAGSGameFolder. They build a semicolon-separated key=value string in GetGameArguments and call
 * a named export through AGSLibraryHandler. AGSService keeps no fields, so every call recomputes
 * folders, platform data and arguments from scratch.
 */
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace MIVOVEX.ML.BackgroundSysTray
{
    public class AGSService
    {
        /// <summary>
        /// Result starts true and is turned false only when the DLL exists and either the argument
        /// string is null or the native call returns nonzero. A missing DLL therefore yields true,
        /// arguments failing to build yield false, and a native return of 0 yields true while 3
        /// yields false. Any exception is logged and mapped to false.
        /// </summary>
        public async Task<bool> ApplyAGSGameSettingsAsync(string appFolder, string gameID, string gameExe)
        {
            try
            {
                bool retValue = true;
                string AGSLibLocation = await GetAGSLibraryLocation(appFolder, gameID);
                if (!string.IsNullOrEmpty(AGSLibLocation))
                {
                    LoggingServices.Instance.WriteLine<AGSService>("Setting AGS Arguments ");
                    var AGSArgs = await GetGameArguments(appFolder, gameID, gameExe);
                    if (AGSArgs != null)
                    {
                        LoggingServices.Instance.WriteLine<AGSService>($"AGS Arguments: {AGSArgs}");

                        // The whole argument string goes to the export in one call.
                        // CallAGSFunction also returns 0 when the library or the export cannot be
                        // resolved, so those cases count as success here.
                        int success = AGSLibraryHandler.CallAGSFunction(AGSLibLocation, "ApplyRecommendedSettings", AGSArgs);
                        LoggingServices.Instance.WriteLine<AGSService>($"AGS Success: {success.ToString(CultureInfo.InvariantCulture)}");
                        if (success != 0)
                        {
                            retValue = false;
                        }
                    }
                    else
                    {
                        retValue = false;
                    }
                }

                return retValue;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<AGSService>($"ApplyAGSGameSettingsAsync. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// Same flow as ApplyAGSGameSettingsAsync but calls the restore export and has no
        /// try/catch. An exception from GetAGSLibraryLocation (for example Path.Combine given a
        /// null gameID) reaches the caller; ProcessAGSPayload catches it there.
        /// </summary>
        public async Task<bool> RestoreAGSGameSettingsAsync(string appFolder, string gameID, string gameExe)
        {
            bool retValue = true;
            string AGSLibLocation = await GetAGSLibraryLocation(appFolder, gameID);
            if (!string.IsNullOrEmpty(AGSLibLocation))
            {
                var AGSArgs = await GetGameArguments(appFolder, gameID, gameExe);
                if (AGSArgs != null)
                {
                    int success = AGSLibraryHandler.CallAGSFunction(AGSLibLocation, "RestoreRecommendedSettings", AGSArgs);
                    if (success != 0)
                    {
                        retValue = false;
                    }
                }
                else
                {
                    retValue = false;
                }
            }

            return retValue;
        }
        /// <summary>
        /// Optionally downloads payload.URL to PathToStore, then judges the stored file by
        /// payload.Type. Without ExecuteURL only an already-present file is checked. Success starts
        /// true, so a type other than Text, Dll or Binary succeeds whenever the file exists.
        /// </summary>
        public async Task<AGSBridgeReturnPayload> GetURLData(AGSBridgeURLPayload payload)
        {
            AGSBridgeReturnPayload returnPayload = new AGSBridgeReturnPayload
            {
                Success = true
            };
            try
            {
                if (payload == null)
                {
                    LoggingServices.Instance.WriteLine<Task<AGSBridgeReturnPayload>>($"GetURLData. Null", LogLevel.Error);
                    throw new ArgumentNullException(nameof(payload));
                }

                if (payload.ExecuteURL)
                {
                    var url = new Uri(payload.URL);
                    using (WebClient client = new WebClient())
                    {
                        // Credentials is read as a pair, index 0 as user name and index 1 as
                        // password, so a non-null array needs at least two elements or indexing
                        // throws and the outer catch reports failure.
                        if (payload.Credentials != null)
                        {
                            client.Credentials = new NetworkCredential(payload.Credentials[0], payload.Credentials[1]);
                        }

                        // DownloadFile is synchronous and blocks the calling thread for the whole
                        // transfer even though the method is async.
                        client.DownloadFile(url, payload.PathToStore);
                    }
                }

                if (File.Exists(payload.PathToStore))
                {
                    returnPayload.Success = true;
                    if (payload.Type == AGSDownloadType.Text)
                    {
                        returnPayload.Data = File.ReadAllText(payload.PathToStore);
                    }
                    else if (payload.Type == AGSDownloadType.Dll)
                    {
                        // The loader's Loaded flag and ErrorMessage become the result, and the
                        // loader is disposed before returning. A throw from the constructor is
                        // caught here so it reports a DLL-specific log line rather than the
                        // generic one.
                        try
                        {
                            var dllLoader = new AGSLoader.Service.DynamicLoaderService(payload.PathToStore);
                            if (dllLoader != null)
                            {
                                returnPayload.Success = dllLoader.Loaded;
                                returnPayload.ErrorMessage = dllLoader.ErrorMessage;
                                dllLoader?.Dispose();
                            }

                        }
                        catch (Exception ex)
                        {
                            returnPayload.Success = false;
                            LoggingServices.Instance.WriteLine<AGSService>($"GetURLData.AGSDownloadType.Dll Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
                        }
                    }
                    else if (payload.Type == AGSDownloadType.Binary)
                    {
                        // Binary files are only checked for non-zero length; their content is not
                        // read.
                        var length = new FileInfo(payload.PathToStore).Length;
                        if (length <= 0)
                        {
                            returnPayload.Success = false;
                        }
                    }
                }
                else
                {
                    returnPayload.Success = false;
                    returnPayload.ErrorMessage = "File does not exists";
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<AGSService>($"GetURLData. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
                returnPayload.Success = false;
                returnPayload.ErrorMessage = $"{ex.Message}{ex.InnerException}";
            }
            // All work above is synchronous; the await only wraps the finished payload.
            return await Task.FromResult(returnPayload);
        }
        /// <summary>
        /// Handles two request kinds. A DetectGame invocation saves each candidate and tests it
        /// with the loader. Any other request runs one optimization through the loader for
        /// payload.GameID.
        /// </summary>
        public async Task<AGSBridgeReturnPayload> Invoke(AGSBridgePayload payload)
        {
            AGSBridgeReturnPayload returnPayload = new AGSBridgeReturnPayload
            {
                Success = true
            };
            try
            {
                if (payload == null)
                {
                    LoggingServices.Instance.WriteLine<Task<AGSBridgeReturnPayload>>($"Invoke. Null", LogLevel.Error);
                    throw new ArgumentNullException(nameof(payload));
                }

                // Failure is recorded here but execution continues. In the non-detect branch a
                // loaded loader replaces returnPayload, so this message survives only when the
                // loader does not load or the detect branch runs.
                if (string.IsNullOrEmpty(payload.DllPath))
                {
                    returnPayload.Success = false;
                    returnPayload.ErrorMessage = "Dll path is empty";
                    LoggingServices.Instance.WriteLine<AGSService>($"Invoke. Dll path is empty");
                }

                var agsLoader = new Game.AGSLoaderService(payload);
                if ((payload.OperationType == global::IXROREL.CommonLibrary.Model.Game.OperationType.Invoke) &&
                    (payload.MethodToCall == "DetectGame"))
                {
                    var detectedGameItem = new System.Collections.Generic.List<global::IXROREL.CommonLibrary.Model.Game.DetectionGameItem>();
                    if (payload.DetectionGameLists != null)
                    {
                        foreach (var game in payload.DetectionGameLists)
                        {
                            LoggingServices.Instance.WriteLine<AGSService>($"GetInstalledGames. Detecting {game.Name}");
                            // Each candidate is persisted before it is tested, with the name and
                            // the full JSON of the item passed through DataProtection.Encrypt,
                            // while TitleId and status are stored as given.
                            var dbGame = new DataAccessLibrary.Model.AGSGameInfoModel();
                            dbGame.TitleId = game.TitleId;
                            dbGame.TitleName = DataAccessLibrary.DBProtection.DataProtection.Encrypt(game.Name);
                            dbGame.Status = game.AGSStatus;
                            var jsongame = JsonConvert.SerializeObject(game);
                            dbGame.GameJson = DataAccessLibrary.DBProtection.DataProtection.Encrypt(jsongame);
                            var retValue = await SystrayAppContext.Database.SaveAGSGameInfoAsync(dbGame);
                            // Only a save result greater than zero lets the game be tested; a
                            // failed save skips the game and logs it.
                            if (retValue > 0)
                            {
                                // MethodArguments is replaced per game with a single string, the
                                // title id in invariant culture, so each call sees only the
                                // current game's id.
                                agsLoader.MethodArguments = new System.Collections.Generic.List<string>()
                                {
                                    game.TitleId.ToString(CultureInfo.InvariantCulture)
                                };
                                AGSBridgeReturnPayload payloadData = agsLoader.InitiateOptimization(payload.Token);

                                // A game counts as detected only with Success and ErrorCode 0.
                                // ErrorCode -1 triggers exactly one retry with the second argument
                                // true, and any other code drops the game. For example, -1 then 0
                                // adds it, while -1 then -1 drops it.
                                if ((payloadData.Success) &&
                                    (payloadData.ErrorCode == 0))
                                {
                                    detectedGameItem.Add(game);
                                }
                                else if (payloadData.ErrorCode == -1)
                                {
                                    payloadData = agsLoader.InitiateOptimization(payload.Token, true);
                                    if ((payloadData.Success) &&
                                        (payloadData.ErrorCode == 0))
                                    {
                                        detectedGameItem.Add(game);
                                    }
                                }
                            }
                            else
                            {
                                LoggingServices.Instance.WriteLine<AGSService>($"GetInstalledGames. Could not write to db {game.Name}", LogLevel.Error);
                            }
                        }
                    }
                    // Set even when no game passed or DetectionGameLists was null, giving the
                    // caller an empty list rather than null.
                    returnPayload.DetectedGameLists = detectedGameItem;
                }
                else
                {
                    LoggingServices.Instance.WriteLine<AGSService>($"Invoke. AGS Title {payload.GameID}");
                    if (agsLoader.Loaded)
                    {
                        returnPayload = agsLoader.InitiateOptimization(payload.Token);
                        // The -1 retry applies only to OperationType.Invoke; other operation types
                        // return the first result unchanged.
                        if (returnPayload.ErrorCode == -1 && payload.OperationType == global::IXROREL.CommonLibrary.Model.Game.OperationType.Invoke)
                        {
                            returnPayload = agsLoader.InitiateOptimization(payload.Token, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<AGSService>($"DetectGames. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
                returnPayload.Success = false;
                returnPayload.ErrorMessage = $"DetectGames. Exception:{ex.Message}{ex.InnerException}";
            }
            return await Task.FromResult(returnPayload);
        }
        /// <summary>
        /// Success is always overwritten from retResult at the end. With AGS20Enabled but a loader
        /// that does not load, retResult stays true and an otherwise empty payload reports success.
        /// On the older path only the boolean from apply or restore survives; no data or error text
        /// is returned unless an exception occurs.
        /// </summary>
        public async Task<AGSBridgeReturnPayload> ProcessAGSPayload(AGSBridgePayload payLoad)
        {
            AGSBridgeReturnPayload returnPayload = new AGSBridgeReturnPayload();
            bool retResult = true;
            try
            {
                if (payLoad == null)
                {
                    LoggingServices.Instance.WriteLine<Task<AGSBridgeReturnPayload>>($"ProcessAGSPayload. Null", LogLevel.Error);
                    throw new ArgumentNullException(nameof(payLoad));
                }

                if (payLoad.AGS20Enabled)
                {
                    LoggingServices.Instance.WriteLine<AGSService>($"ProcessAGSPayload. AGS 2.0 enabled");
                    var agsLoader = new Game.AGSLoaderService(payLoad);
                    if (agsLoader.Loaded)
                    {
                        returnPayload = agsLoader.InitiateOptimization(payLoad.Token);
                        retResult = returnPayload.Success;
                    }
                }
                else
                {
                    if (payLoad.Optimize)
                    {
                        retResult = await this.ApplyAGSGameSettingsAsync(payLoad.AppFolder, payLoad.GameID, payLoad.GameEXEPath);
                    }
                    else
                    {
                        retResult = await this.RestoreAGSGameSettingsAsync(payLoad.AppFolder, payLoad.GameID, payLoad.GameEXEPath);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<AGSService>($"ProcessAGSPayload. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
                retResult = false;
                returnPayload.ErrorMessage = $"ProcessAGSPayload. Exception:{ex.Message}{ex.InnerException}";
            }
            returnPayload.Success = retResult;
            return await Task.FromResult(returnPayload);
        }
        
        /// <summary>
        /// Builds the argument string passed to the native export. For gameExe "C:\G\x.exe" it
        /// starts "exe_name=x.exe;exe_path=C:\G;cache_path=..." and continues with profile, GPU,
        /// platform, display and driver fields. Values are inserted without escaping, so a ';' or
        /// '=' inside one would blur field boundaries. Any exception is logged and turned into
        /// null, which both callers treat as failure.
        /// </summary>
        public async Task<string> GetGameArguments(string appFolder, string gameID, string gameExe)
        {
            try
            {
                var platInfo = new SystemInformationHandler.PlatformInformation();
                PlatformInfo info = platInfo.GetPlatformInfo(new PlatformPayload { AppFolder = appFolder });
                string platID = platInfo.GetPlatformID();
                LoggingServices.Instance.WriteLine<AGSService>($"GetGameArguments. Platform ID: {platID}");
                string strDisplayRes = Display.DisplayManager.GetCurrentMode();
                LoggingServices.Instance.WriteLine<AGSService>($"GetGameArguments. Display: {strDisplayRes}");
                // Only the first graphics entry is used. A null device id becomes an empty gpu_id,
                // but an empty GraphicsInfo makes First() throw and the method returns null.
                string strGPUID = info.GraphicsInfo.First().Value.GfxDeviceID != null ? info.GraphicsInfo.First().Value.GfxDeviceID.ToString(CultureInfo.InvariantCulture) : string.Empty;
                LoggingServices.Instance.WriteLine<AGSService>($"GetGameArguments. GPU ID: {strGPUID}");
                string strGraphicsVer = info.GraphicsInfo.First().Value.GfxDriverVersion;
                LoggingServices.Instance.WriteLine<AGSService>($"GetGameArguments. Driver Version: {strGraphicsVer}");
                string userProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                LoggingServices.Instance.WriteLine<AGSService>($"GetGameArguments. userProfile Path: {userProfilePath}");
                string userProfileName = Environment.UserName;
                LoggingServices.Instance.WriteLine<AGSService>($"GetGameArguments. User Profile: {userProfileName}");
                // Becomes an empty string when the game folder does not exist, so cache_path is
                // then left blank rather than failing.
                string cachePath = await this.GetAGSGameFolder(appFolder, gameID);
                LoggingServices.Instance.WriteLine<AGSService>($"GetGameArguments. Cache Path: {cachePath}");
                var exeName = Path.GetFileName(gameExe);
                LoggingServices.Instance.WriteLine<AGSService>($"GetGameArguments. Exe name: {exeName}");
                var exePath = Path.GetDirectoryName(gameExe);
                LoggingServices.Instance.WriteLine<AGSService>($"GetGameArguments. Exe Path: {exePath}");
                string agsArguments = $"exe_name={exeName};exe_path={exePath};cache_path={cachePath};ac_user_prof_path={userProfilePath};ac_user_prof={userProfileName};gpu_id={strGPUID};platform_id={platID};max_display_res={strDisplayRes};graphics_driver_ver={strGraphicsVer}";
                LoggingServices.Instance.WriteLine<AGSService>($"csFullpath: {agsArguments}");
                return agsArguments;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<AGSService>($"GetGameArguments. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// Returns "&lt;appFolder&gt;\Games\&lt;gameID&gt;" only when that directory exists. An
        /// empty or null appFolder, or a missing directory, gives string.Empty, which callers test
        /// with IsNullOrEmpty. No asynchronous work happens; Task.FromResult just wraps the value.
        /// </summary>
        private async Task<string> GetAGSGameFolder(string appFolder, string gameID)
        {
            if (!string.IsNullOrEmpty(appFolder))
            {
                var gameFolder = Path.Combine(appFolder, "Games");
                gameFolder = Path.Combine(gameFolder, gameID);
                if (Directory.Exists(gameFolder))
                {
                    return await Task.FromResult(gameFolder);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps the game folder to a library file named after the game id inside it. For appFolder
        /// "C:\App" and gameID "123" it checks "C:\App\Games\123\123.dll". An empty string means
        /// not found, which the apply and restore paths treat as nothing to do.
        /// </summary>
        private async Task<string> GetAGSLibraryLocation(string appFolder, string gameID)
        {
            if (!string.IsNullOrEmpty(appFolder))
            {
                var gameFolder = await this.GetAGSGameFolder(appFolder, gameID);
                if (!string.IsNullOrEmpty(gameFolder))
                {
                    var agxDll = Path.Combine(gameFolder, gameID) + ".dll";
                    LoggingServices.Instance.WriteLine<AGSService>($"Dll location: {agxDll}");
                    if (File.Exists(agxDll))
                    {
                        LoggingServices.Instance.WriteLine<AGSService>($"Dll exists");
                        return agxDll;
                    }
                }
            }

            LoggingServices.Instance.WriteLine<AGSService>($"Dll location not found");
            return string.Empty;
        }
        
    }
    /// <summary>
    /// Loads a native library, calls one exported function that takes the argument string, and
    /// unloads it, all within a single call.
    /// </summary>
    internal static class AGSLibraryHandler
    {
        /// <summary>
        /// The export must match this shape: one string argument and an int result, with marshaling
        /// left to the defaults.
        /// </summary>
        private delegate int AGSFunction(string agsArgs);
        /// <summary>
        /// Returns the export's own result, or 0 when LoadLibrary or GetProcAddress yields a zero
        /// handle. A resolution failure is therefore indistinguishable from a successful call that
        /// returned 0.
        /// </summary>
        public static int CallAGSFunction(string dllPath, string functionName, string agsArgs)
        {
            int functionResult = 0;
            var libraryHandle = PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.LoadLibrary(dllPath);
            if (libraryHandle != System.IntPtr.Zero)
            {
                var functionHandle = PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.GetProcAddress(libraryHandle, functionName);
                if (functionHandle != System.IntPtr.Zero)
                {
                    var d = (AGSFunction)Marshal.GetDelegateForFunctionPointer(functionHandle, typeof(AGSFunction));
                    functionResult = d(agsArgs);
                }

                // The library is freed right after the call, so the delegate must not be kept or
                // invoked afterwards; every call pays for a fresh load and unload.
                PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.FreeLibrary(libraryHandle);
                libraryHandle = System.IntPtr.Zero;
            }
            return functionResult;
        }
    }
}
