/*
 * Looks up the launcher's install folder under the WOW6432Node key of the local-machine registry.
 * When the launcher file exists there, it hands that path to AGSService through the caller's
 * bridge payload. The returned payload carries the computed path and a Status that is true only
 * when the file existed and Invoke finished without throwing. Every error, a null payload
 * included, is logged and becomes Status false instead of escaping.
 */
using System;
using System.ServiceModel;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Logging;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace MIVOVEX.ML.BackgroundSysTray.RequestHandlers
{
    public static class OverwolfHandler
    {
        public async static Task<OverwolfPayload> LaunchOverwolf(OverwolfRequestPayload payload)
        {
            OverwolfPayload returnPayload = new OverwolfPayload();
            bool found = false;

            try
            {
                if (payload == null)
                {
                    LoggingServices.Instance.WriteLine($"{nameof(LaunchOverwolf)}. Null", LogLevel.Error);
                    throw new ArgumentNullException(nameof(payload));
                }

                string overwolfInstallPath = string.Empty;
                string filePath = @"SOFTWARE\WOW6432Node\Overwolf\";
                var resultGet = RegistryService.GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, filePath, "InstallFolder", Microsoft.Win32.RegistryValueKind.String, out overwolfInstallPath);

                if (resultGet)
                {
                    // This is plain concatenation, so a stored folder of C:\Apps\ yields
                    // C:\Apps\OverwolfLauncher.exe; FilePath is set even when that file then turns
                    // out to be missing.
                    string fullFilePath = overwolfInstallPath + "OverwolfLauncher.exe";
                    returnPayload.FilePath = fullFilePath;

                    found = true;

                    if (System.IO.File.Exists(fullFilePath))
                    {
                        found = true;

                        // This replaces any earlier arguments with the path and an empty second
                        // string; a null AGSBridgePayload throws here and ends with Status false.
                        payload.AGSBridgePayload.MethodStrArguments = new List<string>() { fullFilePath, string.Empty };

                        AGSService agsService = new AGSService();
                        await agsService.Invoke(payload.AGSBridgePayload);
                    }
                    else
                    {
                        found = false;
                    }
                }
                else
                {
                    found = false;
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine($"{nameof(LaunchOverwolf)}. Exception:" + e.Message + e.InnerException, LogLevel.Error);
                found = false;
            }

            returnPayload.Status = found;
            return await Task.FromResult(returnPayload);
        }
    }
}
