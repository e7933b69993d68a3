/*
 * Keeps one time slice per hour of the day in a fixed array of 24 and finds neighbouring active
 * slices by wrapping around midnight. A slice becomes active when UpdateTimeSlice fills in its
 * name and modifier. Whether the file can be edited is asked of ParentDataManager using
 * SourceFilePath. BeginEditing asks the manager to edit the file and then refreshes Editable so
 * bound views see the result.
 */
using System;
using System.Linq;
using System.ComponentModel;

namespace TimecycleEditorModel
{
    public class TimecycleConfigFile : INotifyPropertyChanged, IP4Editable
    {
        private bool _Editable = false;

        /// <summary>
        /// Record the filename (including path).
        /// </summary>
        public String SourceFilePath { get; set; }

        /// <summary>
        /// Reference to our parent DataManager.
        /// </summary>
        public TimecycleDataManager ParentDataManager { get; set; }

        public bool Editable
        {
            get { return _Editable; }
            private set
            {
                // Raising only on a real change means repeated refreshes that return the same
                // answer don't notify listeners.
                if (_Editable != value)
                {
                    _Editable = value;
                    RaisePropertyChanged("Editable");
                }
            }
        }

        #region INotifyPropertyChanged Members
        /// <summary>
        /// The empty delegate lets RaisePropertyChanged call the event without a null check when
        /// nothing has subscribed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        private void RaisePropertyChanged(String PropertyName)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }
        #endregion INotifyPropertyChanged Members

        /// <summary>
        /// Create a new TimecycleConfigFile
        /// </summary>
        /// <param name="ParentDataManager">The parent timecycle datamanager owning this data</param>
        public TimecycleConfigFile(TimecycleDataManager ParentDataManager)
        {
            // The array index is the hour, so indexes 0 to 23 match hours 0 to 23, and the
            // navigation methods rely on 23 being the last index.
            TimeSlices = new TimeSlice[24];
            for (int hour = 0; hour < 24; hour++)
            {
                TimeSlices[hour] = new TimeSlice(this, String.Empty, hour, String.Empty);
            }

            this.ParentDataManager = ParentDataManager;
        }

        public TimeSlice[] TimeSlices { get; private set; }

        /// <summary>
        /// Hour must be 0 to 23 or the array access throws; an existing name and modifier for that
        /// hour are overwritten.
        /// </summary>
        public TimeSlice UpdateTimeSlice(String Name, int Hour, String UnderwaterModifier)
        {
            TimeSlices[Hour].Name = Name;
            TimeSlices[Hour].UnderwaterModifier = UnderwaterModifier;
            TimeSlices[Hour].Active = true;

            return TimeSlices[Hour];
        }

        /// <summary>
        /// Cyclically return the previous *active* timeslice for the given timeslice.
        /// </summary>
        /// <param name="TargetTimeSlice"></param>
        public TimeSlice GetPreviousActiveTimeSlice(TimeSlice TargetTimeSlice)
        {
            int targetIndex = TimeSlices.ToList().IndexOf(TargetTimeSlice);

            TimeSlice currentTimeSlice = null;
            // The loop stops once it wraps back to the target, so the target is returned if it is
            // the only active slice, and null is returned if no slice is active. For example, with
            // target hour 0 and active hours 5 and 20, it visits 23, 22, 21 and 20 and returns
            // hour 20.
            while (currentTimeSlice != TargetTimeSlice)
            {
                if (targetIndex == 0)
                {
                    targetIndex = 23;
                }
                else
                {
                    //decrement
                    targetIndex--;
                }
                
                currentTimeSlice = TimeSlices[targetIndex];
                if (currentTimeSlice.Active)
                    return currentTimeSlice;
            }

            return null;
        }

        /// <summary>
        /// Cyclically return the next *active* timeslice for the given timeslice.
        /// </summary>
        /// <param name="TargetTimeSlice"></param>
        public TimeSlice GetNextActiveTimeSlice(TimeSlice TargetTimeSlice)
        {
            int targetIndex = TimeSlices.ToList().IndexOf(TargetTimeSlice);

            TimeSlice currentTimeSlice = null;
            // For example, with target hour 22 and hour 3 the only other active slice, it visits
            // 23, 0, 1, 2 and 3 and returns hour 3.
            while (currentTimeSlice != TargetTimeSlice)
            {
                if (targetIndex == 23)
                {
                    targetIndex = 0;
                }
                else
                {
                    //increment
                    targetIndex++;
                }
                
                currentTimeSlice = TimeSlices[targetIndex];
                if (currentTimeSlice.Active)
                    return currentTimeSlice;
            }

            return null;
        }


        public void RefreshEditState()
        {
            Editable = ParentDataManager.IsEditable(SourceFilePath);
        }

        public void BeginEditing()
        {
            ParentDataManager.EditFile(SourceFilePath);
            // Editable is refreshed after EditFile so it reflects the state the manager reports
            // once editing has been requested.
            RefreshEditState();
        }
    }
}
