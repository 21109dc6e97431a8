/*
 * Keeps a bindable ActiveCell property in step with a XamDataGrid: each time the grid raises
 * CellActivating, the cell from the event args is written to ActiveCell, and the two-way default
 * binding pushes it straight back to the bound source.
 */
using System.Windows;
using System.Windows.Interactivity;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;

namespace ThermoFisher.Xcalibur.Sequence.EditorControl
{
    internal class CellActivatingBehavior : Behavior<XamDataGrid>
    {

        #region DependencyProperties

        /// <summary>
        /// Binds two-way by default and updates the source on every change, so a plain XAML binding
        /// carries the grid's cell to the view model.
        /// </summary>
        public static readonly DependencyProperty ActiveCellProperty =
            DependencyProperty.Register("ActiveCell", typeof (Cell), typeof (CellActivatingBehavior), new FrameworkPropertyMetadata{BindsTwoWayByDefault = true, DefaultUpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged});

        #endregion

        #region Properties

        public Cell ActiveCell
        {
            get { return GetValue(ActiveCellProperty) as Cell; }
            set { SetValue(ActiveCellProperty, value); }
        }

        #endregion

        #region Overrides

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.CellActivating += OnCellActivating;
        }

        protected override void OnDetaching()
        {
            // Removing the handler drops the grid's reference to this behavior once it is
            // detached.
            AssociatedObject.CellActivating -= OnCellActivating;
            base.OnDetaching();
        }

        #endregion

        #region Event Handlers

        private void OnCellActivating(object sender, CellActivatingEventArgs cellActivatingEventArgs)
        {
            if (sender is XamDataGrid)
            {
                ActiveCell = cellActivatingEventArgs.Cell;
            }
        }
        #endregion
    }
}
