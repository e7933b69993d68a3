using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TimecycleEditor
{
    /// <summary>
    /// Column for one hour of the entries: its cells show the CellTemplate with the row entry's
    /// value at TargetHour as their data.
    /// </summary>
    public class DataGridEntryValueColumn : DataGridTemplateColumn
    {
        /// <summary>
        /// The hour, and the index into the entry's values, this column shows.
        /// </summary>
        public int TargetHour { get; set; }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            ContentPresenter presenter = new ContentPresenter();
            presenter.ContentTemplate = CellTemplate;
            // Bound through the row's entry, so a cell that shows another row follows it.
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding(String.Format("EntryValues[{0}]", TargetHour)));
            return presenter;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return GenerateElement(cell, dataItem);
        }
    }
}
