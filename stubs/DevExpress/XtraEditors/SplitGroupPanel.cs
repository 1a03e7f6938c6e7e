// Stands in for DevExpress.XtraEditors.SplitGroupPanel (DevExpress, commercial): one side of a
// SplitContainerControl, a WinForms panel whose MinSize limits the splitter.
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public class SplitGroupPanel : Panel
    {
        private readonly SplitContainerControl _owner;
        private int _minSize;

        public SplitGroupPanel(SplitContainerControl owner)
        {
            _owner = owner;
        }

        public int MinSize
        {
            get { return _minSize; }
            set
            {
                _minSize = value;
                _owner.ApplyMinSize(this, value);
            }
        }

        /// <summary>
        /// Each style but NoBorder draws one line and reads back as Simple, unlike DevExpress.
        /// </summary>
        public new BorderStyles BorderStyle
        {
            get { return base.BorderStyle == System.Windows.Forms.BorderStyle.None ? BorderStyles.NoBorder : BorderStyles.Simple; }
            set { base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
        }
    }
}
