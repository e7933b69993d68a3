using System;
using System.ComponentModel;

namespace TimecycleEditor
{
    /// <summary>
    /// Whether the entries of one attribute show in the entry grid.
    /// </summary>
    public class AttributeFilter : INotifyPropertyChanged
    {
        private bool _active;

        /// <summary>
        /// The attribute name this filter is for.
        /// </summary>
        public String TargetName { get; set; }

        /// <summary>
        /// Whether the attribute's entries show.
        /// </summary>
        public bool Active { get { return _active; } set { _active = value; RaisePropertyChanged("Active"); } }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        private void RaisePropertyChanged(String PropertyName)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }
        #endregion INotifyPropertyChanged Members
    }
}
