/*
 * Tests three parts of the common library: the log filters that ConfigService reads from
 * config.json in ApplicationData's local folder, the Encrypt and Decrypt string extensions, and
 * the Value that CaptureEnumConverter gives for each kind of key. The filter test writes the file
 * for each row and removes it again.
 */
using System;
using System.IO;
using IXROREL.CommonLibrary.Config;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Capture;
using IXROREL.CommonLibrary.Util;
using Windows.Storage;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The common library (001): log filters from config.json in the local folder, DataProtection,
    /// CaptureEnumConverter.
    /// </summary>
    public class CommonLibraryTests
    {
        /// <summary>
        /// A null config means no file at all. The last two rows expect a disabled filter, or a
        /// value that is not a boolean, to leave the AllComponents default.
        /// </summary>
        [Theory]
        [InlineData(null, LogFilters.AllComponents)]
        [InlineData("{'settings':{'logging_filters':{'primary_filters':{'filters':[{'name':'AllDisplay','value':true},{'name':'Home','value':false}]},'component_filters':{'filters':[{'name':'Video','value':true}]}}}}", LogFilters.AllDisplay)]
        [InlineData("{'settings':{'logging_filters':{'component_filters':{'filters':[{'name':'Video','value':true},{'name':'GPU','value':true},{'name':'Power','value':false}]},'internal_filters':{'component_filters':{'filters':[{'name':'EntryExit','value':true}]}}}}}", LogFilters.ErrorsAndStartup | LogFilters.Video | LogFilters.GPU | LogFilters.EntryExit)]
        [InlineData("{'settings':{'logging_filters':{'component_filters':{'filters':[{'name':'Video','value':false}]}}}}", LogFilters.AllComponents)]
        [InlineData("{'settings':{'logging_filters':{'component_filters':{'filters':[{'name':'Video','value':'maybe'}]}}}}", LogFilters.AllComponents)]
        public void LogFiltersComeFromConfigFile(string config, LogFilters expected)
        {
            string file = Path.Combine(ApplicationData.Current.LocalFolder.Path, "config.json");
            // Clears any file left from an earlier row or run. File.Delete does nothing for a
            // missing file, and the folder exists because ApplicationData creates it.
            File.Delete(file);
            if (config != null)
            {
                File.WriteAllText(file, config);
            }

            try
            {
                Assert.Equal(expected, ConfigService.GetLogFiltersFromConfigFile());
            }
            finally
            {
                // Runs even when the assertion fails, so a config written here never reaches a
                // later test.
                File.Delete(file);
            }
        }

        [Fact]
        public void DataProtectionRoundTripsAndRefusesEmptyInput()
        {
            string cipher = "Game title ü".Encrypt();

            Assert.NotEqual("Game title ü", cipher);
            // Encrypting the same text twice must give different ciphertexts.
            Assert.NotEqual(cipher, "Game title ü".Encrypt());
            Assert.Equal("Game title ü", cipher.Decrypt());
            // Empty input to Encrypt and null input to Decrypt are both expected to throw
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => "".Encrypt());
            Assert.Throws<ArgumentException>(() => ((string)null).Decrypt());
        }

        [Theory]
        [InlineData(FPSEnum.e60, "60")]
        [InlineData(VideoResolutionEnum.e1080, "(1920, 1080)")]
        [InlineData(VideoFileTypeEnum.MP4, ".mp4")]
        [InlineData(AudioBitrateEnum.e192, "192000")]
        [InlineData(LogLevel.Info, "")]
        public void CaptureEnumConverterGivesTheValueOfEachKey(object key, string expected)
        {
            // Convert.ToString turns a null Value into "", so the LogLevel row passes whether
            // Value is null or an empty string.
            Assert.Equal(expected, Convert.ToString(new CaptureEnumConverter<object>(key).Value));
        }
    }
}
