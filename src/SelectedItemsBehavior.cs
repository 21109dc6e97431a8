/*
 * Turns the XamDataGrid's selection into three bindable values: the selected data items, the
 * selected field names, and whether whole records are being selected. Each SelectedItemsChanged
 * event is routed by the selected item type to the cell, field or record handler, and each handler
 * sets IsSelectingRecord and replaces SelectedItems. With only Ctrl held, a record selection
 * clears the grid's cell and record selections instead. Any other selection made with Ctrl is
 * first checked to form one contiguous block of rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using ThermoFisher.Xcalibur.Framework.Extensions;

namespace ThermoFisher.Xcalibur.Sequence.EditorControl
{
    public class SelectedItemsBehavior : Behavior<XamDataGrid>
    {

        #region DependencyProperties

        /// <summary>
        /// All three properties bind two-way and update their source on each change, so the view
        /// model gets every new selection without extra binding settings.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register("SelectedItems", typeof (IList), typeof (SelectedItemsBehavior), new FrameworkPropertyMetadata{BindsTwoWayByDefault = true, DefaultUpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged});

        public static readonly DependencyProperty SelectedFieldsProperty =
            DependencyProperty.Register("SelectedFields", typeof (IList), typeof (SelectedItemsBehavior), new FrameworkPropertyMetadata{BindsTwoWayByDefault = true, DefaultUpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged});

        public static readonly DependencyProperty IsSelectingRecordProperty =
            DependencyProperty.Register("IsSelectingRecord", typeof(bool), typeof(SelectedItemsBehavior), new FrameworkPropertyMetadata{BindsTwoWayByDefault = true, DefaultUpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged});

        #endregion

        #region Properties

        public IList SelectedItems
        {
            get { return GetValue(SelectedItemsProperty) as IList; }
            set { SetValue(SelectedItemsProperty, value); }
        }

        public bool IsSelectingRecord
        {
            get { return (bool)GetValue(IsSelectingRecordProperty); }
            set { SetValue(IsSelectingRecordProperty, value); }
        }

        public IList SelectedFields
        {
            get { return GetValue(SelectedFieldsProperty) as IList; }
            set { SetValue(SelectedFieldsProperty, value); }
        }



        #endregion

        #region Overrides

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectedItemsChanged += OnSelectedItemsChanged;
        }

        [ExcludeFromCodeCoverage]
        private void OnSelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
        {
            var dataGrid = (XamDataGrid)sender;

            // Equality means Ctrl alone; Ctrl with Shift or another modifier skips this branch.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                // A Ctrl click on a record clears the cell and record selections and marks the
                // event handled, so no handler below runs.
                if (e.Type == typeof(DataRecord))
                {
                    ClearAllSelected(dataGrid);
                    e.Handled = true;
                    return;
                }
                // Runs for any non-record type, after which execution falls through to the
                // dispatch below on a selection that may now be cleared.
                CheckSelectedCells(dataGrid);
            }

            if (e.Type == typeof(DataRecord))
            {
                HandleSelectedRecords(dataGrid);
            }
            else if (e.Type == typeof(Cell) || e.Type == typeof(UnboundCell))
            {
                HandleSelectedCells(dataGrid);
            }
            else if (e.Type.IsSubclassOf(typeof(Field)) || e.Type == typeof(Field))
            {
                // Reached for Field itself and for any subclass of it.
                HandleSelectedFields(dataGrid);
            }
        }

        [ExcludeFromCodeCoverage]
        protected override void OnDetaching()
        {
            AssociatedObject.SelectedItemsChanged -= OnSelectedItemsChanged;
            base.OnDetaching();
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Groups selected cells by field, lists the field names in group order, and takes the rows
        /// from the field with the fewest cells, the first such group on a tie. For example, field
        /// A on records 2, 3, 4 and field B on records 3, 4 give counts 3 and 2, so SelectedItems
        /// becomes the data items of records 3 and 4 in index order.
        /// </summary>
        protected void HandleSelectedCells(XamDataGrid dataGrid)
        {
            IsSelectingRecord = false;
            var groupedCells = dataGrid.SelectedItems.Cells
                .Cast<Cell>()
                .GroupBy(c => c.Field)
                .ToList();

            SelectedFields = new List<string>();
            foreach (var g in groupedCells)
            {
                SelectedFields.Add(g.Key.Name);
            }

            var fieldGroups = groupedCells.Select(g =>
                            new
                            {
                                field = g.Key,
                                cnt = g.Count(),
                                cells = g.GetEnumerator()
                            }).ToList();

            if (fieldGroups.Count > 0)
            {
                int min = fieldGroups.Min(g => g.cnt);
                SelectedItems = fieldGroups.First(g => g.cnt == min).cells.ToEnumerable().OrderBy(c => c.Record.Index).Select(c => c.Record.DataItem).ToList();
            }
            else
            {
                // No selected cells gives an empty list, not null.
                SelectedItems = new List<object>();
            }
        }

        /// <summary>
        /// Selecting columns selects every row: SelectedItems holds the data item of each record in
        /// dataGrid.Records.
        /// </summary>
        protected void HandleSelectedFields(XamDataGrid dataGrid)
        {
            IsSelectingRecord = false;
            SelectedFields = dataGrid.SelectedItems.Fields
                .Cast<Field>()
                .Select(f => f.Name)
                .ToList();
            SelectedItems = dataGrid.Records
                .Cast<DataRecord>()
                .Select(r => r.DataItem)
                .ToList();
        }

        /// <summary>
        /// Publishes the selected records' data items in ascending order without duplicates, and
        /// the field names of the first record's cells.
        /// </summary>
        protected void HandleSelectedRecords(XamDataGrid dataGrid)
        {
            IsSelectingRecord = true;
            var selectedItems = new List<object>();

            // With no selected records, SelectedFields keeps its previous value and SelectedItems
            // becomes empty.
            if (dataGrid.SelectedItems.Records.Count > 0)
            {
                var records = new List<Record>();

                foreach (var record in dataGrid.SelectedItems.Records)
                {
                    records.Add(record);
                }

                // Only the two ends are compared: a list whose first index is 7 and last is 4 is
                // reversed to run from 4 to 7.
                if (records[0].Index > records[records.Count - 1].Index)
                {
                    records.Reverse();
                }

                foreach (var record in records)
                {
                    var rec = record as DataRecord;
                    if (rec != null && !selectedItems.Contains(rec.DataItem))
                    {
                        selectedItems.Add(rec.DataItem);
                    }
                }

                var firstRecord = records.First() as DataRecord;
                // Null when the first record is not a DataRecord.
                SelectedFields = firstRecord?.Cells.Select(c => c.Field.Name).ToList();
            }

            SelectedItems = selectedItems;
        }

        #endregion

        /// <summary>
        /// Keeps a Ctrl cell selection only if every field's cells start on the same record and sit
        /// on consecutive record indexes; otherwise the grid's cells and records are cleared.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private void CheckSelectedCells(XamDataGrid dataGrid)
        {
            var groupedCells = dataGrid.SelectedItems.Cells
                .Cast<Cell>()
                .GroupBy(c => c.Field)
                .ToList();

            var recordIndex = -1;
            var groupNumber = 0;
            foreach (var g in groupedCells)
            {
                groupNumber++;
                var cellsByRecord = g.AsEnumerable().OrderBy(c=>c.Record.Index);

                // The first group sets the starting record that every later group must match; a
                // different start clears everything and ends the check.
                if (groupNumber == 1)
                {
                    recordIndex = cellsByRecord.First().Record.Index;
                }
                else if (recordIndex != cellsByRecord.First().Record.Index)
                {
                    ClearAllSelected(dataGrid);
                    return;
                }
                var previousRecordIndex = -1;
                var cnt = 0;
                foreach (var c in cellsByRecord)
                {
                    cnt++;
                    // Indexes 3, 4, 5 pass, but 3, 5 leave a gap at the second cell, which clears
                    // the selection and ends this field's scan; later fields are still visited.
                    if (cnt > 1 && previousRecordIndex + 1 != c.Record.Index)
                    {
                        ClearAllSelected(dataGrid);
                        break;
                    }
                    previousRecordIndex = c.Record.Index;
                }

                // Runs once for each field group, so whenever cells are selected any record
                // selection is dropped.
                dataGrid.SelectedItems.Records.Clear();
            }
        }

        protected void ClearAllSelected(XamDataGrid dataGrid)
        {
            dataGrid.SelectedItems.Cells.Clear();
            dataGrid.SelectedItems.Records.Clear();
        }
    }
}
