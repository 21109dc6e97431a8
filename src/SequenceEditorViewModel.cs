/*
 * Holds settable state that the sequence editor view binds to: the rows, captions for five
 * user-label columns, the names of the columns to show, and the active field, selections and
 * record-selecting flag. It raises no change notifications, so a binding reads each value when it
 * is made and does not see later assignments.
 */
using System.Collections;
using System.Collections.Generic;

namespace ThermoFisher.Xcalibur.Sequence.ViewModels
{
    public class SequenceEditorViewModel
    {
        public string ActiveFieldName { get; set; }

        public bool IsSelectingRecord { get; set; }

        public IList<SequenceRow> Rows { get; set; }

        public IList SelectedFields { get; set; }

        public IList SelectedItems { get; set; }

        public string UserLabel1 { get; set; }

        public string UserLabel2 { get; set; }

        public string UserLabel3 { get; set; }

        public string UserLabel4 { get; set; }

        public string UserLabel5 { get; set; }

        public string[] VisibleColumnNames { get; set; }
    }
}
