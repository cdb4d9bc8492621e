/*
 * Holds the settings from one bridge payload and uses them to load a library and invoke a named
 * method on it. The constructor decides which library path to keep and records in Loaded whether
 * the expected folder or file was found. InitiateOptimization later opens that path through
 * DynamicLoaderService, calls the method with the stored database path, arguments and simulation
 * flag, and disposes the loader afterwards. Failures come back in the returned payload rather than
 * as exceptions.
 */
using MIVOVEX.ML.AGSLoader.Service;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Model.Game;
using System;
using System.Collections.Generic;
using System.IO;

namespace MIVOVEX.ML.BackgroundSysTray.Game
{
    /// <summary>
    /// Defines the <see cref="AGSLoaderService" />
    /// </summary>
    public class AGSLoaderService
    {
        /// <summary>
        /// Gets a value indicating whether Loaded
        /// </summary>
        public bool Loaded { get; }

        public OperationType Type;

        public List<string> MethodArguments;

        private readonly string DllLocationPath;

        private readonly string OfflineDetectionDllLocationPath;

        private readonly string MethodToCall;

        private readonly string DBPathName;

        private readonly bool SimulationGamesEnabled;

        /// <summary>
        /// Throws ArgumentNullException for a null payload; a missing folder or file sets Loaded to
        /// false instead of throwing.
        /// </summary>
        public AGSLoaderService(AGSBridgePayload payload)
        {
            if (payload == null)
            {
                LoggingServices.Instance.WriteLine<AGSLoaderService>("AGSLoaderService. Null", LogLevel.error);
                throw new ArgumentNullException("payload");
            }

            LoggingServices.Instance.WriteLine<AGSService>("AGSLoaderService. Initializing", LogLevel.verbose);

            this.Type = payload.OperationType;

            if (payload.OperationType == OperationType.OptDownload)
            {
                // For a download the path is first set to the game's cache folder, e.g. CachePath
                // C:\cache and GameID 42 give C:\cache\42. If that folder exists, the path is
                // replaced by DllPath; otherwise the folder path stays in DllLocationPath and
                // Loaded is false.
                var DownloadCacheFolder = DllLocationPath = Path.Combine(payload.CachePath, payload.GameID);
                if (Directory.Exists(DownloadCacheFolder))
                {
                    DllLocationPath = payload.DllPath;
                    Loaded = true;
                }
                else
                {
                    Loaded = false;
                }
            }
            else
            {
                // The offline detection path is stored for every non-download operation, whether
                // or not that file exists; for downloads it stays null.
                this.OfflineDetectionDllLocationPath = payload.OfflineDetectionPath;
                if (File.Exists(payload.DllPath))
                {
                    LoggingServices.Instance.WriteLine<AGSService>("AGSLoaderService. detect dll exists", LogLevel.verbose);
                    DllLocationPath = payload.DllPath;
                    Loaded = true;
                }
                else
                {
                    // DllLocationPath stays null on this branch.
                    Loaded = false;
                }
            }

            MethodToCall = payload.MethodToCall;

            DBPathName = payload.DBPath;

            // Stores a reference to the payload's list, so later changes to that list are seen
            // here.
            MethodArguments = payload.MethodStrArguments;
            SimulationGamesEnabled = payload.SimulationEnabled;
        }

        /// <summary>
        /// The InitiateOptimization
        /// </summary>
        /// <param name="token">The token<see cref="string"/></param>
        /// <returns>The <see cref="AGSBridgeReturnPayload"/></returns>
        public AGSBridgeReturnPayload InitiateOptimization(string token, bool bUseOfflineDetectionDll = false)
        {
            var returnHandle = new AGSBridgeReturnPayload();

            try
            {
                string LocalDllPath = string.Empty;
                if (bUseOfflineDetectionDll == true)
                    LocalDllPath = OfflineDetectionDllLocationPath;
                else
                    LocalDllPath = DllLocationPath;
                LoggingServices.Instance.WriteLine<AGSService>("InitiateOptimization. loading dll "+LocalDllPath, LogLevel.verbose);
                using (var agsLoaderClient = new DynamicLoaderService(LocalDllPath))
                {
                    // If the library did not load, the default payload created above is returned
                    // with no error message set.
                    if (agsLoaderClient != null && agsLoaderClient.Loaded)
                    {
                        returnHandle = agsLoaderClient.InvokeAGSMethod(DBPathName, MethodToCall, token, MethodArguments, SimulationGamesEnabled);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are caught and copied into ErrorMessage with Success false, so
                // callers must check the payload instead of catching.
                LoggingServices.Instance.WriteLine<AGSLoaderService>("InitiateOptimization. Exception " + ex.InnerException + ex.Message, LogLevel.error);
                returnHandle.ErrorMessage = "InitiateOptimization. Exception " + ex.InnerException + ex.Message;
                returnHandle.Success = false;
            }
            return returnHandle;
        }
    }
}
