// Stands in for DevExpress.XtraEditors.SplitContainerControl (DevExpress, commercial): two panels
// side by side with a WinForms splitter between them; Panel1 is SplitterPosition wide and the
// panels' MinSize values become the splitter's limits.
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class SplitContainerControl : Panel, ISupportInitialize
    {
        private readonly Splitter _splitter = new Splitter { Dock = DockStyle.Left };

        public SplitContainerControl()
        {
            Panel1 = new SplitGroupPanel(this) { Dock = DockStyle.Left };
            Panel2 = new SplitGroupPanel(this) { Dock = DockStyle.Fill };
            // Docking runs from the last control added: Panel1, then the splitter, then Panel2 fills the rest.
            Controls.Add(Panel2);
            Controls.Add(_splitter);
            Controls.Add(Panel1);
        }

        public SplitGroupPanel Panel1 { get; private set; }

        public SplitGroupPanel Panel2 { get; private set; }

        public int SplitterPosition
        {
            get { return Panel1.Width; }
            set { Panel1.Width = value; }
        }

        internal void ApplyMinSize(SplitGroupPanel panel, int value)
        {
            if (panel == Panel1)
            {
                _splitter.MinSize = value;
            }
            else
            {
                _splitter.MinExtra = value;
            }
        }

        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout();
        }
    }
}
