using System;
using System.Linq;
using System.ComponentModel;

namespace TimecycleEditorModel
{
    /// <summary>
    /// Graph Editor's representation of a single EntryValue.
    /// Uses graph editor specific behaviour to ensure precise value equality on drag-drop operations.
    /// </summary>
    public class EntryValue : INotifyPropertyChanged
    {
        private double _savedValue;
        private double _value;
        private bool _selected;
        private bool _edited;

        /// <summary>
        /// Edited compares against the last saved value, not the previous one. With 1.5 saved,
        /// setting 2.0 marks the value edited, and setting 1.5 again clears that. The comparison is
        /// exact.
        /// </summary>
        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Setting the current value raises no events and leaves Edited unchanged.
                if (value == Value)
                {
                    //Ignore.
                }
                else if (value != _savedValue)
                {
                    Edited = true;
                    _value = value;
                    RaisePropertyChanged("Value");
                }
                else
                {
                    Edited = false;
                    _value = value;
                    RaisePropertyChanged("Value");
                }
            }
        }
        public bool Selected { get { return _selected; } set { _selected = value; RaisePropertyChanged("Selected"); } }
        /// <summary>
        /// Live indicator of whether this value differes from the last-saved value.
        /// </summary>
        public bool Edited { get { return _edited; } private set { _edited = value; RaisePropertyChanged("Edited"); } }

        /// <summary>
        /// Reference to the timeslice we exist in.
        /// </summary>
        public TimeSlice ParentTimeSlice { get; private set; }

        /// <summary>
        /// Creates a new EntryValue with the specified parent TimeSlice.
        /// </summary>
        /// <param name="ParentTimeSlice"></param>
        public EntryValue(TimeSlice ParentTimeSlice)
        {
            // The value and the saved baseline both start at 0, so any other value set before
            // ClearEditedState counts as edited.
            this.ParentTimeSlice = ParentTimeSlice;
        }

        /// <summary>
        /// Resets value to user's last saved state.
        /// </summary>
        public void RevertValue()
        {
            Value = _savedValue;
        }

        /// <summary>
        /// Forces Edited state to become false (used after saving file changes).
        /// </summary>
        public void ClearEditedState()
        {
            // The baseline is taken before Edited is cleared. Later edits are measured against it.
            _savedValue = Value;
            Edited = false;
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        private void RaisePropertyChanged(String PropertyName)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }
        #endregion INotifyPropertyChanged Members
    }
}
