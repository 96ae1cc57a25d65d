using System.Windows.Forms;

namespace FTM.Shared.WinForms
{
    /// <summary>
    /// Draws the notes toolbar flat, without the professional renderer's bottom border.
    /// </summary>
    public class NotesToolStripRenderer : ToolStripProfessionalRenderer
    {
        public NotesToolStripRenderer(ProfessionalColorTable colorTable)
            : base(colorTable)
        {
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
        }
    }

    /// <summary>
    /// The colours of toolbars at the bottom views, taken from the display colour settings.
    /// </summary>
    public class BottomViewProfessionalColorTable : ProfessionalColorTable
    {
        public override System.Drawing.Color ToolStripGradientBegin => Settings.Default.ControlLightColor;

        public override System.Drawing.Color ToolStripGradientMiddle => Settings.Default.ControlColor;

        public override System.Drawing.Color ToolStripGradientEnd => Settings.Default.ControlColor;

        public override System.Drawing.Color ToolStripBorder => Settings.Default.ControlDarkColor;

        public override System.Drawing.Color ButtonSelectedBorder => Settings.Default.ControlDarkColor;

        public override System.Drawing.Color ButtonCheckedHighlight => Settings.Default.ControlColor;
    }
}
