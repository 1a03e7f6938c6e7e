// Stands in for DevExpress.Utils.AppearanceObject (DevExpress, commercial): the colours of one
// element of a control; the control applies them.
using System.Drawing;

namespace DevExpress.Utils
{
    public class AppearanceObject
    {
        public Color BackColor { get; set; }

        public Color ForeColor { get; set; }
    }
}
