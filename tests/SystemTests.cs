/*
 * Tests the tray's request handler in this process through TrayRequest.Send, which puts the
 * payload into the request as JSON and waits for the handler's result. Each test sets up state,
 * either HKLM values under the display driver keys or a different simulated machine, then sends
 * one bridge command and compares the typed reply with that state. Registry and machine are shared
 * by the whole process, so tests run one at a time, and a test that swaps the machine puts
 * machine.json back before it asserts anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Model.ControlCenter;
using IXROREL.CommonLibrary.Model.Support;
using IXROREL.CommonLibrary.Model.System;
using Microsoft.Win32;
using MIVOVEX.ML.BackgroundSysTray;
using Windows.Storage;
using Xunit;

namespace Tests
{
    /// <summary>
    /// System, preferences, initialization, support and file jobs, on the simulated machine and the
    /// driver keys of the simulated display device in Mono's registry.
    /// </summary>
    public class SystemTests
    {
        /// <summary>
        /// Key paths come from NativeMethods, so the tests write to the same keys NativeMethods
        /// names.
        /// </summary>
        private const string DisplayKey = NativeMethods.DisplayDriverKey;
        private const string ComponentKey = NativeMethods.ComponentDriverKey;

        /// <summary>
        /// CreateSubKey opens the key or creates it if it is missing, so a write works on an empty
        /// registry; the key is disposed after each value.
        /// </summary>
        private static void SetHKLM(string key, string name, object value)
        {
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key))
                k.SetValue(name, value);
        }

        /// <summary>
        /// Blocks on Result, so an exception in the handler fails the test as an
        /// AggregateException; a reply of another type fails it at the cast.
        /// </summary>
        private static T Send<T>(BridgeCommand command, object payload = null)
        {
            return (T)TrayRequest.Send(command, payload).Result;
        }

        /// <summary>
        /// Builds a new payload on each use, so no test sees changes another test made to it. Its
        /// unit strings are what the replies append, as in "2 GB" or "2803 MHz".
        /// </summary>
        private static PlatformPayload Localized => new PlatformPayload { LocalizedGB = "GB", LocalizedMB = "MB", LocalizedMHz = "MHz", AppFolder = Path.GetTempPath(), LocalizedDisplayName = "Built-in" };

        [Fact]
        public void AllInitializationFeaturesComeFromTheMachine()
        {
            // One request returns every initialization feature, with the platform part localized
            // by the wrapped payload.
            var all = Send<AllPayload>(BridgeCommand.Get_All_InitializationFeatures, new AllRequestPayload { _platformPayload = Localized });

            Assert.Equal(2, all._displayPayloadCollection.DisplayPayloads.Count);
            Assert.NotEmpty(all._displayEDIDPayloadCollection.DisplayEDIDPayloads);
            Assert.NotNull(all._powerFeatureSettings.Single()._supportedFeatures);
            Assert.NotNull(all._videoSettings.Features);
            Assert.Equal("9A49", all._platformInfo.GraphicsInfo.Values.Single().GfxDeviceID);
            // Single() also checks that the global settings list has exactly one entry.
            Assert.Equal(50594u, all._globalSettingsPayload.Single().AdapterID.LowPart);
        }

        [Theory]
        [InlineData("3.0.0.0", false, false, false, false)]
        [InlineData("2.0.1.0", true, false, false, true)]
        [InlineData("1.4.0.0", false, false, true, false)]
        [InlineData("1.2.0.0", false, true, false, false)]
        public void DriverCuiInfoFollowsTheControlPanelVersion(string version, bool dch, bool dc, bool storeApp, bool newBackend)
        {
            // DCHUVen is 1 in every row, and IsUWDDriver is expected true whatever the version is.
            SetHKLM(@"SYSTEM\CurrentControlSet\Services\igfx", "DCHUVen", 1);
            SetHKLM(ComponentKey, "Inst", "cui");
            SetHKLM(ComponentKey, "InstPath", @"C:\CUI");
            SetHKLM(ComponentKey, "Version", version);

            // With no payload, the request carries no request_payload entry.
            var info = Send<DriverCUIInfo>(BridgeCommand.DRIVER_CUI_INFO);

            Assert.True(info.IsUWDDriver);
            Assert.Equal(new[] { dch, dc, storeApp, newBackend, version != "3.0.0.0" }, new[] { info.IsDCHDriver, info.IsDCDriver, info.CanLaunchStoreAppForDC, info.IsNewBackendAvailable, info.HasNonStoreCUI });
        }

        [Fact]
        public void PlatformIdIsTheMachinesProductFamily()
        {
            // ResetMachine runs before the assertion, so a failing assertion can't leave the Tiger
            // Lake machine in place for later tests.
            TrayRequest.LoadTigerLakeMachine();
            string id = Send<string>(BridgeCommand.System_GetPlatformId);
            TrayRequest.ResetMachine();

            Assert.Equal("IGFX_TIGERLAKE_LP", id);
        }

        [Fact]
        public void PlatformInfoListsSystemAdapterDriverAndMonitors()
        {
            var info = Send<PlatformInfo>(BridgeCommand.System_GetPlatformInfo, Localized);

            Assert.Equal(new[] { "Microsoft Windows 11 Pro", "10.0.22621", "15.81 GB DDR4" }, new[] { info.OSName, info.OSVersion, info.SysMemory });
            Assert.Equal(new[] { "4", "2803 MHz", "GenuineVendor" }, new[] { info.SysProcessorCoreCount, info.SysProcessorSpeed, info.SysProcessorMfgr });
            Assert.Equal(new[] { "Contoso Ltd.", "BSN0123456789", "Desktop" }, new[] { info.BoardManufacturer, info.BoardSerialNumber, info.SysType });
            // Disks are numbered from 1 and joined with Environment.NewLine.
            Assert.Equal("1: NVMe SSD 476 GB" + Environment.NewLine + "2: SATA HDD 931 GB", info.SysHardDisk);

            // Single() fails if the machine reports more than one adapter.
            GraphicsPayloadInfo adapter = info.GraphicsInfo.Values.Single();
            Assert.Equal("30.0.101.1191", adapter.GfxDriverVersion);
            Assert.Equal("9A49", adapter.GfxDeviceID);
            Assert.Equal(new[] { "2 GB", "128 MB" }, new[] { adapter.SharedMemorySize, adapter.DedicatedMemorySize });
            Assert.Equal(CoreFamily.GEN11, info.CoreFamily);
            Assert.Contains("DELL P2419H", info.DispMonitor);
        }

        [Theory]
        [InlineData(1, UserModesEnum.Enable)]
        [InlineData(0, UserModesEnum.Disable)]
        public void CorporateSettingFollowsShowGaming(int showGaming, UserModesEnum expected)
        {
            // 1 is expected to give Enable and 0 to give Disable.
            SetHKLM(DisplayKey, "ShowGaming", showGaming);

            var setting = Send<CorporateUserSettingPayload>(BridgeCommand.Preferences_GeneralSetting, new PreferencesInputPayload { Type = PreferenceGeneralType.Get_CorporateUserSettings });

            Assert.Equal(expected, setting.IsGamingEnabled);
        }

        [Fact]
        public void ShowGamingInfoIsInvalidWithoutTheValue()
        {
            // Passing false to DeleteValue means an absent value raises no exception, so the test
            // can run again.
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(DisplayKey))
                k.DeleteValue("ShowGaming", false);

            // An absent value gives Invalid, a third state beside Enable and Disable.
            Assert.Equal(UserModesEnum.Invalid, Send<CorporateUserSettingPayload>(BridgeCommand.Show_Gaming_Info).IsGamingEnabled);
        }

        [Fact]
        public void LockDisplaySetShowsInGet()
        {
            // Setting true and then false checks that a change shows in Get in each direction, not
            // just the first state.
            foreach (bool enable in new[] { true, false })
            {
                var set = Send<LockDisplayResultPayload>(BridgeCommand.Preferences_GeneralSetting, new PreferencesInputPayload { Type = PreferenceGeneralType.Set_Lock_Display, LockDisplayInputPayloadValue = enable });
                var get = Send<LockDisplayResultPayload>(BridgeCommand.Preferences_GeneralSetting, new PreferencesInputPayload { Type = PreferenceGeneralType.Get_Lock_Display });

                Assert.True(set.Success);
                Assert.True(get.Supported);
                Assert.Equal(enable, get.Enabled);
            }
        }

        [Fact]
        public void GlobalSettingsSetThenGetRoundTrips()
        {
            foreach (bool exists in new[] { true, false })
            {
                Assert.True(Send<GlobalSettingReturnPayload>(BridgeCommand.GlobalSettings_Set, new GlobalSettingsPayload { ApplicationProfileExist = exists }).status);
                Assert.Equal(exists, Send<List<GlobalSettingsPayload>>(BridgeCommand.GlobalSettings_Get).Single().ApplicationProfileExist);
            }
            // A set request with no payload is expected to report failure.
            Assert.False(Send<GlobalSettingReturnPayload>(BridgeCommand.GlobalSettings_Set).status);
        }

        [Fact]
        public void CaptchaIsDrawnToStagingFromTheAlphabet()
        {
            string bitmap = Path.Combine(ApplicationData.Current.LocalFolder.Path, "Staging", "captcha.bmp");
            // The bitmap is deleted first, so File.Exists afterwards shows that this request wrote
            // it.
            File.Delete(bitmap);

            var captcha = Send<CaptchaPayload>(BridgeCommand.Support_GenerateCaptcha, new CaptchaPayload { Alphabet = "AB" });

            // A normal code is six characters, each taken from the two-letter alphabet.
            Assert.True(File.Exists(bitmap));
            // About one code in fifty is a fixed word instead.
            Assert.True(captcha.Code.Length == 6 && captcha.Code.All("AB".Contains) || SupportConstants.CaptchaEasterEggs.Contains(captcha.Code));
        }

        [Fact]
        public void CaptchaIsSpoken()
        {
            Assert.True(Send<CaptchaReturnPayload>(BridgeCommand.Support_SpeakCaptcha, new CaptchaPayload { Code = "AB12" }).Status);
        }

        [Fact]
        public void FileOperationsActOnFilesAndFailOnAMissingSource()
        {
            // A random folder name per run keeps the test apart from earlier runs and from other
            // files in the temp folder.
            string dir = Path.Combine(Path.GetTempPath(), "fileops-" + Path.GetRandomFileName()), src = Path.Combine(dir, "src"), dst = Path.Combine(dir, "dst");
            Directory.CreateDirectory(src);
            Directory.CreateDirectory(dst);
            File.WriteAllText(Path.Combine(src, "a.txt"), "a");
            // The writer is disposed before the archive, so the entry "inner.txt" holding "z" is
            // complete when the archive is written.
            using (ZipArchive zip = ZipFile.Open(Path.Combine(src, "z.zip"), ZipArchiveMode.Create))
                using (var w = new StreamWriter(zip.CreateEntry("inner.txt").Open())) w.Write("z");
            // info holds key and value pairs in turn, added to the payload pair by pair; an odd
            // count would throw at info[i + 1].
            bool Run(FileOperations op, params string[] info)
            {
                var payload = new FileOperationsPayload(op);
                for (int i = 0; i < info.Length; i += 2)
                    payload.Add(info[i], info[i + 1]);
                return Send<FileOperationsResultPayload>(BridgeCommand.File_Operations, payload).IsSuccess;
            }

            // a.txt is copied to dst as b.txt, and b.txt is then moved back to src as c.txt.
            Assert.True(Run(FileOperations.Copy, "FileName", "a.txt", "FileDir", src, "TargetName", "b.txt", "TargetDir", dst));
            Assert.True(Run(FileOperations.Move, "FileName", "b.txt", "FileDir", dst, "TargetName", "c.txt", "TargetDir", src));
            Assert.True(Run(FileOperations.Extract, "FileName", "z.zip", "FileDir", src));   // no target: the archive's own folder, the archive kept
            Assert.True(File.Exists(Path.Combine(src, "z.zip")));
            // The second extraction puts inner.txt into dst and deletes z.zip, so src ends with
            // c.txt and inner.txt only, once a.txt is deleted.
            Assert.True(Run(FileOperations.Extract, "FileName", "z.zip", "FileDir", src, "TargetDir", dst, "DeleteSourceFile", "true"));
            Assert.True(Run(FileOperations.DeleteFile, "FileName", "a.txt", "FileDir", src));
            Assert.Equal(new[] { "c.txt", "inner.txt" }, Directory.GetFiles(src).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal("z", File.ReadAllText(Path.Combine(dst, "inner.txt")));
            // A missing source gives IsSuccess false.
            Assert.False(Run(FileOperations.Copy, "FileName", "missing.txt", "FileDir", src, "TargetName", "x.txt", "TargetDir", dst));
            // DeleteFolder removes the folder along with both subfolders and their files.
            Assert.True(Run(FileOperations.DeleteFolder, "FileDir", dir));
            Assert.False(Directory.Exists(dir));
        }
    }
}
