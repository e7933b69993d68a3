using System.Linq;
using TimecycleEditorModel;
using Xunit;

namespace TimecycleEditor.Tests
{
    /// <summary>
    /// Edit (job 3) and revert (job 4) a timecycle file.
    /// </summary>
    [Collection("Configuration")]
    public class EditTests
    {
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

            Assert.Equal(0.5, value.Value);
            Assert.False(value.Edited);
            Assert.False(misc.Editable);
            Assert.Empty(manager.GetEditableEntryList());
        }
    }
}
