/*
 * Vertical ScrollBar variant that passes true to the base constructor and by default is the system
 * scroll bar width and 80 pixels high.
 */
using System.Drawing;
using System.Windows.Forms;

using MindFusion.WinForms;

namespace Descriptors
{
    internal class VerticalScrollBar : MindFusion.WinForms.Controls.ScrollBar
    {
        public VerticalScrollBar()
            : base(true)
        {
        }

        protected override System.Drawing.Size DefaultSize
        {
            get { return new Size(SystemInformation.VerticalScrollBarWidth, 80); }
        }
    }
}
