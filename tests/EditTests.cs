/*
 * Checks three things. Checking out one timecycle file through the data manager makes only that
 * file editable and raises one state-change event. Reverting gives back both the checkout and the
 * loaded values. An entry value's Edited flag compares the current value with the last saved one.
 * Each test copies the sample data afresh, so values set here never reach another test.
 */
using System.Linq;
using TimecycleEditorModel;
using Xunit;

namespace TimecycleEditor.Tests
{
    /// <summary>
    /// Edit and revert a timecycle file, and edit its values.
    /// </summary>
    [Collection("Configuration")]
    public class EditTests
    {
        [Fact]
        public void BeginEditingChecksOutOneFile()
        {
            SampleData.Copy();
            TimecycleDataManager manager = new TimecycleDataManager();
            int changes = 0;
            manager.TimecycleFileEditableStateChanged += (sender, e) => changes++;
            TimecycleFile clear = SampleData.File(manager, "SAMPLE_CLEAR.XML");

            clear.BeginEditing();

            Assert.True(clear.Editable);
            // One BeginEditing call raises the event once.
            Assert.Equal(1, changes);
            Assert.Equal(clear.EntryList, manager.GetEditableEntryList());
            // MISC.XML and SAMPLE_RAIN.XML are still not checked out.
            Assert.False(manager.AllTimecycleDataEditable);
            Assert.True(manager.StartEditingAllTimecycleData());
            Assert.True(manager.AllTimecycleDataEditable);
        }

        [Fact]
        public void RevertGivesUpTheCheckoutAndTheUnsavedValues()
        {
            SampleData.Copy();
            TimecycleDataManager manager = new TimecycleDataManager();
            TimecycleFile misc = SampleData.File(manager, "MISC.XML");
            misc.BeginEditing();
            EntryValue value = misc.EntryList[0].EntryValues[6];
            value.Value = 0.75;

            misc.RevertEditing();

            // 0.5 is the value MISC.XML holds on disk for hour 6.
            Assert.Equal(0.5, value.Value);
            Assert.False(value.Edited);
            Assert.False(misc.Editable);
            Assert.Empty(manager.GetEditableEntryList());
        }

        [Fact]
        public void EditedFollowsTheSavedValue()
        {
            SampleData.Copy();
            EntryValue value = SampleData.File(new TimecycleDataManager(), "MISC.XML").EntryList[0].EntryValues[6];

            value.Value = 0.75;
            Assert.True(value.Edited);
            // Writing back the saved value clears Edited, so the flag follows the value rather
            // than the fact of a write.
            value.Value = 0.5;
            Assert.False(value.Edited);

            value.Value = 0.75;
            value.RevertValue();
            Assert.Equal(0.5, value.Value);
            Assert.False(value.Edited);

            value.Value = 0.75;
            // Makes 0.75 the saved value, so the revert below keeps it.
            value.ClearEditedState();
            Assert.False(value.Edited);
            value.RevertValue();
            Assert.Equal(0.75, value.Value);
        }
    }
}
