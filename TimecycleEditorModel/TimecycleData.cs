/*
 * Holds timecycle data as a tree: a Timecycle owns Regions, each Region owns Entries, and each
 * Entry keeps one EntryValue per time slice of a config file, stored at the index equal to the
 * slice's hour. CreateRegion and CreateEntry build each child with a back-reference to its parent
 * and append it to the parent's list. Time slices carry an Active flag and ask their config file
 * for their active neighbours. An Entry can set a slice's value by linear interpolation between a
 * previous and a next slice, wrapping past midnight.
 */
using System;
using RSG.Base.Configuration;

using System.Collections.Generic;
using System.Linq;
using RSG.SourceControl.Perforce;

namespace TimecycleEditorModel
{
    public class TimeSlice
    {
        public TimeSlice(TimecycleConfigFile ParentConfigData, string Name, int Hour, string UnderwaterModifier)
        {
            this.ParentConfigData = ParentConfigData;
            this.Name = Name;
            this.Hour = Hour;
            this.UnderwaterModifier = UnderwaterModifier;
            this.Active = false;
        }

        public TimecycleConfigFile ParentConfigData { get; private set; }
        public String Name { get; set; }
        public int Hour { get; private set; }
        public String UnderwaterModifier { get; set; }
        public bool Active { get; set; }
        public string FormattedName
        {
            get
            {
                // Hour 7 gives "07:00"; the minutes are always zero.
                return String.Format("{0:00}:00", Hour);
            }
        }

        public TimeSlice GetPreviousActiveTimeSlice()
        {
           // The neighbour lookup is passed to the parent config file, which holds the full list
           // of slices.
           return ParentConfigData.GetPreviousActiveTimeSlice(this);
        }

        public TimeSlice GetNextActiveTimeSlice()
        {
           return ParentConfigData.GetNextActiveTimeSlice(this);
        }
    }

    public class Timecycle
    {
        public Timecycle(TimecycleFile ParentTimecycleFile, String Name)
        {
            this.Name = Name;
            this.ParentTimecycleFile = ParentTimecycleFile;
            this.Regions = new List<Region>();
        }
        
        public TimecycleFile ParentTimecycleFile { get; private set; }
        public String Name { get; private set; }
        public List<Region> Regions { get; private set; }

        /// <summary>
        /// Names are not checked, so two regions may share one; the new region is returned so the
        /// caller can fill it.
        /// </summary>
        public Region CreateRegion(String Name)
        {
            Region NewRegion = new Region(this, Name);
            Regions.Add(NewRegion);
            return NewRegion;
        }
    }
    public class Region
    {
        public Region(Timecycle ParentData , String Name)
        {
            this.ParentData = ParentData;
            this.Name = Name;
            this.Entries = new List<Entry>();
        }

        public String Name { get; private set; }
        public List<Entry> Entries { get; private set; }
        public Timecycle ParentData { get; private set; }

        public Entry CreateEntry(String Name, TimecycleConfigFile TimeSliceConfig)
        {
            Entry NewEntry = new Entry(this, TimeSliceConfig,  Name);
            Entries.Add(NewEntry);
            return NewEntry;
        }
    }
    public class Entry
    {
        public Entry(Region ParentRegion, TimecycleConfigFile InputConfigData, String Name)
        {
            this.Name = Name;
            this.ParentRegion = ParentRegion;
            // The array length is the slice count and each slot is addressed by Hour, so slice
            // hours must lie in 0..Count-1. A higher hour throws IndexOutOfRangeException, and two
            // slices with the same hour leave one slot null.
            this.EntryValues = new EntryValue[InputConfigData.TimeSlices.Count()];

            foreach (TimeSlice Slice in InputConfigData.TimeSlices)
            {
                this.EntryValues[Slice.Hour] = new EntryValue(Slice);
            }
        }

        public Region ParentRegion { get; private set; }
        public String Name { get; private set; }
        public EntryValue[] EntryValues { get; private set; }

        public void UpdateTimeSliceEntryValue(TimeSlice TargetTimeSlice, double NewValue)
        {
            // The value is found by hour, matching the layout set up in the constructor.
            EntryValues[TargetTimeSlice.Hour].Value = NewValue;
        }

        public void InterpolateSliceEntryValue(TimeSlice TargetTimeSlice, TimeSlice PreviousTimeSlice, TimeSlice NextTimeSlice)
        {
            // Fetch Delta Time ...
           int HourDelta = Math.Abs(PreviousTimeSlice.Hour - NextTimeSlice.Hour);
           if (PreviousTimeSlice.Hour >= NextTimeSlice.Hour)
           {
              // Wraps across midnight: previous 22, next 2 gives |20-24| = 4 hours. Equal hours
              // (a single active neighbour) go round the whole day, 24 hours.
              HourDelta = Math.Abs(HourDelta - 24);
           }
            
           // Fetch In Time Delta ...
           int InTime = Math.Abs(PreviousTimeSlice.Hour - TargetTimeSlice.Hour);
           // A target hour below the previous hour means the target lies after midnight: previous
           // 22, target 0 gives |22-24| = 2.
           if (PreviousTimeSlice.Hour > TargetTimeSlice.Hour)
           {
              InTime = Math.Abs(InTime - 24);
           }
           // This is the fraction of the way from previous to next; with the 4-hour span from the
           // example above and an InTime of 2, it is 2/4 = 0.5.
           double InDelta = (double)InTime / HourDelta;

           // Fetch previous and next Values ...
           EntryValue PrevEntry = EntryValues[PreviousTimeSlice.Hour];
           EntryValue NextEntry = EntryValues[NextTimeSlice.Hour];

           // Fetch the overall delta value ...
           double ValueDelta = NextEntry.Value - PrevEntry.Value;
           double DeltaInValue = (ValueDelta * InDelta);
           // Linear blend: previous 10, next 20 at 0.5 gives 10 + 10*0.5 = 15. A target at the
           // previous hour gets InTime 0 and takes the previous value.
           double NewSliceValue = PrevEntry.Value + DeltaInValue;
           
           UpdateTimeSliceEntryValue(TargetTimeSlice, NewSliceValue);
        }
    }
    
    public class ToolsConfigurationException : Exception
    {
        /// <summary>
        /// It carries no message or inner exception, so only its type tells callers what failed.
        /// </summary>
        public ToolsConfigurationException() { }
    }

    public class P4ConnectionException : Exception
    {
        public P4ConnectionException() { }
    }
}
