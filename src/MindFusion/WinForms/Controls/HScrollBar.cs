/*
 * Horizontal ScrollBar variant that passes false to the base constructor and by default is 80
 * pixels wide and the system scroll bar height.
 */
using System.Drawing;
using System.Windows.Forms;

using MindFusion.WinForms;

namespace MindFusion.WinForms.Controls
{
    public class HScrollBar : ScrollBar
    {
        public HScrollBar()
            : base(false)
        {
        }

        protected override System.Drawing.Size DefaultSize
        {
            get { return new Size(80, SystemInformation.HorizontalScrollBarHeight); }
        }
    }
}
