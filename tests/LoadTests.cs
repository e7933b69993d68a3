/*
 * Checks that a new data manager reads time.xml and every timecycle file of the sample project.
 * Each kind of bad setup ends in its own exception type: an unset configuration variable, a
 * workspace folder that does not exist, a time file with the wrong root element, and an entry with
 * too few values.
 */
using System;
using System.IO;
using System.Linq;
using TimecycleEditorModel;
using Xunit;

namespace TimecycleEditor.Tests
{
    /// <summary>
    /// Start: the data manager loads the configuration, time.xml and the timecycle files.
    /// </summary>
    [Collection("Configuration")]
    public class LoadTests
    {
        [Fact]
        public void LoadsTheSampleData()
        {
            SampleData.Copy();
            TimecycleDataManager manager = new TimecycleDataManager();

            // TimeSlices is indexed by hour, and only four of its slices start active.
            Assert.Equal(new[] { 0, 6, 12, 18 }, manager.TimecycleConfigFile.TimeSlices.Where(s => s.Active).Select(s => s.Hour));
            // SourceFileName is upper case, while the files on disk are named like MISC.xml.
            Assert.Equal(new[] { "MISC.XML", "SAMPLE_CLEAR.XML", "SAMPLE_RAIN.XML" }, manager.TimecycleFileList.Select(f => f.SourceFileName));
            Entry rain = SampleData.File(manager, "SAMPLE_RAIN.XML").EntryList.First(e => e.Name == "rain_amount");
            Assert.Equal(new[] { 0.8, 0.9, 1.0, 0.7 }, new[] { 0, 6, 12, 18 }.Select(h => rain.EntryValues[h].Value));
            // A fresh load marks no value as edited.
            Assert.DoesNotContain(manager.GetEntryList().SelectMany(e => e.EntryValues), v => v.Edited);
            Assert.Equal(new[] { "sky_brightness", "cloud_cover", "sun_intensity", "fog_density", "rain_amount" }, manager.GetAttributeNameList());
        }

        [Fact]
        public void MissingConfigurationThrows()
        {
            SampleData.Copy();
            // ConfigFactory throws InvalidOperationException for the unset variable, and the test
            // expects the manager to surface it as ToolsConfigurationException.
            Environment.SetEnvironmentVariable("TIMECYCLE_COMMON", null);
            Assert.Throws<ToolsConfigurationException>(() => new TimecycleDataManager());
        }

        [Fact]
        public void MissingWorkspaceThrows()
        {
            // The folder does not exist, so IsValidConnection returns false.
            Environment.SetEnvironmentVariable("TIMECYCLE_COMMON", Path.Combine(SampleData.Copy(), "missing"));
            Assert.Throws<P4ConnectionException>(() => new TimecycleDataManager());
        }

        [Fact]
        public void WrongTimeFileRootThrows()
        {
            string path = Path.Combine(SampleData.Copy(), "data", "levels", "sample", "time.xml");
            File.WriteAllText(path, File.ReadAllText(path).Replace("time_data", "other_data"));
            Assert.Throws<TimecycleConfigFileCorruptException>(() => new TimecycleDataManager());
        }

        [Fact]
        public void TooFewValuesThrowsNamingTheFile()
        {
            string path = Path.Combine(SampleData.Copy(), "data", "timecycle", "MISC.xml");
            // Drops the first cloud_cover value, so that entry has one value too few.
            File.WriteAllText(path, File.ReadAllText(path).Replace("<cloud_cover> 0.1000", "<cloud_cover>"));
            TimecycleFileCorruptException exception = Assert.Throws<TimecycleFileCorruptException>(() => new TimecycleDataManager());
            // The path keeps the casing of the file on disk.
            Assert.EndsWith("MISC.xml", exception.TimecycleFilePath);
        }
    }
}
