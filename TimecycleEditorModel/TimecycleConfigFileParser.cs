using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using RSG.SourceControl.Perforce;

namespace TimecycleEditorModel
{
    /// <summary>
    /// This exception is raised if the configuration file is corrupt.
    /// </summary>
    public class TimecycleConfigFileCorruptException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TimecycleConfigFileCorruptException"/> class.
        /// </summary>
        public TimecycleConfigFileCorruptException(String Message)
                    : base(Message)
        {
        }
    }

    /// <summary>
    /// Loads and saves the config data for timecycle files.
    /// This data is fundamentally linked to the available hours within a file and is therefore necessary.
    /// </summary>
    internal static class TimecycleConfigFileParser
    {
    #region Constants
        /// <summary>
        /// The sample element name.
        /// </summary>
        private static readonly string SAMPLE_ELEMENT = "sample";

        /// <summary>
        /// The under water attribute name.
        /// </summary>
        private static readonly string UNDERWATER_ATTRIBUTE = "uw_tc_mod";

        /// <summary>
        /// The hour attribute name.
        /// </summary>
        private static readonly string HOUR_ATTRIBUTE = "hour";

        /// <summary>
        /// The name attribute name.
        /// </summary>
        private static readonly string NAME_ATTRIBUTE = "name";
    #endregion // Constants

    #region File I/O
        /// <summary>
        /// Used to parse a Time.xml file and return a TimecycleConfigFile.
        /// </summary>
        public static TimecycleConfigFile Load(String ConfigDataFilePath, TimecycleDataManager ParentDataManager)
        {
            TimecycleConfigFile NewConfigData = new TimecycleConfigFile(ParentDataManager);
            NewConfigData.SourceFilePath = ConfigDataFilePath;

            // A missing or malformed file throws from the XML loader, not a corrupt-config
            // exception.
            XElement RootElement = XElement.Load(ConfigDataFilePath, LoadOptions.None);
            if (RootElement == null)
            {
                throw new TimecycleConfigFileCorruptException("No root element in the .xml file");
            }

            if (RootElement.Name != "time_data")
            {
                throw new TimecycleConfigFileCorruptException("Root element is incorrect for a timecycle configuration file. Expected 'time_data'");
            }

            foreach (XElement SampleElement in RootElement.Elements(SAMPLE_ELEMENT))
            {
                XAttribute NameAttribute = SampleElement.Attribute(NAME_ATTRIBUTE);
                XAttribute HourAttribute = SampleElement.Attribute(HOUR_ATTRIBUTE);
                XAttribute UnderwaterAttribute = SampleElement.Attribute(UNDERWATER_ATTRIBUTE);

                if (NameAttribute == null || HourAttribute == null || UnderwaterAttribute == null)
                {
                    throw new TimecycleConfigFileCorruptException("Missing critical attribute on a sample entry");
                }

                String Name = NameAttribute.Value;
                // An hour that is not an integer throws a format exception instead of a
                // corrupt-config exception.
                int Hour = Int32.Parse(HourAttribute.Value);
                string UnderwaterModifier = UnderwaterAttribute.Value;

                // Samples are passed in file order; each one updates a slice by name, hour and
                // modifier.
                NewConfigData.UpdateTimeSlice(Name, Hour, UnderwaterModifier);
            }

            return NewConfigData;
        }

        /// <summary>
        /// Saves off a TimecycleConfigFile to its source xml file (precedents are set by previous save or file load).
        /// </summary>
        public static void Save(TimecycleConfigFile OutputTimecycleConfigFile)
        {
            // Load in the original config file, strip off the sample data
            XDocument DocumentToSave = XDocument.Load(OutputTimecycleConfigFile.SourceFilePath);
            // New samples are placed after the node just before the first sample, keeping their
            // position in the file. This needs at least one sample and an element before it.
            XElement SampleElementAnchor = DocumentToSave.Root.Element(SAMPLE_ELEMENT).PreviousNode as XElement;
            // The list is copied first because removing elements while enumerating the live query
            // would skip some.
            foreach (XElement SampleElement in DocumentToSave.Root.Elements(SAMPLE_ELEMENT).ToList())
            {
                SampleElement.Remove();
            }

            // Add our current sample data
            foreach (TimeSlice timeSlice in OutputTimecycleConfigFile.TimeSlices)
            {
                if (timeSlice.Active)
                {
                    XElement NewSampleElement = new XElement(SAMPLE_ELEMENT);
                    NewSampleElement.Add(new XAttribute(NAME_ATTRIBUTE, timeSlice.FormattedName));
                    NewSampleElement.Add(new XAttribute(HOUR_ATTRIBUTE, timeSlice.Hour));
                    NewSampleElement.Add(new XAttribute(UNDERWATER_ATTRIBUTE, timeSlice.UnderwaterModifier));

                    // Moving the anchor forward keeps the written samples in slice order rather
                    // than reversed.
                    SampleElementAnchor.AddAfterSelf(NewSampleElement);
                    SampleElementAnchor = NewSampleElement;
                }
            }

            // Indenting is set so rewritten samples sit on separate lines like the rest of the
            // file.
            XmlWriterSettings OutputWriterSettings = new XmlWriterSettings();
            OutputWriterSettings.Indent = true;
            using (XmlWriter WriterToUse = XmlWriter.Create(OutputTimecycleConfigFile.SourceFilePath, OutputWriterSettings))
            {
                DocumentToSave.Save(WriterToUse);
            }
        }
    #endregion // File I/O
    }
}
