/*
 * Runs the editor's main window: it builds a TimecycleDataManager when the window initializes,
 * binds it with BindModel, and presents its entries in a grouped DataGrid with one editable column
 * per time slice. A list of AttributeFilter objects drives three ListCollectionViews: the checked
 * attributes, the attributes matching the search text, and the grid's entries whose attribute is
 * checked. Toggling a filter's Active flag refreshes the views through PropertyChanged handlers.
 * Edits flow through two shared doubles: _editValue, parsed from an edit box, and _storedValue,
 * set by copy. These are written to one EntryValue or to every selected value among the visible
 * entries. Every handler uses TimecycleDataModel, so BindModel must have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TimecycleEditor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// One filter per attribute name from the model. It is the shared source for both attribute
        /// views, and the entry filter looks names up in it. SetupFilteredAttributeListViews
        /// replaces it on each call.
        /// </summary>
        public List<AttributeFilter> AttributeFilterList;

        /// <summary>
        /// Holds the value most recently parsed by any edit text box. It stays 0 until a parse
        /// happens and is written to the model only by Requested_ApplyEditValue or
        /// Requested_ApplyValueSelected.
        /// </summary>
        private double _editValue;
        /// <summary>
        /// Holds the value copied by Requested_CopyCurrentSelected and written by both paste
        /// handlers. It stays 0 until something is copied.
        /// </summary>
        private double _storedValue;

        #region Programmitic UI Handling

        #region Datasource
        /// <summary>
        /// Assigned by BindModel; every column, view and time slice operation below reads the model
        /// through this property.
        /// </summary>
        TimecycleEditorModel.TimecycleDataManager TimecycleDataModel { get; set; }
        #endregion

        #region Binding Collections
        /// <summary>
        /// Contains only the filters whose Active flag is true. Its predicate is re-run only on
        /// Refresh, which RefreshViews triggers.
        /// </summary>
        public System.Windows.Data.ListCollectionView ActiveFilteredAttributeView { get; set; }
        /// <summary>
        /// Contains the filters whose TargetName contains the search box text. It is refreshed on
        /// every text change.
        /// </summary>
        public System.Windows.Data.ListCollectionView TextFilteredAttributeView { get; set; }
        /// <summary>
        /// Wraps the model's TimecycleFileList and is created once in BindModel.
        /// </summary>
        public System.Windows.Data.ListCollectionView TimecycleFileListView { get; set; }


        /// <summary>
        /// Contains the model's editable entries that have an active attribute filter, grouped by
        /// region. It is rebuilt whenever a timecycle file's editable state changes.
        /// </summary>
        public System.ComponentModel.ICollectionView FilteredEditableEntryListView { get; set; }
        
        #endregion


        #region Status Window
        /// <summary>
        /// These setters raise no notification, so PushStatusUpdate and PopStatusUpdate call
        /// RaisePropertyChanged themselves after assigning.
        /// </summary>
        public string StatusString {get;set;}
        public Visibility StatusVisibility {get;set;}
        #endregion

        #endregion

        #region Events
        /// <summary>
        /// Starts with an empty handler, so RaisePropertyChanged can invoke the event without
        /// checking for null even when nothing has subscribed.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = ( e, o ) => { };
        public void RaisePropertyChanged( string PropertyName )
        {
            this.PropertyChanged( this, new System.ComponentModel.PropertyChangedEventArgs( PropertyName ) );
        }
        #endregion

        #region UI Funcs

        /// <summary>
        /// Only loads the XAML here; the data model is attached later through BindModel.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Unchecks all of the active timeslices
        /// </summary>
        private void ClearAllAttributeFilters()
        {
            // Iterates the text-filtered view, not the full list, so only filters matching the
            // current search text are unchecked. With search text "sky", for example, filters
            // whose names lack "sky" keep their state. Callers detach the Active handlers first to
            // avoid one refresh per filter.
            foreach (AttributeFilter af in TextFilteredAttributeView)
            {
               af.Active = false;
            }
        }

        /// <summary>
        /// Checks all of the timeslice flags to active
        /// </summary>
        private void SelectAllAttributeFilters()
        {
            // As with clearing, only filters visible under the current search text are checked.
            foreach (AttributeFilter af in TextFilteredAttributeView)
            {
                af.Active = true;
            }
        }

        /// <summary>
        /// Creates all of the timesliceedit columns that represent the timeslice value pairs for each entry
        /// </summary>
        private void CreateColumns()
        {
            // Cleared first so that calling this again rebuilds the columns instead of appending
            // duplicates.
            this.MainDataGrid.Columns.Clear();

            DataGridTextColumn dgtc = new DataGridTextColumn();
            dgtc.Header = "Timecycle";
            // Shows the name of the timecycle data that owns the entry's region.
            dgtc.Binding = new Binding("ParentRegion.ParentData.Name");
            dgtc.Width = 80;
            dgtc.IsReadOnly = true;
            dgtc.CellStyle = this.Resources["ReadOnlyDataGridCellStyle"] as Style;
            MainDataGrid.Columns.Add(dgtc);

            DataGridTextColumn DataGridAttributeCol = new DataGridTextColumn();
            DataGridAttributeCol.Header = "Attribute Name";
            DataGridAttributeCol.Binding = new Binding("Name");
            DataGridAttributeCol.Width = 220;
            DataGridAttributeCol.IsReadOnly = true;
            DataGridAttributeCol.CellStyle = this.Resources["ReadOnlyDataGridCellStyle"] as Style;

            MainDataGrid.Columns.Add(DataGridAttributeCol);

            DataGridTextColumn DataGridRegionCol = new DataGridTextColumn();
            DataGridRegionCol.Header = "Region";
            DataGridRegionCol.Width = 70;
            DataGridRegionCol.Binding = new Binding("ParentRegion.Name");
            DataGridRegionCol.IsReadOnly = true;
            DataGridRegionCol.CellStyle = this.Resources["ReadOnlyDataGridCellStyle"] as Style;


            MainDataGrid.Columns.Add(DataGridRegionCol);

            // Adds one editable value column per time slice, whether or not the slice is active;
            // RefreshColumns then hides the inactive ones.
            foreach (TimecycleEditorModel.TimeSlice ts in TimecycleDataModel.TimecycleConfigFile.TimeSlices)
            {
                DataGridEntryValueColumn DataGridEntryColumn = new DataGridEntryValueColumn();

                //internal properties
                DataGridEntryColumn.Header = ts.FormattedName;
                
                //Style Resources
                DataGridEntryColumn.CellTemplate = this.Resources["EditableCellTemplate"] as DataTemplate;
                DataGridEntryColumn.CellStyle = this.Resources["EditableDataGridCellStyle"] as Style;
                
                // Fixed width and no resizing keep every slice column the same size.
                DataGridEntryColumn.Width = 50;
                // TargetHour links the column to its slice; RefreshColumns uses it as an index
                // into TimeSlices.
                DataGridEntryColumn.TargetHour = ts.Hour;
                DataGridEntryColumn.CanUserResize = false;

                this.MainDataGrid.Columns.Add(DataGridEntryColumn);
            }
        }

        /// <summary>
        /// Hides or shows timeslice columns based off of the TimecycleEditorModel state
        /// </summary>
        private void RefreshColumns()
        {
            foreach (DataGridColumn dgc in MainDataGrid.Columns)
            {
                // Only the per-slice columns change visibility; the three read-only text columns
                // always stay shown.
                if (dgc is DataGridEntryValueColumn)
                {
                    DataGridEntryValueColumn dgvc = dgc as DataGridEntryValueColumn;

                    // Treats TargetHour as a list index, so the slice for hour h must sit at
                    // TimeSlices[h]. For example, a column with TargetHour 6 follows the Active
                    // flag of TimeSlices[6].
                    if (TimecycleDataModel.TimecycleConfigFile.TimeSlices[dgvc.TargetHour].Active)
                    {
                        dgvc.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        dgvc.Visibility = Visibility.Hidden;
                    }
                }
            }

        }

        /// <summary>
        /// Refreshes the timesliceselect template.
        /// Used to alert the timeslice select of changes to active state on the file
        /// </summary>
        private void RefreshTimesliceTemplates()
        {
            // Clearing and restoring the template makes the list template its items again.
            System.Windows.DataTemplate currentDataTemplate = this.TimeSliceListBox.ItemTemplate;
            this.TimeSliceListBox.ItemTemplate = null;
            this.TimeSliceListBox.ItemTemplate = currentDataTemplate;
        }

        /// <summary>
        /// refreshes the timecyclefilelist template.
        /// alerts the list to changes to the timecyclefile editable state.
        /// </summary>
        private void RefreshTimecycleFileTemplates()
        {
            System.Windows.Controls.DataTemplateSelector currentDataTemplateSelector = this.TimecycleFileListBox.ItemTemplateSelector;
            // Setting the selector to null and back makes the list choose item templates again, so
            // a file whose editable state changed gets the matching template.
            this.TimecycleFileListBox.ItemTemplateSelector = null;
            this.TimecycleFileListBox.ItemTemplateSelector = currentDataTemplateSelector;
        }

        /// <summary>
        /// Initializes the filtered attribute views and wires them up to the text filter.
        /// </summary>
        private void SetupFilteredAttributeListViews()
        {
            // Builds a fresh filter list from the model's attribute names. Handlers are attached
            // only at the end, after both views exist.
            AttributeFilterList = new List<AttributeFilter>();

            foreach (string AttributeName in TimecycleDataModel.GetAttributeNameList())
            {
                AttributeFilter af = new AttributeFilter();
                // Every filter starts unchecked, so the entry grid is empty until the user checks
                // attributes.
                af.Active = false;
                af.TargetName = AttributeName;
                AttributeFilterList.Add(af);
            }

            ActiveFilteredAttributeView = new System.Windows.Data.ListCollectionView
                (AttributeFilterList);

            ActiveFilteredAttributeView.Filter =
                o =>
                    {
                        AttributeFilter af = (AttributeFilter)o;
                        if (af.Active == true)
                        {
                            return true;
                        }
                        return false;
                    };
                
            RaisePropertyChanged("TextFilteredAttributeView");

            TextFilteredAttributeView = new System.Windows.Data.ListCollectionView
                (AttributeFilterList);

            // Reads the search box directly on each evaluation. An empty box passes everything;
            // otherwise string.Contains is an ordinal, case-sensitive match, so "fog" matches
            // "fog_density" but not "Fog".
            TextFilteredAttributeView.Filter =
                o =>
                {
                    if(string.IsNullOrEmpty(this.TextFilterTextBox.Text))
                    {
                        return true;
                    }

                    AttributeFilter af = (AttributeFilter)o;
                    if (af.TargetName.Contains(this.TextFilterTextBox.Text))
                    {
                        return true;
                    }
                    return false;
                };

            RaisePropertyChanged("ActiveFilteredAttributeView");

            // Subscribing here means any later change to a filter's Active flag refreshes the
            // checked-attribute view and the entry grid.
            AttributeFilter_StartUpdates();

        }
        
        /// <summary>
        /// Wires up the FilteredEditableEntryListView to the datagrid.
        /// Set to the ActiveFilteredAttributeView
        /// </summary>
        private void SetupFilteredEntryListView()
        {

            // Creates a new view over the model's current editable entries instead of refreshing
            // the old one. This picks up entries added when a file becomes editable.
            FilteredEditableEntryListView = new ListCollectionView(TimecycleDataModel.GetEditableEntryList());
            FilteredEditableEntryListView.Filter =
                o =>
                {
                    var targetEntry = (TimecycleEditorModel.Entry)o;

                    // Finds the first filter whose TargetName equals the entry name. An entry with
                    // no matching filter, or with an unchecked one, is hidden.
                    AttributeFilter af = AttributeFilterList.Where(a => (a.TargetName == targetEntry.Name)).FirstOrDefault();
                    if (af != null && af.Active == true)
                    {
                        return true;
                    }
                    return false;
                };

            // Groups grid rows by the name of each entry's region.
            FilteredEditableEntryListView.GroupDescriptions.Add(new PropertyGroupDescription("ParentRegion.Name"));

            // Reassigning ItemsSource replaces the grid's rows with the newly built view.
            MainDataGrid.ItemsSource = FilteredEditableEntryListView;

        }

        /// <summary>
        /// Apply the TimecycleDataModel to the view.
        /// </summary>
        public void BindModel(TimecycleEditorModel.TimecycleDataManager TimecycleDataModel)
        {
            this.TimecycleDataModel = TimecycleDataModel;

            // Order matters here. The columns need the model's time slices, RefreshColumns hides
            // inactive slices, and the attribute filter list must exist before the entry view,
            // because the entry filter reads AttributeFilterList.
            CreateColumns();
            RefreshColumns();

            SetupFilteredAttributeListViews();
            SetupFilteredEntryListView();

            TimecycleFileListView = new ListCollectionView(this.TimecycleDataModel.TimecycleFileList);

            // When a file's editable state changes, the entry view is rebuilt and the file list
            // templates are re-selected so both reflect the new state.
            this.TimecycleDataModel.TimecycleFileEditableStateChanged += (sender, e) =>
                {
                    SetupFilteredEntryListView();
                    RefreshTimecycleFileTemplates();
                };
            
            // Makes the window its own binding source, so XAML bindings to the views and status
            // properties resolve against these properties.
            this.DataContext = this;

            // The time slice list binds straight to the model's slices; RefreshTimesliceTemplates
            // redraws it after activation changes.
            this.TimeSliceListBox.ItemsSource = TimecycleDataModel.TimecycleConfigFile.TimeSlices;
            

        }

        /// <summary>
        /// Puts an update in the status window for actions such as saving, etc
        /// </summary>
        private void PushStatusUpdate(string Message)
        {
            // Shows the status area with the given message; each property change is raised
            // separately so both bindings update.
            this.StatusString = Message;
            this.StatusVisibility = Visibility.Visible;
            RaisePropertyChanged("StatusString");
            RaisePropertyChanged("StatusVisibility");
        }

        private void PopStatusUpdate()
        {
            // Hides the status area and leaves StatusString as it was.
            this.StatusVisibility = Visibility.Hidden;
            RaisePropertyChanged("StatusVisibility");
        }

        /// <summary>
        /// Stops listening to the changes for attribute filter
        /// </summary>
        private void AttributeFilter_StopUpdates()
        {
            // Must be paired with AttributeFilter_StartUpdates. Each Start call adds the handler
            // once more, so two Starts without a Stop would refresh twice per change.
            foreach(AttributeFilter af in AttributeFilterList)
            {
                af.PropertyChanged -= AttributeFilter_PropertyChanged;
            }
        }
       
        /// <summary>
        /// Starts listening to changes for attribute filters
        /// </summary>
        private void AttributeFilter_StartUpdates()
        {
            foreach (AttributeFilter af in AttributeFilterList)
            {
                af.PropertyChanged += AttributeFilter_PropertyChanged;
            }
        }

        /// <summary>
        /// Attaches to each attribute filter change. Refresh all views if 
        /// an attribute filter change active state.
        /// </summary>
        private void AttributeFilter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Active changes affect the views; any other property change is ignored.
            if(e.PropertyName == "Active")
            {
                RefreshViews();
            }
        }

        /// <summary>
        /// Refresh the View
        /// </summary>
        private void RefreshViews()
        {
            // The text-filtered view is left out because its filter depends only on the search
            // text; TextBox_TextChanged refreshes it.
            ActiveFilteredAttributeView.Refresh();
            FilteredEditableEntryListView.Refresh();
        }

        /// <summary>
        /// Checks to see if we can alter the timeslices based off of
        /// ability to edit the underlying data. If we cant, give the user
        /// the option to edit the underlying data
        /// </summary>
        private bool CanAlterTimeSlices()
        {
            // Returns true at once when all data is already editable. Otherwise the user is asked;
            // Yes tries StartEditingAllTimecycleData and returns its result, and No returns false.
            if (TimecycleDataModel.AllTimecycleDataEditable == false)
            {
                string Message = "You don't have all the timecycle data editable. You require the source time slice .xml and all the timecycle .xml(s) to make edits to the time slices. Would you like to start editing all of the required data?";
                string Caption = "Unable to edit time slice data.";
                MessageBoxButton buttons = MessageBoxButton.YesNo;
                MessageBoxImage icon = MessageBoxImage.Asterisk;

                MessageBoxResult result = MessageBox.Show(Message, Caption, buttons, icon);
                if (result == MessageBoxResult.Yes)
                {
                    if (TimecycleDataModel.StartEditingAllTimecycleData())
                    {
                        return true;
                    }
                    else
                    {
                        Message = "Unable to check out all required data for edit. Check your P4 connection.";
                        Caption = "Information";
                        buttons = MessageBoxButton.OK;
                        icon = MessageBoxImage.Asterisk;
                        MessageBox.Show(Message, Caption, buttons, icon);

                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region Events
        private void TextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Re-runs the text filter on every keystroke.
            TextFilteredAttributeView.Refresh();
        }
        
        /// <summary>
        /// Only stores the parsed value; nothing in the model changes until an apply button is
        /// pressed.
        /// </summary>
        private void EditTextBox_ValueUpdated(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.TextBox edittextbox = (System.Windows.Controls.TextBox)sender;
            try
            {
                // Parses with the culture the binding shows the value in. On failure the OneWay
                // binding is pushed back so the box shows the model's value again, and _editValue
                // takes that value.
                _editValue = double.Parse(edittextbox.Text, edittextbox.Language.GetSpecificCulture());
            }
            catch
            {
                // UpdateTarget pushes the model's current value back into the box, replacing the
                // text that could not be parsed.
                edittextbox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateTarget();
                _editValue = ((TimecycleEditorModel.EntryValue)edittextbox.DataContext).Value;
            }
        }

        private void Requested_ApplyEditValue(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button button = sender as System.Windows.Controls.Button;

            var editValueEntry = button.DataContext as TimecycleEditorModel.EntryValue;
            // Writes the value most recently parsed by any edit box, not necessarily the box in
            // this row.
            editValueEntry.Value = _editValue;
        }

        private void Requested_ClearAllAttributeFilters(object sender, RoutedEventArgs e)
        {
            // Detaching first means each Active change skips its own refresh. A single
            // RefreshViews runs after all filters are changed, so 200 filters trigger one refresh
            // instead of 200.
            AttributeFilter_StopUpdates();
            ClearAllAttributeFilters();
            AttributeFilter_StartUpdates();
            RefreshViews();

        }
        private void Requested_SelectAllAttributeFilters(object sender, RoutedEventArgs e)
        {
            AttributeFilter_StopUpdates();
            SelectAllAttributeFilters();
            AttributeFilter_StartUpdates();
            RefreshViews();

        }
        private void Requested_BeginEditingTimecycleFile(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button button = (System.Windows.Controls.Button)sender;
            TimecycleEditorModel.TimecycleFile tcfile = button.DataContext as TimecycleEditorModel.TimecycleFile;
            // Asks the file bound to this button to begin editing. The model's editable-state
            // event, handled in BindModel, then rebuilds the entry view.
            tcfile.BeginEditing();
        }

        private void Requested_RevertEditingTimecycleFile(object sender, RoutedEventArgs e)
        {
            // While the time slice config file is editable, a single timecycle file cannot be
            // reverted; the user is told and nothing changes.
            if (TimecycleDataModel.TimecycleConfigFile.Editable)
            {
                string Message = "Can't revert timecycle file because edits have been made to the timeslice file. Reverting this file would data invalidation. You must save everything ot revert everything.";
                string Caption = "Information";
                MessageBoxButton buttons = MessageBoxButton.OK;
                MessageBoxImage icon = MessageBoxImage.Asterisk;

                MessageBox.Show(Message, Caption, buttons, icon);

                return;
            }

            System.Windows.Controls.Button button = (System.Windows.Controls.Button)sender;
            TimecycleEditorModel.TimecycleFile tcfile = button.DataContext as TimecycleEditorModel.TimecycleFile;
            tcfile.RevertEditing();
        }

        private void Requested_ActivateTimeSlice(object sender, RoutedEventArgs e)
        {
            // Proceeds only if all timecycle data is editable or has just been made editable.
            if(CanAlterTimeSlices() == true)
            {
                System.Windows.Controls.Button button = (System.Windows.Controls.Button)sender;
                var editTimeslice = button.DataContext as TimecycleEditorModel.TimeSlice;

                // erm .. if we're activating a time slice.. we should be able to match other TimeSlices
                TimecycleEditorModel.TimeSlice fromTimeSlice =
                    TimecycleDataModel.TimecycleConfigFile.GetPreviousActiveTimeSlice(editTimeslice);
                // The nearest active slices before and after the new one are the interpolation
                // sources for every editable entry.
                TimecycleEditorModel.TimeSlice toTimeSlice =
                    TimecycleDataModel.TimecycleConfigFile.GetNextActiveTimeSlice(editTimeslice);

                foreach (TimecycleEditorModel.Entry entry in TimecycleDataModel.GetEditableEntryList())
                {
                    // Each entry's value for the new slice is filled before the slice is marked
                    // active and its column becomes visible.
                    entry.InterpolateSliceEntryValue(editTimeslice, fromTimeSlice, toTimeSlice);
                }

                editTimeslice.Active = true;
                // Shows the new slice's column and redraws the slice list so its active state
                // appears.
                RefreshColumns();
                RefreshTimesliceTemplates();
            }

        }
        
        private void Requested_DeactivateTimeSlice(object sender, RoutedEventArgs e)
        {
            if (CanAlterTimeSlices() == true)
            {
                string Message = "This operation will deactivate the timeslice and the associated data will be lost. This can't be undone. Continue?";
                string Caption = "Deactivate Time Slice";
                MessageBoxButton buttons = MessageBoxButton.YesNo;
                MessageBoxImage icon = MessageBoxImage.Exclamation;

                MessageBoxResult result = MessageBox.Show(Message, Caption, buttons, icon);
                if (result == MessageBoxResult.Yes)
                {
                    System.Windows.Controls.Button button = (System.Windows.Controls.Button)sender;
                    var editTimeslice = button.DataContext as TimecycleEditorModel.TimeSlice;

                    // Deactivating only clears the flag and hides the column; the confirmation
                    // above warns that the slice's data is lost.
                    editTimeslice.Active = false;
                    RefreshColumns();
                    RefreshTimesliceTemplates();
                }
            }

        }

        private void Requested_SaveAllData(object sender, RoutedEventArgs e)
        {
            
            // The confirmation box appears only if SaveTimecycleData returns; an exception from it
            // propagates out of this handler.
            this.TimecycleDataModel.SaveTimecycleData();

            string Message = "Save complete!";
            string Caption = "Save completed.";
            MessageBoxButton buttons = MessageBoxButton.OK;
            MessageBoxImage icon = MessageBoxImage.Asterisk;

            MessageBox.Show(Message, Caption, buttons, icon);
        }

        private void Requested_RevertUnsavedDataCurrentSelected(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button button = (System.Windows.Controls.Button)sender;

            var editValueEntry = button.DataContext as TimecycleEditorModel.EntryValue;
            // Reverts the single value bound to the clicked button.
            editValueEntry.RevertValue();
        }

        private void Requested_CopyCurrentSelected(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button button = (System.Windows.Controls.Button)sender;

            var editValueEntry = button.DataContext as TimecycleEditorModel.EntryValue;
            // Copies the button's value into _storedValue for later pastes.
            _storedValue = editValueEntry.Value;
        }

        private void Requested_PasteCurrentSelected(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button button = (System.Windows.Controls.Button)sender;

            var editValueEntry = button.DataContext as TimecycleEditorModel.EntryValue;
            // Overwrites this value with whatever was last copied, or 0 if nothing was copied.
            editValueEntry.Value = _storedValue;
        }

        private void Requested_PasteAllSelected(object sender, RoutedEventArgs e)
        {
            // Goes only through entries that pass the attribute filter, so selected values in
            // hidden entries are left alone. The deferred query is evaluated by the loop.
            var selectedEntries =
                from entry in this.FilteredEditableEntryListView.Cast<TimecycleEditorModel.Entry>()
                from entryValue in entry.EntryValues
                where ((entryValue.Selected == true))
                select entryValue;


            foreach (TimecycleEditorModel.EntryValue ValueEntry in selectedEntries)
            {
                ValueEntry.Value = _storedValue;
            }
        }

        private void Requested_ApplyValueSelected(object sender, RoutedEventArgs e)
        {

            // Uses the same selection as pasting, but writes the last parsed edit value instead of
            // the copied one.
            var selectedEntries =
                from entry in this.FilteredEditableEntryListView.Cast<TimecycleEditorModel.Entry>()
                from entryValue in entry.EntryValues
                where ((entryValue.Selected == true))
                select entryValue;


            foreach (TimecycleEditorModel.EntryValue ValueEntry in selectedEntries)
            {
                ValueEntry.Value = _editValue;
            }

        }

        private void Requested_RevertUnsavedDataAllSelected(object sender, RoutedEventArgs e)
        {

            // Reverts every selected value among the entries currently visible in the grid.
            var selectedEntries =
                from entry in this.FilteredEditableEntryListView.Cast<TimecycleEditorModel.Entry>()
                from entryValue in entry.EntryValues
                where ((entryValue.Selected == true))
                select entryValue;


            foreach (TimecycleEditorModel.EntryValue ValueEntry in selectedEntries)
            {
                ValueEntry.RevertValue();
            }

        }
        
        private void Window_Initialized(object sender, EventArgs e)
        {
            // The status area starts hidden; after a load error, Post_CriticalErrorMessage makes
            // it visible.
            this.StatusVisibility = Visibility.Hidden;

            //Initialize into the model
            try
            {
                // Building the manager and binding it are both inside the try. Only the three
                // model exception types below are caught; any other exception propagates.
                TimecycleEditorModel.TimecycleDataManager tcdm = new TimecycleEditorModel.TimecycleDataManager();
                BindModel(tcdm);
            }
            catch (TimecycleEditorModel.TimecycleFileCorruptException tcfe)
            {
                Post_CriticalErrorMessage(
                    String.Format("{0} : {1}", tcfe.Message, tcfe.TimecycleFilePath)
                    );
            }
            catch (TimecycleEditorModel.TimecycleConfigFileCorruptException tccfe)
            {
                Post_CriticalErrorMessage(
                    String.Format("Critical parsing error on timecycle config file : {0}", tccfe.Message)
                    );
            }
            catch (TimecycleEditorModel.ToolsConfigurationException tce)
            {
                Post_CriticalErrorMessage(
                    String.Format("Tools configuration intialization failure. Check that your tools have been installed and completed successfully : {0}", tce.Message)
                    );
            }
        }

        private void Post_CriticalErrorMessage(string ErrorMessage)
        {
            string Caption = "Error";
            MessageBoxButton buttons = MessageBoxButton.OK;
            MessageBoxImage icon = MessageBoxImage.Error;

            MessageBox.Show(ErrorMessage, Caption, buttons, icon);


            // Makes the status area visible after the error dialog closes; StatusString is not
            // changed here.
            this.StatusVisibility = Visibility.Visible;
        }
        #endregion


    }
}
