using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.IO;

namespace TimecycleEditorModel
{
    /// <summary>
    /// A single timecycle configuration file.
    /// </summary>
    public class TimecycleFile : INotifyPropertyChanged, IP4Editable
    {
        private bool _Editable = false;

        /// <summary>
        /// Create a new Timecycle File.
        /// </summary>
        /// <param name="ParentDataManager">The parent DataManager (null for none).</param>
        public TimecycleFile(TimecycleDataManager ParentDataManager)
        {
            this.ParentDataManager = ParentDataManager;
            TimecycleList = new List<Timecycle>();
        }

        /// <summary>
        /// Reference to our parent DataManager (can be null).
        /// </summary>
        public TimecycleDataManager ParentDataManager { get; private set; }

        /// <summary>
        /// List of individual timecycles in this file.
        /// </summary>
        public List<Timecycle> TimecycleList { get; private set; }

        public bool Editable
        {
            get { return _Editable; }
            private set
            {
                // Notifies only on a real change, so repeated refreshes with the same result raise
                // no events.
                if (_Editable != value)
                {
                    _Editable = value;
                    RaisePropertyChanged("Editable");
                }
            }
        }

        /// <summary>
        /// Record the source filename (and path)
        /// </summary>
        public String SourceFilePath { get; set; }

        public String SourceFileName
        {
            get
            {
                // SourceFilePath must be set first. The name is upper-cased with the invariant
                // culture, so paths that differ only in letter case give the same name. For
                // example, "data\Extra.xml" gives "EXTRA.XML".
                return Path.GetFileName(SourceFilePath).ToUpperInvariant();
            }
        }

        /// <summary>
        /// Get a list of all of the entries used by this file.
        /// </summary>
        public List<Entry> EntryList
        {
            get
            {
                // Built afresh on every read, in timecycle, then region, then entry order.
                // Changing the returned list does not change the file.
                var allEntries =
                    from t in TimecycleList
                    from r in t.Regions
                    from e in r.Entries
                    select e;

                return allEntries.ToList();
            }
        }

        /// <summary>
        /// Gets a list of ALL possible region names.
        /// Useful for creating comboboxes and whatnot.
        /// </summary>
        public List<String> RegionNameList
        {
            get
            {
                var regionNames =
                    from t in TimecycleList
                    from r in t.Regions
                    select r.Name;

                // A name used by several timecycles is listed once, in the order first seen. The
                // comparison is case-sensitive, so "Sky" and "sky" both appear.
                return regionNames.Distinct().ToList();
            }
        }

        /// <summary>
        /// Gets a list of ALL possible attribute names.
        /// Useful for creating comboboxes and whatnot.
        /// </summary>
        public List<String> AttributeNameList
        {
            get
            {
                var attributeNames =
                    from t in TimecycleList
                    from r in t.Regions
                    from e in r.Entries
                    select e.Name;

                // Names repeated across regions and timecycles collapse to one entry, keeping
                // first-seen order.
                return attributeNames.Distinct().ToList();
            }
        }

        /// <summary>
        /// Create a new timecycle in this file.
        /// </summary>
        /// <param name="TimecycleName">The name to give this timecycle</param>
        /// <returns>Reference to the newly created timecycle.</returns>
        public Timecycle CreateTimecycle(String TimecycleName)
        {
            // Names are not checked, so two timecycles in one file may share a name.
            Timecycle newTimecycle = new Timecycle(this, TimecycleName);
            TimecycleList.Add(newTimecycle);
            return newTimecycle;
        }

        #region P4Editable Members
        public void RefreshEditState()
        {
            Editable = ParentDataManager.IsEditable(SourceFilePath);
        }

        public void BeginEditing()
        {
            ParentDataManager.EditFile(SourceFilePath);
            RefreshEditState();
        }

        /// <summary>
        /// Reverts the unsaved values to their last saved ones and gives up the checkout.
        /// </summary>
        public void RevertEditing()
        {
            foreach (Entry Entry in EntryList)
            {
                foreach (EntryValue EntryValue in Entry.EntryValues)
                {
                    EntryValue.RevertValue();
                }
            }
            ParentDataManager.RevertFile(SourceFilePath);
            RefreshEditState();
        }
        #endregion P4Editable Members


        #region INotifyPropertyChanged Members
        /// <summary>
        /// Starts with an empty handler, so the event is never null and RaisePropertyChanged needs
        /// no null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        private void RaisePropertyChanged(String PropertyName)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }
        #endregion INotifyPropertyChanged Members
    }
}
