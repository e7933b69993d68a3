using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using RSG.Base.Configuration;
using RSG.SourceControl.Perforce;

namespace TimecycleEditorModel
{
    /// <summary>
    /// Manages the timecycle data and facilitates access to it.
    /// </summary>
    public class TimecycleDataManager
    {
    #region Constants
        /// <summary>
        /// The hardcoded list of timecycle files that only have names, timeslices without timestamps.
        /// </summary>
        private readonly string[] HARDCODED_TIMECYCLE_FILES = { "UNDERWATER_SHALLOW", "UNDERWATER_DEEP", "INTERIOR", "MISC" };
    #endregion // Constants

    #region Properties and Associated Member Data
        /// <summary>
        /// Gets the timecycle file.
        /// </summary>
        public List<TimecycleFile> TimecycleFileList { get; private set; }

        /// <summary>
        /// Gets the timecycle configuration file.
        /// </summary>
        public TimecycleConfigFile TimecycleConfigFile { get; private set; }
        
        /// <summary>
        /// The configuration.
        /// </summary>
        private IConfig Configuration { get; set; }

        /// <summary>
        /// The Perforce connection.
        /// </summary>
        private P4 P4Connection { get; set; }
    #endregion // Properties and Associated Member Data

    #region Constructor
        /// <summary>
        /// Constructor that uses top library methods to set up our connection to perforce and manage timecycle data.
        /// Immediately grabs all the timecycle edit data and stores it in memory for future quick use.
        /// Throws an exception if it fails.
        /// </summary>
        public TimecycleDataManager()
        {
            // Get our configuration and perforce
            try
            {
                Configuration = ConfigFactory.CreateConfig();
            }
            catch
            {
                throw new ToolsConfigurationException();
            }

            // A connection is made even if it turns out invalid; the check below rejects it before
            // any file is read.
            P4Connection = Configuration.Project.SCMConnect();
            if (!P4Connection.IsValidConnection(true, true))
            {
                throw new P4ConnectionException();
            }

            // Load in the Time.xml file.
            string timeFilePath = String.Format(@"{0}\data\levels\{1}\time.xml", Configuration.Project.DefaultBranch.Common, Configuration.Project.Name);
            // The config file must load first, because every timecycle file is parsed against its
            // time slices.
            TimecycleConfigFile = TimecycleConfigFileParser.Load(timeFilePath, this);
            // Edit state is read now so the editable flags reflect the workspace before any
            // editing starts.
            TimecycleConfigFile.RefreshEditState();

            // Load in the other files that store straight timecycle data
            TimecycleFileList = new List<TimecycleFile>();
            foreach (string tcFileName in HARDCODED_TIMECYCLE_FILES)
            {
                string timeCycleFilePath = String.Format(@"{0}\data\timecycle\{1}.xml", Configuration.Project.DefaultBranch.Common, tcFileName);
                // Fixed files that are absent are skipped quietly, while files named in
                // weather.xml are loaded without an existence check and fail on load if missing.
                if (System.IO.File.Exists(timeCycleFilePath))
                {
                    LoadTimecycleFile(timeCycleFilePath);
                }
            }

            // Get the timecycle files references in the weather.xml file
            string weatherFilePath = String.Format(@"{0}\data\levels\{1}\weather.xml", Configuration.Project.DefaultBranch.Common, Configuration.Project.Name);
            XDocument WeatherXmlDoc = XDocument.Load(weatherFilePath, LoadOptions.None);
            IEnumerable<XElement> allWeatherTimecycleFileElements = WeatherXmlDoc.Descendants("TimeCycleFilename");
            var allWeatherTimecycleFilePaths =
                from weatherTimecycleFileXmlElement in allWeatherTimecycleFileElements
                select weatherTimecycleFileXmlElement.Value.Replace("COMMON:", Configuration.Project.DefaultBranch.Common).Replace("/", "\\");

            // The query is deferred, so the path rewrites run here, once per element. A file
            // listed twice in weather.xml is loaded twice.
            foreach (string TCFilePath in allWeatherTimecycleFilePaths)
            {
                LoadTimecycleFile(TCFilePath);
            }

            // Loading stores values through the same path as edits, so values must be cleared
            // afterwards or everything would show as changed.
            ResetEditedState();
        }
    #endregion // Constructor

    #region Timecycle Editability Functionality
        /// <summary>
        /// Determines whether all timecycle data is editable or not.
        /// </summary>
        public bool AllTimecycleDataEditable
        {
            get
            {
                // If the config file is read only, everything is read only.
                if (!TimecycleConfigFile.Editable)
                {
                    return false;
                }

                // If any timecycle file is read only, everything is read only.
                var EditableTimecycleFiles =
                    from
                        tc in TimecycleFileList
                    where
                        tc.Editable
                    select
                        tc;
                // All data is editable only when every file is. With no timecycle files the counts
                // match, so only the config file decides.
                if (EditableTimecycleFiles.Count() != TimecycleFileList.Count())
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Begins the editing all timecycle data.
        /// </summary>
        /// <returns>Whether all timecycle data is now editable.</returns>
        public bool StartEditingAllTimecycleData()
        {
            TimecycleConfigFile.BeginEditing();
            // Every file is asked even if an earlier one fails, so the result reports whether all
            // of them succeeded together.
            TimecycleFileList.ForEach(t => t.BeginEditing());
            return AllTimecycleDataEditable;
        }
    #endregion // Timecycle Editability Functionality

    #region EntryValue Functionality

        /// <summary>
        /// Returns the list of attribute names.
        /// </summary>
        public List<String> GetAttributeNameList()
        {
            // Return a list of all unique attribute names
            var AttributeNames =
                from tcFile in TimecycleFileList
                from tc in tcFile.TimecycleList
                from region in tc.Regions
                from entry in region.Entries
                select entry.Name;

            // The same attribute name appears in many regions and files; Distinct keeps the first
            // occurrence order.
            return AttributeNames.Distinct().ToList();
        }

        /// <summary>
        /// Returns the list of entries in the editable timecycle files.
        /// </summary>
        public List<Entry> GetEditableEntryList()
        {
            // Go through every entry that exists and return the picked ones
            var Entries =
                from tcFile in
                    (
                        from tcFile in TimecycleFileList
                        where
                            tcFile.Editable
                        select
                            tcFile
                    )
                from tc in tcFile.TimecycleList
                from region in tc.Regions
                from entry in region.Entries
                select entry;

            return Entries.ToList();
        }

        /// <summary>
        /// Returns the list of entries that exist.
        /// </summary>
        public List<Entry> GetEntryList()
        {
            // Go through every entry that exists and return the picked ones
            var Entries =
                from tcFile in TimecycleFileList
                from tc in tcFile.TimecycleList
                from region in tc.Regions
                from entry in region.Entries
                select entry;

            return Entries.ToList();
        }
    #endregion // EntryValue Functionality

    #region File I/O
        /// <summary>
        /// Loads in a new timecycle file and pulls it into the pool of data.
        /// </summary>
        public void LoadTimecycleFile(string TimecycleFilePath)
        {
            TimecycleFile NewTimecycleFile = TimecycleFileParser.Load(TimecycleFilePath, TimecycleConfigFile, this);
            // The file is added before its edit state is read, so the list holds it even if the
            // refresh throws.
            TimecycleFileList.Add(NewTimecycleFile);
            NewTimecycleFile.RefreshEditState();
            // The handler is attached last, so the refresh above raises no editable-changed event
            // for a new file.
            NewTimecycleFile.PropertyChanged += TimecycleFile_PropertyChanged;
        }
        
        /// <summary>
        /// Updates the overall edit state when any timecycle file becomes editable
        /// </summary>
        private void TimecycleFile_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Editable")
            {
                RaiseTimecycleFileEditableStateChanged();
            }
        }

        /// <summary>
        /// Saves the timecycle data by overwriting in the changes and saving to the same file.
        /// </summary>
        public void SaveTimecycleData()
        {
            if (TimecycleConfigFile.Editable)
            {
                TimecycleConfigFileParser.Save(TimecycleConfigFile);
            }

            // Read-only files are skipped without warning, so unsaved edits in them are lost when
            // the edited state resets below.
            foreach (TimecycleFile TimecycleFile in TimecycleFileList.Where(t => t.Editable))
            {
                TimecycleFileParser.Save(TimecycleFile);
            }

            // Clears change marks on all entries, including those in files that were not saved.
            ResetEditedState();
        }
    #endregion //File I/O

    #region Perforce Functionality
        /// <summary>
        /// Edits the file.
        /// </summary>
        public bool EditFile(string TargetFilePath)
        {
            FileState fileState = new FileState(P4Connection, TargetFilePath);
            int LatestChangelistNumber = fileState.HeadChange;
            // The file is synced to its head change before the edit so that changes are made over
            // the latest version.
            P4Connection.Run("sync", new string[]{ String.Format("{0}@{1}", TargetFilePath, LatestChangelistNumber) });
            P4Connection.Run("edit", new string[]{ TargetFilePath }); 
            // The result comes from the server's open state, not from the edit command's output.
            return IsEditable(TargetFilePath);
        }

        /// <summary>
        /// Reverts the file, giving up its checkout.
        /// </summary>
        public bool RevertFile(string TargetFilePath)
        {
            P4Connection.Run("revert", new string[]{ TargetFilePath });
            return IsEditable(TargetFilePath);
        }

        /// <summary>
        /// Determines whether the specified file is editable.
        /// </summary>
        public bool IsEditable(string TargetFilePath)
        {
            FileState fileState = new FileState(P4Connection, TargetFilePath);
            if (fileState.OpenAction == FileAction.Edit)
            {
                return true;
            }
            return false;
        }

    #endregion // Perforce Functionality

    #region Misc
        /// <summary>
        /// Resets all the edited state of values so that they are no longer highlighted and marked as changed.
        /// </summary>
        public void ResetEditedState()
        {
            foreach (Entry Entry in GetEntryList())
            {
                foreach (EntryValue EntryValue in Entry.EntryValues)
                {
                    EntryValue.ClearEditedState();
                }
            }
        }
    #endregion // Misc

    #region Events
        /// <summary>
        /// Event triggered when a timecycle file becomes editable.
        /// </summary>
        public event EventHandler TimecycleFileEditableStateChanged = delegate { };

        /// <summary>
        /// Raises the TimecycleFileEditableStateChanged event.
        /// </summary>
        private void RaiseTimecycleFileEditableStateChanged()
        {
            // The event starts with an empty delegate, so it can be raised with no subscribers and
            // no null check.
            TimecycleFileEditableStateChanged(this, new EventArgs());
        }
    #endregion // Events
    }
}
