using System;
using System.IO;
using System.Linq;
using TimecycleEditorModel;
using Xunit;

namespace TimecycleEditor.Tests
{
    /// <summary>
    /// The configuration stand-in reads process-wide variables, so the tests that set them run
    /// one at a time.
    /// </summary>
    [CollectionDefinition("Configuration")]
    public class ConfigurationCollection
    {
    }

    internal static class SampleData
    {
        /// <summary>
        /// Copies stubs/common into a new temporary folder and points the configuration at it.
        /// </summary>
        public static string Copy()
        {
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "common");
            string common = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "common");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = common + file.Substring(source.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                System.IO.File.Copy(file, target);
            }
            Environment.SetEnvironmentVariable("TIMECYCLE_PROJECT", "sample");
            Environment.SetEnvironmentVariable("TIMECYCLE_COMMON", common);
            return common;
        }

        /// <summary>
        /// The file of the manager whose name is given, e.g. "MISC.XML".
        /// </summary>
        public static TimecycleFile File(TimecycleDataManager Manager, string Name)
        {
            return Manager.TimecycleFileList.Single(f => f.SourceFileName == Name);
        }

        /// <summary>
        /// Activates the slice at the hour as the window's Activate button does.
        /// </summary>
        public static void Activate(TimecycleDataManager Manager, int Hour)
        {
            TimeSlice slice = Manager.TimecycleConfigFile.TimeSlices[Hour];
            TimeSlice fromTimeSlice = Manager.TimecycleConfigFile.GetPreviousActiveTimeSlice(slice);
            TimeSlice toTimeSlice = Manager.TimecycleConfigFile.GetNextActiveTimeSlice(slice);
            foreach (Entry entry in Manager.GetEditableEntryList())
            {
                entry.InterpolateSliceEntryValue(slice, fromTimeSlice, toTimeSlice);
            }
            slice.Active = true;
        }
    }
}
