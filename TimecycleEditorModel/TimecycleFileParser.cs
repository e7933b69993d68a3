using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using RSG.Base.Configuration;
using RSG.SourceControl.Perforce;
using System.Xml.Serialization;

namespace TimecycleEditorModel
{
    /// <summary>
    /// This exception is raised if the timecycle file is corrupt in some way.
    /// </summary>
    public class TimecycleFileCorruptException : Exception
    {
        /// <summary>
        /// The timecycle file path.
        /// </summary>
        public String TimecycleFilePath { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimecycleFileCorruptException"/> class.
        /// </summary>
        public TimecycleFileCorruptException(String Message, String TimecycleFilePath)
            : base(Message)
        {
            this.TimecycleFilePath = TimecycleFilePath;
        }
    }

    /// <summary>
    /// Parses timecycle files into timecycle file objects and saves them back to their source xml files.
    /// </summary>
    internal static class TimecycleFileParser
    {
    #region Constants
        /// <summary>
        /// The root element of a timecycle file.
        /// </summary>
        private static readonly string TIMECYCLE_ROOT_ELEMENT = "timecycle_keyframe_data";

        /// <summary>
        /// The element holding timecycle data within a timecycle file.
        /// </summary>
        private static readonly string TIMECYCLE_ELEMENT = "cycle";

        /// <summary>
        /// The element holding region data within a timecycle file.
        /// </summary>
        private static readonly string REGION_ELEMENT = "region";
    #endregion // Constants

    #region Timecycle File IO Functionality
        /// <summary>
        /// Takes in a timecycle xml file loaded in as a xml document and parses it into a timecycle file object that can
        /// be stored for later use and modification.
        /// </summary>
        public static TimecycleFile Load(String TimecycleFilePath, TimecycleConfigFile InputConfigData, TimecycleDataManager ParentDataManager)
        {
            // Create the new timecycle file, storing it's source file path so we can know where to save to later.
            TimecycleFile NewTimecycleFile = new TimecycleFile(ParentDataManager);
            NewTimecycleFile.SourceFilePath = TimecycleFilePath;

            XElement TimecycleElement;
            try
            {
                TimecycleElement = XElement.Load(TimecycleFilePath, LoadOptions.None);
            }
            catch
            {
                // Any load failure, including malformed XML, is reported as a corrupt file; the
                // underlying exception is not kept.
                throw new TimecycleFileCorruptException("Missing timecycle file or file inaccessable.", TimecycleFilePath);
            }

            if (TimecycleElement == null)
            {
                throw new TimecycleFileCorruptException("No root element in the .xml file", TimecycleFilePath);
            }

            if (TimecycleElement.Name != TIMECYCLE_ROOT_ELEMENT)
            {
                // The name comparison is against an XName in no namespace, so a namespaced root
                // element fails this check.
                throw new TimecycleFileCorruptException("Root element is incorrect for a timecycle file. Expected 'timecycle_keyframe_data'", TimecycleFilePath);
            }

            foreach (XElement Element in TimecycleElement.Elements(TIMECYCLE_ELEMENT))
            {
                XAttribute TimecycleNameAttribute = Element.Attribute("name");
                if (TimecycleNameAttribute == null)
                {
                    throw new TimecycleFileCorruptException("Cycle element doesn't have a 'name' attribute which is a requirement.", TimecycleFilePath);
                }

                // Parse a timecycle from the file, all regions first
                Timecycle NewTimecycle = NewTimecycleFile.CreateTimecycle(TimecycleNameAttribute.Value);

                // Parse the timecycle contents out second
                foreach (XElement RegionElement in Element.Elements(REGION_ELEMENT))
                {
                    XAttribute RegionNameAttribute = RegionElement.Attribute("name");
                    if (RegionNameAttribute == null)
                    {
                        throw new TimecycleFileCorruptException("Region element doesn't have a 'name' attribute which is a requirement.", TimecycleFilePath);
                    }
                    Region NewRegion = NewTimecycle.CreateRegion(RegionNameAttribute.Value);

                    // Loop through the remaining range entries.
                    foreach (XElement EntryElement in RegionElement.Elements())
                    {
                        Entry NewEntry = NewRegion.CreateEntry(EntryElement.Name.LocalName, InputConfigData);

                        // Values may be separated by colons, tabs, hash signs or spaces, in any
                        // mix; empty pieces are dropped.
                        char[] SplittingCharacters = { ':', '\t', '#', ' ' };
            	        string[] EntryValues = EntryElement.Value.Split(SplittingCharacters, StringSplitOptions.RemoveEmptyEntries);
  
                        // Reverse the entry as it is much easier to create list time values from the last to the first.
                        Stack<String> AvailableEntryValues = new Stack<String>(EntryValues.Reverse<String>());

                        // Only active slices take a value, in slice order. With three active
                        // slices, "1 2 3" gives 1, 2 and 3 to them in turn; inactive slices get
                        // none.
                        foreach (TimeSlice TimeSlice in InputConfigData.TimeSlices)
                        {
                            if (TimeSlice.Active)
                            {
                                if (AvailableEntryValues.Count == 0)
                                {
                                    throw new TimecycleFileCorruptException("A timecycle file has too few entries for the number of slices", TimecycleFilePath);
                                }

                                // Update our entry value for the current time of day
                                Double CurrentWeatherValue = Double.Parse(AvailableEntryValues.Pop(), System.Globalization.CultureInfo.InvariantCulture);
                                NewEntry.UpdateTimeSliceEntryValue(TimeSlice, CurrentWeatherValue);
                            }
                        }

                        // After every active slice takes a value, any left over means the file and
                        // the config disagree; the file is rejected.
                        if (AvailableEntryValues.Count != 0)
                        {
                            throw new TimecycleFileCorruptException("A timecycle file has too many entries for the number of slices", TimecycleFilePath);
                        }
                    }
                }
            }
            return NewTimecycleFile;
        }

        /// <summary>
        /// Saves off a Timecycle File to its source xml file (precedents are set by previous save or file load)
        /// </summary>
        public static void Save(TimecycleFile OutputTimecycleFile)
        {
            XDocument DocumentToSave = new XDocument();
            DocumentToSave.Add(new XElement(TIMECYCLE_ROOT_ELEMENT));
            DocumentToSave.Root.Add(new XAttribute("version", "1.000000"));

            // Loop through all the timecycles that it contains
            foreach (Timecycle Timecycle in OutputTimecycleFile.TimecycleList)
            {
                XElement TimecycleXmlElement = new XElement(TIMECYCLE_ELEMENT);
                TimecycleXmlElement.Add(new XAttribute("name", Timecycle.Name));
                // The region count is written from the list, so it always matches the regions
                // saved below.
                TimecycleXmlElement.Add(new XAttribute("regions", Timecycle.Regions.Count));

                foreach (Region Region in Timecycle.Regions)
                {
                    XElement RegionXmlElement = new XElement(REGION_ELEMENT);
                    RegionXmlElement.Add(new XAttribute("name", Region.Name));

                    foreach (Entry Entry in Region.Entries)
                    {
                        StringBuilder EntryValues = new StringBuilder();
                        foreach(EntryValue TimeEntry in Entry.EntryValues)
                        {
                            if (TimeEntry.ParentTimeSlice.Active)
                            {
                                // Each value has a leading space and four decimals after a dot
                                // in any culture, e.g. 0.5 becomes " 0.5000"; only active slices
                                // are written, matching the order read on load.
                                EntryValues.Append(String.Format(System.Globalization.CultureInfo.InvariantCulture, " {0:0.0000}", TimeEntry.Value));
                            }
                        }
                        XElement EntryXmlElement = new XElement(Entry.Name, EntryValues);
                        RegionXmlElement.Add(EntryXmlElement);
                    }
                    TimecycleXmlElement.Add(RegionXmlElement);
                }
                DocumentToSave.Root.Add(TimecycleXmlElement);
            }
            // The whole file is rebuilt from memory, so elements or attributes that were not
            // parsed are dropped on save.
            DocumentToSave.Save(OutputTimecycleFile.SourceFilePath);
        }
        #endregion // Timecycle File IO Functionality
    }
}
