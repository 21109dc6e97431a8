// Plain stand-in for the commercial data grid library (Infragistics XamDataGrid and its editors),
// which no package registry reachable here serves. It is no grid: it renders, navigates and edits
// nothing. It holds the types and members that this library calls, holds what it is given, and
// does just enough for the library's code to run through it: activation and selection events,
// one presenter per cell, commands sent through WPF's command routing, and one record per item of
// DataSource.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;

[assembly: XmlnsDefinition("http://infragistics.com/DataPresenter", "Infragistics.Windows.DataPresenter")]

namespace Infragistics.Windows.DataPresenter
{
    public enum CellClickAction
    {
        EnterEditModeIfAllowed
    }

    public enum CellContainerGenerationMode
    {
        PreserveAll
    }

    public enum PanelNavigationDirection
    {
        Next,
        Previous,
        Left,
        Right,
        Above,
        Below
    }

    public class XamDataGrid : Control
    {
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register(nameof(DataSource), typeof(IEnumerable), typeof(XamDataGrid), new FrameworkPropertyMetadata(null, OnDataSourceChanged));

        /// <summary>
        /// Held in a dependency property, so that bindings on the layouts and their fields see the
        /// grid's DataContext.
        /// </summary>
        public static readonly DependencyProperty FieldLayoutsProperty =
            DependencyProperty.Register(nameof(FieldLayouts), typeof(FreezableCollection<FieldLayout>), typeof(XamDataGrid));

        private Cell _activeCell;

        public XamDataGrid()
        {
            SetValue(FieldLayoutsProperty, new FreezableCollection<FieldLayout>());
        }

        public event EventHandler<CellActivatingEventArgs> CellActivating;

        public event EventHandler<SelectedItemsChangedEventArgs> SelectedItemsChanged;

        public Cell ActiveCell
        {
            get => _activeCell;
            set
            {
                CellActivating?.Invoke(this, new CellActivatingEventArgs(value));
                _activeCell = value;
                OnCellActivated(new CellActivatedEventArgs());
            }
        }

        public Record ActiveRecord => ActiveCell?.Record;

        public CellContainerGenerationMode CellContainerGenerationMode { get; set; }

        public IEnumerable DataSource
        {
            get => (IEnumerable)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public FreezableCollection<FieldLayout> FieldLayouts => (FreezableCollection<FieldLayout>)GetValue(FieldLayoutsProperty);

        public FieldSettings FieldSettings { get; } = new FieldSettings();

        public List<Record> Records { get; } = new List<Record>();

        public GridSelection SelectedItems { get; } = new GridSelection();

        /// <summary>
        /// The real grid carries out its navigation and edit commands itself; in this stub the
        /// command does something only if a CommandBinding on this grid or an element above it
        /// handles it.
        /// </summary>
        public void ExecuteCommand(RoutedCommand command)
        {
            command.Execute(null, this);
        }

        protected virtual void OnCellActivated(CellActivatedEventArgs args)
        {
        }

        /// <summary>
        /// These edit-mode methods have empty bodies and are never called in this stub; the real
        /// grid calls them as editing starts and ends and raises the matching events from them.
        /// </summary>
        protected virtual void OnEditModeEnded(EditModeEndedEventArgs args)
        {
        }

        protected virtual void OnEditModeStarted(EditModeStartedEventArgs args)
        {
        }

        protected virtual void OnEditModeStarting(EditModeStartingEventArgs args)
        {
        }

        protected virtual void OnSelectedItemsChanged(SelectedItemsChangedEventArgs e)
        {
            SelectedItemsChanged?.Invoke(this, e);
        }

        private static void OnDataSourceChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var grid = (XamDataGrid)dependencyObject;
            var fields = grid.FieldLayouts.SelectMany(l => l.Fields).ToList();
            var index = 0;

            grid.Records.Clear();
            foreach (var item in (IEnumerable)e.NewValue ?? Enumerable.Empty<object>())
            {
                grid.Records.Add(new DataRecord(index++, item, fields));
            }
        }
    }

    public class GridSelection
    {
        public List<Cell> Cells { get; } = new List<Cell>();

        public List<Field> Fields { get; } = new List<Field>();

        public List<Record> Records { get; } = new List<Record>();
    }

    public class FieldLayout : Freezable
    {
        public static readonly DependencyProperty FieldsProperty =
            DependencyProperty.Register(nameof(Fields), typeof(FreezableCollection<Field>), typeof(FieldLayout));

        public FieldLayout()
        {
            SetValue(FieldsProperty, new FreezableCollection<Field>());
        }

        public FreezableCollection<Field> Fields => (FreezableCollection<Field>)GetValue(FieldsProperty);

        protected override Freezable CreateInstanceCore()
        {
            return new FieldLayout();
        }
    }

    public class Field : Freezable
    {
        public static readonly DependencyProperty VisibilityProperty =
            DependencyProperty.Register(nameof(Visibility), typeof(Visibility), typeof(Field), new PropertyMetadata(Visibility.Visible));

        public string Label { get; set; }

        public string Name { get; set; }

        public FieldSettings Settings { get; set; }

        public Visibility Visibility
        {
            get => (Visibility)GetValue(VisibilityProperty);
            set => SetValue(VisibilityProperty, value);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new Field();
        }
    }

    public class FieldSettings
    {
        public CellClickAction CellClickAction { get; set; }

        public Style EditorStyle { get; set; }
    }

    public class Record
    {
        protected Record(int index)
        {
            Index = index;
        }

        public int Index { get; }
    }

    public class DataRecord : Record
    {
        public DataRecord(int index, object dataItem, IEnumerable<Field> fields)
            : base(index)
        {
            DataItem = dataItem;
            Cells = fields.Select(f => new Cell(this, f)).ToList();
        }

        public List<Cell> Cells { get; }

        public object DataItem { get; }

        public bool IsAddRecord { get; set; }
    }

    public class Cell
    {
        public Cell(DataRecord record, Field field)
        {
            Record = record;
            Field = field;
        }

        public Field Field { get; }

        public bool IsInEditMode { get; set; }

        public bool IsSelected { get; set; }

        public DataRecord Record { get; }

        public object Value { get; set; }

        internal CellValuePresenter Presenter { get; set; }

        public void EndEditMode()
        {
            IsInEditMode = false;
        }
    }

    public class UnboundCell : Cell
    {
        public UnboundCell(DataRecord record, Field field)
            : base(record, field)
        {
        }
    }

    public class CellValuePresenter : Control
    {
        public ValueEditor Editor { get; set; }

        public Field Field { get; set; }

        /// <summary>
        /// Each cell has one presenter, made on first use, whose DataContext is the cell's record.
        /// </summary>
        public static CellValuePresenter FromCell(Cell cell)
        {
            // The real method gives null for a cell that currently has no presenter; in this stub,
            // a presenter is made whenever the cell has none.
            if (cell.Presenter == null)
            {
                cell.Presenter = new CellValuePresenter { DataContext = cell.Record, Field = cell.Field };
            }

            return cell.Presenter;
        }
    }

    public class LabelPresenter : ContentControl
    {
        public Field Field { get; set; }
    }

    public static class DataPresenterCommands
    {
        public static readonly RoutedCommand CellAbove = Command(nameof(CellAbove));
        public static readonly RoutedCommand CellBelow = Command(nameof(CellBelow));
        public static readonly RoutedCommand CellFirstOverall = Command(nameof(CellFirstOverall));
        public static readonly RoutedCommand CellNext = Command(nameof(CellNext));
        public static readonly RoutedCommand CellNextByTab = Command(nameof(CellNextByTab));
        public static readonly RoutedCommand CellPrevious = Command(nameof(CellPrevious));
        public static readonly RoutedCommand CellPreviousByTab = Command(nameof(CellPreviousByTab));
        public static readonly RoutedCommand ClearAllSelected = Command(nameof(ClearAllSelected));
        public static readonly RoutedCommand CommitChangesToActiveRecord = Command(nameof(CommitChangesToActiveRecord));
        public static readonly RoutedCommand DiscardChangesToActiveRecord = Command(nameof(DiscardChangesToActiveRecord));
        public static readonly RoutedCommand EndEditModeAndAcceptChanges = Command(nameof(EndEditModeAndAcceptChanges));
        public static readonly RoutedCommand StartEditMode = Command(nameof(StartEditMode));

        private static RoutedCommand Command(string name)
        {
            return new RoutedCommand(name, typeof(XamDataGrid));
        }
    }
}

namespace Infragistics.Windows.DataPresenter.Events
{
    public enum EditModeEndingReason
    {
        Canceled,
        Committed,
        RecordDataDirty
    }

    public class CellActivatingEventArgs : EventArgs
    {
        public CellActivatingEventArgs(Cell cell)
        {
            Cell = cell;
        }

        public Cell Cell { get; }
    }

    public class CellActivatedEventArgs : EventArgs
    {
    }

    public class EditModeStartingEventArgs : EventArgs
    {
        public bool Cancel { get; set; }

        public ValueEditor Editor { get; set; }
    }

    public class EditModeStartedEventArgs : EventArgs
    {
        public ValueEditor Editor { get; set; }
    }

    public class EditModeEndedEventArgs : EventArgs
    {
        public EditModeEndingReason Reason { get; set; }
    }

    public class SelectedItemsChangedEventArgs : EventArgs
    {
        public bool Handled { get; set; }

        public Type Type { get; set; }
    }
}

namespace Infragistics.Windows.Editors
{
    public abstract class ValueEditor : Control
    {
        public string Text { get; set; }

        public object Value { get; set; }
    }

    public class XamTextEditor : ValueEditor
    {
        public int SelectionLength { get; set; }

        public int SelectionStart { get; set; }

        public int TextLength => Text?.Length ?? 0;
    }

    public class XamNumericEditor : ValueEditor
    {
        public int SelectionLength { get; set; }
    }

    public class XamComboEditor : ValueEditor
    {
        public bool IsDropDownOpen { get; set; }
    }
}
