/*
 * Extends the XamDataGrid so cell editing and navigation behave like a spreadsheet: typing starts
 * an edit that replaces the cell content, Enter, Tab and Ctrl+arrow keys commit and move, and a
 * click elsewhere in the application ends the edit. Edit-mode overrides share state through the
 * editor captured at edit start, a flag marking whether typing began the edit, and the last
 * activated cell. Typing sets the flag before starting edit mode, the starting and started
 * handlers read it, and the ended handler clears it. Edit ends raise EditRecordEnded, and
 * add-record edits are committed or discarded there.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;
using ThermoFisher.UXLibrary.Common;

namespace ThermoFisher.Xcalibur.Sequence.EditorControl
{
    [ExcludeFromCodeCoverage]
    public class ExcelLikeDataGrid : XamDataGrid
    {
        /// <summary>
        /// Backs ExcelFeaturesEnabled, default false; only the key, mouse-down, mouse-up and
        /// selection handlers check it, while text input, clicks and edit handling act regardless.
        /// </summary>
        public static readonly DependencyProperty ExcelFeaturesEnabledProperty =
            DependencyProperty.Register(
                nameof(ExcelFeaturesEnabled),
                typeof(bool),
                typeof(ExcelLikeDataGrid),
                new FrameworkPropertyMetadata(false, OnExcelFeaturesEnabledChanged));

        /// <summary>
        /// Weakly holds the most recently constructed grid, so a closed grid can still be collected.
        /// The class-wide mouse handler is static and only ever sees this one instance, so with
        /// several grids alive only the last one ends its edit on outside clicks.
        /// </summary>
        private static readonly WeakReference<ExcelLikeDataGrid> _self = new WeakReference<ExcelLikeDataGrid>(null);

        /// <summary>
        /// Editor captured in OnEditModeStarting, kept after the edit ends and read later by
        /// double-click handling and EditNextCell.
        /// </summary>
        private UIElement _activeCellEditor;
        /// <summary>
        /// Cell from the most recent activation, compared with a clicked cell to tell a second
        /// click on the same cell from a click on another.
        /// </summary>
        private Cell _lastActiveCell;
        /// <summary>
        /// Null while no button is held, false after a press and true once the selection changes
        /// during that press; only set when ExcelFeaturesEnabled is true.
        /// </summary>
        private bool? _mouseSelectionAction;
        /// <summary>
        /// True from a text keystroke until the next edit end, so the starting handler empties the
        /// editor and the started handler leaves any combo drop-down closed.
        /// </summary>
        private bool _startEditModeByKeyPressed;

        static ExcelLikeDataGrid()
        {
            // Registered once for every UIElement in the application, so a mouse down anywhere
            // reaches MouseDownHandler.
            EventManager.RegisterClassHandler(
                typeof(UIElement),
                MouseDownEvent,
                new RoutedEventHandler(MouseDownHandler));
        }

        /// <summary>
        /// Each new grid replaces the one the class-wide mouse handler sees.
        /// </summary>
        public ExcelLikeDataGrid()
        {
            _self.SetTarget(this);
            CellContainerGenerationMode = CellContainerGenerationMode.PreserveAll;
        }

        /// <summary>
        /// Runs for a mouse down on any element; when the pointer is outside the tracked grid, an
        /// open cell edit is ended, whatever ExcelFeaturesEnabled holds.
        /// </summary>
        private static void MouseDownHandler(object sender, RoutedEventArgs e)
        {
            if (_self.TryGetTarget(out var self) && !self.IsMouseOver)
            {
                if (self.ActiveCell != null && self.ActiveCell.IsInEditMode)
                {
                    self.ActiveCell.EndEditMode();
                }
            }
        }

        public bool ExcelFeaturesEnabled
        {
            get => (bool)GetValue(ExcelFeaturesEnabledProperty);
            set => SetValue(ExcelFeaturesEnabledProperty, value);
        }

        /// <summary>
        /// Raised when an add-record edit is committed and on every other edit end of an existing
        /// record, carrying the active record.
        /// </summary>
        public event EventHandler<Record> EditRecordEnded;

        protected override void OnCellActivated(CellActivatedEventArgs args)
        {
            base.OnCellActivated(args);

            // Stored after the base call has updated ActiveCell, so it is the newly activated
            // cell.
            _lastActiveCell = ActiveCell;
        }

        protected override void OnEditModeEnded(EditModeEndedEventArgs args)
        {
            base.OnEditModeEnded(args);

            // Reset
            _startEditModeByKeyPressed = false;

            // Special handling when leaving Add-Record (Commit/Discard)
            if (ActiveCell.Record.IsAddRecord)
            {
                if (args.Reason == EditModeEndingReason.Canceled)
                {
                    // A cancelled edit of the add record drops the whole pending record and
                    // returns before any focus change.
                    ExecuteCommand(DataPresenterCommands.DiscardChangesToActiveRecord);
                    return;
                }

                if (args.Reason == EditModeEndingReason.RecordDataDirty ||
                    args.Reason == EditModeEndingReason.Committed)
                {
                    // Captured before the commit runs so the event carries the record that was
                    // active when the edit ended.
                    var record = ActiveRecord;
                    ExecuteCommand(DataPresenterCommands.CommitChangesToActiveRecord);

                    EditRecordEnded?.Invoke(this, record);

                    return;
                }
            }
            else
            {
                // Fire event here to let user to commmit changes for the cell (e.g. ScaleValue)
                EditRecordEnded?.Invoke(this, ActiveRecord);
            }

            // Reached by existing records and by add-record edits ending for a reason other than
            // cancel, dirty data or commit; it returns keyboard focus to the cell's presenter.
            CellValuePresenter.FromCell(ActiveCell).Focus();
        }

        protected override void OnEditModeStarted(EditModeStartedEventArgs args)
        {
            base.OnEditModeStarted(args);

            var editor = args.Editor as XamTextEditor;

            if (editor != null)
            {
                // Puts the caret after the last character with nothing selected, so typing appends
                // instead of overwriting.
                editor.SelectionStart = editor.TextLength;
                editor.SelectionLength = 0;
            }

            // When the edit came from a click or command rather than typing, a combo editor in the
            // cell opens its drop-down at once.
            if (!_startEditModeByKeyPressed && args.Editor != null)
            {
                var comboBox = CellValuePresenter.FromCell(ActiveCell).VisualDescendants<XamComboEditor>().FirstOrDefault();

                if (comboBox != null)
                {
                    comboBox.IsDropDownOpen = true;
                }
            }
        }

        protected override void OnEditModeStarting(EditModeStartingEventArgs args)
        {
            base.OnEditModeStarting(args);

            // Stored before the cancel check, so a cancelled start still replaces the captured
            // editor.
            _activeCellEditor = args.Editor;

            if (args.Cancel)
            {
                return;
            }

            // The content is emptied only for typed starts, so the first typed character becomes
            // the whole new value.
            if (_startEditModeByKeyPressed)
            {
                // Clear out whatever was in the editor, starting with Text.
                // Note that Text='a' produced an exception in the control, so don't do this.
                // Also not Value="" as it doesn't do anything and produces a strange-looking cell in the UI.
                var textEditor = _activeCellEditor as XamTextEditor;

                if (textEditor != null)
                {
                    textEditor.Text = string.Empty;
                }

                // Handle MN/GO EditLabel cell containing 0 value.
                var numericTextEditor = _activeCellEditor as XamNumericEditor;

                if (numericTextEditor != null)
                {
                    numericTextEditor.Text = string.Empty;
                }
            }
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            // Use case:
            // Enter 1.0 and move the cell, edit again using mouse double click.
            // Double click on cell selects the decimal point (1|.0), now enter 9.5 to replace it with 1 (unwanted) : 19.5 instead of 9.5.
            //                                                        |<- 9
                                                              // Expect : 9.5 

            var numericTextEditor = _activeCellEditor as XamNumericEditor;
            if (numericTextEditor != null)
            {
                // Acts on the editor from the latest edit start, which may belong to an earlier
                // cell if no edit has started since.
                numericTextEditor.SelectionLength = 0;
            }
        }

        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (ExcelFeaturesEnabled)
            {
                // Set only for Shift+Enter and passed to EditNextCell, which then clears the
                // selection after moving up.
                bool excludeFirstMoveForShiftKey = false;
                PanelNavigationDirection? direction = null;

                switch (e.Key)
                {
                    case Key.Tab:
                        // focus not in grid, use CellFirstOverall to move it. Then terminate this event.
                        if (ActiveCell == null)
                        {
                            // With no active cell, Tab puts the grid on its first cell and
                            // consumes the key, so no further move happens.
                            ExecuteCommand(DataPresenterCommands.CellFirstOverall);
                            e.Handled = true;
                        }
                        else
                        {
                            // do not move cursor in edit mode, but commit changes and move cursor
                            if (ActiveCell.IsInEditMode)
                            {
                                // Commits the record before the move; EditNextCell then ends the
                                // edit accepting changes.
                                ExecuteCommand(DataPresenterCommands.CommitChangesToActiveRecord);
                            }

                            // Shift alone selects the backward tab order; any other modifier set
                            // goes forward.
                            direction = Keyboard.Modifiers == ModifierKeys.Shift
                                ? PanelNavigationDirection.Previous
                                : PanelNavigationDirection.Next;
                        }

                        break;

                    case Key.Right:
                        // The comparison is exact, so Ctrl together with Shift or Alt does not
                        // navigate and the arrow keeps its default meaning.
                        if (Keyboard.Modifiers == ModifierKeys.Control)
                        {
                            direction = PanelNavigationDirection.Right;
                        }

                        break;

                    case Key.Left:
                        if (Keyboard.Modifiers == ModifierKeys.Control)
                        {
                            direction = PanelNavigationDirection.Left;
                        }

                        break;

                    case Key.Down:
                        if (Keyboard.Modifiers == ModifierKeys.Control)
                        {
                            direction = PanelNavigationDirection.Below;
                        }

                        break;

                    case Key.Up:
                        if (Keyboard.Modifiers == ModifierKeys.Control)
                        {
                            direction = PanelNavigationDirection.Above;
                        }

                        break;

                    case Key.Enter:
                        // Example: Enter moves to the cell below, Shift+Enter moves to the cell
                        // above and clears the selection.
                        if (Keyboard.Modifiers == ModifierKeys.Shift)
                        {
                            excludeFirstMoveForShiftKey = true;
                            direction = PanelNavigationDirection.Above;
                        }
                        else
                        {
                            direction = PanelNavigationDirection.Below;
                        }

                        break;
                }

                // When EditNextCell returns false because no cell is active, the key stays
                // unhandled and the grid's default handling runs.
                if (direction != null)
                {
                    // In case enter Return that must implement cell navigation
                    e.Handled = EditNextCell(direction.Value, excludeFirstMoveForShiftKey);
                }
            }
        }

        protected override void OnPreviewMouseRightButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnPreviewMouseRightButtonDown(e);

            // The hit test finds the element under the pointer relative to the event source, then
            // climbs to the enclosing cell presenter.
            var xamDataGrid = e.Source as XamDataGrid;
            var point = e.GetPosition(xamDataGrid);

            var dependencyObject = xamDataGrid?.InputHitTest(point) as DependencyObject;
            if (dependencyObject != null)
            {
                var valuePresenter = dependencyObject.VisualAncestors<CellValuePresenter>().FirstOrDefault();
                var cell = GetCellFromCellValuePresenter(valuePresenter);

                if (cell != null)
                {
                    // A right click inside an existing selection keeps it, so a context action can
                    // apply to all of it; a click outside it leaves only this cell selected.
                    if (!IsSelected(cell))
                    {
                        ExecuteCommand(DataPresenterCommands.ClearAllSelected);
                        cell.IsSelected = true;
                    }

                    // The clicked cell becomes active in both cases.
                    ActiveCell = cell;
                }
            }
        }

        protected override void OnPreviewMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            if (ExcelFeaturesEnabled)
            {
                _mouseSelectionAction = false;
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            var xamDataGrid = e.Source as XamDataGrid;
            var point = e.GetPosition(xamDataGrid);

            var dependencyObject = xamDataGrid?.InputHitTest(point) as DependencyObject;
            if (dependencyObject != null)
            {
                var valuePresenter = dependencyObject.VisualAncestors<CellValuePresenter>().FirstOrDefault();
                // Null when the click is not inside a cell, such as on a header or empty space.
                var cell = GetCellFromCellValuePresenter(valuePresenter);

                // Start edit when clicking on an already selected (active) cell.
                ExecuteCommand(cell == _lastActiveCell ? DataPresenterCommands.StartEditMode : DataPresenterCommands.CommitChangesToActiveRecord);
            }
        }

        protected override void OnPreviewMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);

            if (ExcelFeaturesEnabled)
            {
                _mouseSelectionAction = null;
            }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);

            // After Enter Key typed, possibly ExcelFeaturesEnabled is false and remove some cells.
            // In this case, OnPreviewTextInput executed, but ActiveCell became null.
            if (!e.Handled && ActiveCell != null && !ActiveCell.IsInEditMode)
            {
                // Set before StartEditMode so OnEditModeStarting, raised by that command, sees a
                // typed start and empties the editor.
                _startEditModeByKeyPressed = true;

                // KNOWN ISSUE: at some point typing will trigger a StackOverflowException;
                // it's DataPresenter.PerformActionWhileSourceUpdatesAreSuspended() puking on a cell's GetTemplate() method,
                // while calling OnreceiveKeyboardFocus(), eventually wrapping itself in an invalid cast of Control to Panel.
                // Answer:https://www.infragistics.com/community/forums/p/100659/575784.aspx#575784
                ExecuteCommand(DataPresenterCommands.StartEditMode);

                // Initial string that user typed.
                if (ActiveCell.Field.Settings?.EditorStyle != null)
                {
                    var valuePresenter = CellValuePresenter.FromCell(ActiveCell);
                    var valueEditor = valuePresenter.Editor;

                    // Popup options are incontrol the combobox (Value cell)
                    if (valueEditor != null && !(valueEditor is XamComboEditor))
                    {
                        // The first typed character becomes the value, since the starting handler
                        // has just emptied the text; combo editors are skipped so their options
                        // stay in control.
                        valueEditor.Value = e.Text;
                    }

                    // Get the cursor in the edit text box.
                    var textBox = valuePresenter.Editor.VisualDescendants<System.Windows.Controls.TextBox>().FirstOrDefault();
                    // Focusing the inner text box lets further keystrokes go into the editor
                    // rather than back through this handler.
                    textBox?.Focus();
                }
            }
        }

        protected override void OnSelectedItemsChanged(SelectedItemsChangedEventArgs e)
        {
            base.OnSelectedItemsChanged(e);

            if (ExcelFeaturesEnabled)
            {
                // Marks that the selection changed while the mouse was held, turning the press
                // into a selection gesture.
                if (_mouseSelectionAction == false)
                {
                    _mouseSelectionAction = true;
                }
            }
        }

        private static void OnExcelFeaturesEnabledChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = dependencyObject as ExcelLikeDataGrid;

            // With no field settings, or when the object is not this grid type, the change has no
            // effect.
            if (dataGrid?.FieldSettings == null)
            {
                return;
            }

            // Set on every change, to the same action whether the new value is true or false.
            dataGrid.FieldSettings.CellClickAction = CellClickAction.EnterEditModeIfAllowed;
        }

        /// <summary>
        /// Commits any open edit, then moves one cell in the given direction; returns false only
        /// when no cell is active, and true otherwise, even if the move fails.
        /// </summary>
        private bool EditNextCell(PanelNavigationDirection direction, bool isShift)
        {
            if (ActiveCell == null)
            {
                return false;
            }

            // If user has input an empty string, set its value to null.
            if (ActiveCell.IsInEditMode)
            {
                var textEditor = _activeCellEditor as XamTextEditor;
                // An emptied text editor stores null rather than an empty string before the edit
                // is accepted.
                if (textEditor != null && string.IsNullOrEmpty(textEditor.Text))
                {
                    ActiveCell.Value = null;
                }

                ExecuteCommand(DataPresenterCommands.EndEditModeAndAcceptChanges);
            }

            switch (direction)
            {
                case PanelNavigationDirection.Next:
                    ExecuteCommand(DataPresenterCommands.CellNextByTab);
                    break;
                case PanelNavigationDirection.Previous:
                    ExecuteCommand(DataPresenterCommands.CellPreviousByTab);
                    break;
                case PanelNavigationDirection.Left:
                    ExecuteCommand(DataPresenterCommands.CellPrevious);
                    break;
                case PanelNavigationDirection.Right:
                    ExecuteCommand(DataPresenterCommands.CellNext);
                    break;
                case PanelNavigationDirection.Below:
                    // On the add record the pending row is committed first, so moving down leaves
                    // a saved record instead of an uncommitted one.
                    if (((DataRecord)ActiveRecord).IsAddRecord)
                    {
                        ExecuteCommand(DataPresenterCommands.CommitChangesToActiveRecord);
                        ExecuteCommand(DataPresenterCommands.CellBelow);
                    }
                    else
                    {
                        ExecuteCommand(DataPresenterCommands.CellBelow);
                    }

                    break;
                case PanelNavigationDirection.Above:
                    if (isShift)
                    {
                        ExecuteCommand(DataPresenterCommands.CellAbove);
                        // After moving up by Shift+Enter, every selected cell is deselected,
                        // leaving only the new active cell.
                        foreach (var cell in SelectedItems.Cells)
                        {
                            cell.IsSelected = false;
                        }
                    }
                    else
                    {
                        ExecuteCommand(DataPresenterCommands.CellAbove);
                    }

                    break;
            }

            return true;
        }

        /// <summary>
        /// Maps a presenter to its cell through the record in its data context; returns null when
        /// the presenter is null, its context is not a DataRecord, or no cell of that record has
        /// the presenter's field.
        /// </summary>
        private Cell GetCellFromCellValuePresenter(CellValuePresenter cellValuePresenter)
        {
            Cell cell = null;

            var record = cellValuePresenter?.DataContext as DataRecord;
                
            if (record != null)
            {
                foreach (var c in record.Cells)
                {
                    if (c.Field.Equals(cellValuePresenter.Field))
                    {
                        cell = c;
                        break;
                    }
                }
            }

            return cell;
        }

        /// <summary>
        /// True when the cell is covered by any selection form: the cell itself, its whole field
        /// (column) or its whole record (row).
        /// </summary>
        private bool IsSelected(Cell cell)
        {
            if (SelectedItems.Cells.Contains(cell))
            {
                return true;
            }

            if (SelectedItems.Fields.Contains(cell.Field))
            {
                return true;
            }

            if (SelectedItems.Records.Contains(cell.Record))
            {
                return true;
            }

            return false;
        }
    }
}
