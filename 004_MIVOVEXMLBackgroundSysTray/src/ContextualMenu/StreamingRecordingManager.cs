using System.Threading.Tasks;
using MIVOVEX.DataAccessLibrary;
using MIVOVEX.DataAccessLibrary.Interface;
using MIVOVEX.DataAccessLibrary.Model;
using MIVOVEX.ML.BackgroundSysTray.HotKey;
using MIVOVEX.ML.BackgroundSysTray.RequestHandlers;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Model.HotKey;
using Windows.ApplicationModel;
using Windows.Media.Devices;

namespace MIVOVEX.ML.BackgroundSysTray.ContextualMenu
{
    /// <summary>
    /// This class is used to manage Start/Stop streams from the runcollector.
    /// </summary>
    public class StreamingRecordingManager
    {
        private static readonly DataAccess Db = new DataAccess();

        /// <summary>
        /// Database accessor
        /// </summary>
        public static IDataAccess Database
        {
            get { return Db; }
        }

        /// <summary>
        /// Reacts to hotkey events send from the runcollector.
        /// Only StartRecording and StopRecording are supported.
        /// </summary>
        /// <param name="actionID">Action ID sent from the runcollector</param>
        /// <returns>Operation status</returns>
        public async Task<bool> ProcessRecordingEvent(int actionID)
        {
            // Every action ID other than StartRecording, including unknown ones, falls through to
            // the stop branch.
            HotKeyActionID hotKey = (HotKeyActionID)actionID;
            if (hotKey == HotKeyActionID.StartRecording)
            {
                try
                {
                    // Start is refused while a capture is already running, so a repeated hotkey
                    // press does not launch a second session.
                    bool isRecording = await this.IsTitanRecording();
                    if (isRecording)
                    {
                        return false;
                    }

                    var settings = await Database.GetAllCaptureSettingsAsync(null);
                    // Only the first capture setting marked active is used; if none is active, the
                    // method ends up returning true without starting anything.
                    foreach (var setting in settings)
                    {
                        if (setting.IsActive == (int)ActiveState.Active)
                        {
                            // With streaming enabled, the stream URL goes into LocalFilePath;
                            // otherwise the field holds the folder path plus the file name with
                            // ".mp4" added.
                            TitanSDKRequestPayload payload = new TitanSDKRequestPayload()
                            {
                                DllPath = System.IO.Path.Combine(Package.Current.InstalledLocation.Path, "Libs\\TitanSDK\\RTGrab.dll"),
                                EnableMouse = (uint)setting.EnableMouse,
                                OutHeight = (uint)setting.Height,
                                OutWidth = (uint)setting.Width,
                                DisplayId = 1,
                                LocalFilePath = setting.EnableStreaming == (int)ActiveState.Active ? setting.StreamURL : System.IO.Path.Combine(setting.FolderPath, setting.FileName + ".mp4"),
                                FPS = CaptureSettingsInterpreter.GetFPSFromEnum((global::IXROREL.CommonLibrary.Model.Capture.FPS)setting.FPS),
                                Bitrate = (uint)setting.Bitrate,
                                CaptureType = (uint)setting.EnableScreenCapture,
                                EnableAudio = CheckIfAudioRendererPresent() ? (uint)setting.EnableAudioCapture : (uint)ActiveState.Inactive,
                                AudioBitrate = (uint)setting.AudioBitrate,
                                PresetId = (ushort)1,
                                Command = CaptureSDKCommand.START
                            };

                            // The path check in CheckIfTitanCanStart applies the file name rules
                            // only to local file paths, not to a stream URL.
                            bool result = CheckIfTitanCanStart(payload);
                            if (result)
                            {
                                bool operationStatus = TitanSDK.LoadTitan(payload).Status;
                                return await Task.FromResult(operationStatus);
                            }

                            return await Task.FromResult(false);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    LoggingServices.Instance.WriteLine<SystrayAppContext>($"ProcessRecordingEvent: {ex.Message}{ex.InnerException}", LogLevel.Error, null, LogFilters.Minimal);
                    return await Task.FromResult(false);
                }
            }
            else
            {
                // Stop is sent without first checking whether a capture is running; the result
                // reflects only the unload call's status.
                bool operationStatus = TitanSDK.UnLoadTitan(null).Status;
                return await Task.FromResult(operationStatus);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Retrieves the status of the titan SDK.
        /// </summary>
        /// <returns>Recording status</returns>
        public async Task<bool> IsTitanRecording()
        {
            TitanSDKPayload titanSDKLoaded = await TitanSDK.GetTitanStatus();
            if (titanSDKLoaded.Status)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// This function is used to ensure all requirements are present for Titan to start
        /// </summary>
        /// <param name="payload">Payload containing start attributes</param>
        /// <returns>Start condition</returns>
        private bool CheckIfTitanCanStart(TitanSDKRequestPayload payload)
        {
            // Validate audio capture
            if ((payload.EnableAudio == (uint)ActiveState.Active) && !CheckIfAudioRendererPresent())
            {
                // An audio request is rejected when no default render device exists, even though
                // the caller already forces EnableAudio to inactive in that case.
                return false;
            }

            // Validate save file path
            if (string.IsNullOrEmpty(payload.LocalFilePath))
            {
                return false;
            }

            // Validate save file name
            string fileName = System.IO.Path.GetFileName(payload.LocalFilePath);
            bool isStreamUrl = System.Uri.TryCreate(payload.LocalFilePath, System.UriKind.Absolute, out System.Uri streamUri) && !streamUri.IsFile;
            // File names longer than 20 characters, counting the extension, are rejected. For
            // example, a 16-character name plus ".mp4" is the longest accepted.
            if (!isStreamUrl && (string.IsNullOrEmpty(fileName) || (fileName.Length > 20)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks if any audio rendering device (Speaker / Scarlett) is present
        /// </summary>
        /// <returns>Operation completion status</returns>
        private bool CheckIfAudioRendererPresent()
        {
            // Only the default render device is checked. An empty or null ID is read as no audio
            // output being present.
            string audioDeviceId = MediaDevice.GetDefaultAudioRenderId(AudioDeviceRole.Default);
            return !string.IsNullOrEmpty(audioDeviceId);
        }
    }
}
