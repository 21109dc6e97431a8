/*
 * Builds a sequence editor view whose data context holds three sample rows, five column captions
 * and the names of the columns to show, then puts the view in a window. A handler on the view's
 * grid copies each edited row's values into the window title. The handler is attached before Run,
 * because Run blocks until the window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Infragistics.Windows.DataPresenter;
using ThermoFisher.Xcalibur.Sequence.EditorControl;
using ThermoFisher.Xcalibur.Sequence.ViewModels;

namespace Example
{
    /// <summary>
    /// Shows the sequence editor view in a window, and the values of each edited row in its title.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// WPF needs a single-threaded apartment thread for its UI objects, and creating the Window
        /// throws without this attribute.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // The view model implements no change notification, so all of its values are set here,
            // before the view binds to them.
            var view = new SequenceEditorView
            {
                DataContext = new SequenceEditorViewModel
                {
                    Rows = new List<SequenceRow>
                    {
                        new SequenceRow { UserLabel1 = "Blank", UserLabel2 = "1", UserLabel3 = "A1", UserLabel4 = "None" },
                        new SequenceRow { UserLabel1 = "Sample", UserLabel2 = "2", UserLabel3 = "A2", UserLabel4 = "Dilute" },
                        new SequenceRow { UserLabel1 = "QC", UserLabel2 = "3", UserLabel3 = "A3", UserLabel4 = "None" }
                    },
                    UserLabel1 = "Type",
                    UserLabel2 = "Injection",
                    UserLabel3 = "Vial",
                    UserLabel4 = "Preparation",
                    UserLabel5 = "Comment",
                    VisibleColumnNames = new[] { "UserLabel1", "UserLabel2", "UserLabel3", "UserLabel4" }
                }
            };
            var window = new Window { Title = "Sequence", Content = view };

            view.SequenceGrid.EditRecordEnded += (sender, record) =>
            {
                // The record is cast to DataRecord and its DataItem to SequenceRow, so the cast
                // throws if the grid reports any other kind of record or item.
                var row = (SequenceRow)((DataRecord)record).DataItem;
                // UserLabel5 is never set on the sample rows, and string.Join writes null as empty
                // text; ending the edit on the first row gives the title "Blank | 1 | A1 | None |
                // ".
                window.Title = string.Join(" | ", row.UserLabel1, row.UserLabel2, row.UserLabel3, row.UserLabel4, row.UserLabel5);
            };

            // Run shows the window and returns only when the application shuts down, which by
            // default happens when the window closes.
            new Application().Run(window);
        }
    }
}
