namespace ThermoFisher.Xcalibur.Sequence.ViewModels
{
    public class SequenceEditorViewModel
    {
        public string UserLabel1 { get; set; }

        public string UserLabel2 { get; set; }

        public string UserLabel3 { get; set; }

        public string UserLabel4 { get; set; }

        public string UserLabel5 { get; set; }
    }
}
