/*
 * The constructor loads the view's content from its XAML through InitializeComponent.
 */
namespace ThermoFisher.Xcalibur.Sequence.EditorControl
{
    public partial class SequenceEditorView
    {
        public SequenceEditorView()
        {
            InitializeComponent();
        }
    }
}
