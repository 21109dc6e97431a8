namespace ThermoFisher.Xcalibur.Sequence.ViewModels
{
    /// <summary>
    /// One row of the sequence, with the values that the user-label columns show.
    /// </summary>
    public class SequenceRow
    {
        public string UserLabel1 { get; set; }

        public string UserLabel2 { get; set; }

        public string UserLabel3 { get; set; }

        public string UserLabel4 { get; set; }

        public string UserLabel5 { get; set; }
    }
}
