/*
 * Checks that activating an inactive time slice fills its values from the nearest active slices on
 * either side. The expected values show the search wrapping round from the last hour to the first.
 */
using TimecycleEditorModel;
using Xunit;

namespace TimecycleEditor.Tests
{
    /// <summary>
    /// Activate a time slice: its values come from the neighbouring active slices.
    /// </summary>
    [Collection("Configuration")]
    public class SliceTests
    {
        [Fact]
        public void ActivationBlendsTheNeighbouringSlices()
        {
            SampleData.Copy();
            TimecycleDataManager manager = new TimecycleDataManager();
            Assert.True(manager.StartEditingAllTimecycleData());
            EntryValue[] values = SampleData.File(manager, "MISC.XML").EntryList[0].EntryValues;

            SampleData.Activate(manager, 3);
            SampleData.Activate(manager, 21);

            Assert.True(manager.TimecycleConfigFile.TimeSlices[3].Active);
            // MISC.XML holds 0.2 at hour 0 and 0.5 at hour 6, and hour 3 sits halfway between
            // them, giving 0.35.
            Assert.Equal(0.35, values[3].Value, 10);
            // Hour 21 lies halfway between 0.6 at hour 18 and 0.2 at hour 0, counted past
            // midnight, giving 0.4.
            Assert.Equal(0.4, values[21].Value, 10);
        }

        [Fact]
        public void ActivationBesideASingleActiveSliceTakesItsValue()
        {
            SampleData.Copy();
            TimecycleDataManager manager = new TimecycleDataManager();
            Assert.True(manager.StartEditingAllTimecycleData());
            foreach (int hour in new[] { 0, 12, 18 })
            {
                manager.TimecycleConfigFile.TimeSlices[hour].Active = false;
            }

            // Hour 6 is then the only active slice, so it is both the previous and the next active
            // slice.
            SampleData.Activate(manager, 3);

            Assert.Equal(0.5, SampleData.File(manager, "MISC.XML").EntryList[0].EntryValues[3].Value);
        }
    }
}
