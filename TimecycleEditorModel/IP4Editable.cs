namespace TimecycleEditorModel
{
    /// <summary>
    /// Timecycle interface for data items that have editable functionality.
    /// </summary>
    public interface IP4Editable
    {
        /// <summary>
        /// Gets whether or not the object is editable.
        /// </summary>
        bool Editable { get; }

        /// <summary>
        /// Tries to begin the edit operation.
        /// </summary>
        void BeginEditing();
    }
}
