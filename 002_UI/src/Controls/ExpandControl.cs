/*
 * A SplitContainer subclass whose layout is set by its designer code.
 */
using System.Windows.Forms;

namespace UI.Controls
{
    public partial class ExpandControl : SplitContainer
    {
        public ExpandControl()
        {
            InitializeComponent();
        }
    }
}
