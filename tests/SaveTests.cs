/*
 * Checks what SaveTimecycleData writes. Time.xml lists only the active slices, and the values of a
 * newly activated slice read back as blended. Numbers keep a dot separator whatever the current
 * culture, and files that were not checked out keep their bytes. Every test reloads a new manager
 * to read what was written.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TimecycleEditorModel;
using Xunit;

namespace TimecycleEditor.Tests
{
    /// <summary>
    /// Save, with a slice deactivated.
    /// </summary>
    [Collection("Configuration")]
    public class SaveTests
    {
        [Fact]
        public void SaveWritesTheSlicesAndTheValues()
        {
            string common = SampleData.Copy();
            TimecycleDataManager manager = new TimecycleDataManager();
            Assert.True(manager.StartEditingAllTimecycleData());
            SampleData.File(manager, "MISC.XML").EntryList[0].EntryValues[12].Value = 0.95;
            // Activates hour 3, which lies between the active hours 0 and 6.
            SampleData.Activate(manager, 3);
            manager.TimecycleConfigFile.TimeSlices[18].Active = false;

            manager.SaveTimecycleData();

            Assert.DoesNotContain(manager.GetEntryList().SelectMany(e => e.EntryValues), v => v.Edited);
            XElement[] samples = XElement.Load(Path.Combine(common, "data", "levels", "sample", "time.xml")).Elements("sample").ToArray();
            // Hour 18 was deactivated and hour 3 activated, so the saved slices are 0, 3, 6 and 12
            // in hour order.
            Assert.Equal(new[] { "0", "3", "6", "12" }, samples.Select(s => (string)s.Attribute("hour")));
            // Hour 3 is saved under the name "03:00".
            Assert.Equal("03:00", (string)samples[1].Attribute("name"));
            Assert.Equal("", (string)samples[1].Attribute("uw_tc_mod"));
            Entry reloaded = SampleData.File(new TimecycleDataManager(), "MISC.XML").EntryList[0];
            // 0.35 lies halfway between 0.2 at hour 0 and 0.5 at hour 6, and 0.95 is the value set
            // at hour 12.
            Assert.Equal(new[] { 0.2, 0.35, 0.5, 0.95 }, new[] { 0, 3, 6, 12 }.Select(h => reloaded.EntryValues[h].Value));
        }

        [Fact]
        public void LoadAndSaveKeepDotDecimalsUnderACommaCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // The de-DE culture uses a comma as its decimal separator, so culture-bound parsing or
            // formatting would change the numbers.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                string common = SampleData.Copy();
                TimecycleDataManager manager = new TimecycleDataManager();
                TimecycleFile misc = SampleData.File(manager, "MISC.XML");
                Assert.Equal(0.5, misc.EntryList[0].EntryValues[6].Value);
                // Checking the file out lets the save below rewrite MISC.xml.
                misc.BeginEditing();

                manager.SaveTimecycleData();

                // The values for hours 0, 6, 12 and 18 appear in that order, each with four
                // decimals, a dot and a leading space.
                Assert.Contains("> 0.2000 0.5000 0.9000 0.6000<", File.ReadAllText(Path.Combine(common, "data", "timecycle", "MISC.xml")));
            }
            finally
            {
                // CurrentCulture belongs to the thread, so it is set back for the tests that run
                // after this one.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SaveLeavesFilesNotCheckedOutAsTheyWere()
        {
            string common = SampleData.Copy();
            string[] others = { Path.Combine(common, "data", "levels", "sample", "time.xml"), Path.Combine(common, "data", "timecycle", "MISC.xml"), Path.Combine(common, "data", "timecycle", "SAMPLE_RAIN.xml") };
            byte[][] before = others.Select(File.ReadAllBytes).ToArray();
            TimecycleDataManager manager = new TimecycleDataManager();
            TimecycleFile clear = SampleData.File(manager, "SAMPLE_CLEAR.XML");
            clear.BeginEditing();
            clear.EntryList[0].EntryValues[0].Value = 0.15;

            manager.SaveTimecycleData();

            // Only SAMPLE_CLEAR was checked out, so time.xml and the other two files keep every
            // byte.
            Assert.Equal(before, others.Select(File.ReadAllBytes));
            Assert.Equal(0.15, SampleData.File(new TimecycleDataManager(), "SAMPLE_CLEAR.XML").EntryList[0].EntryValues[0].Value);
        }
    }
}
