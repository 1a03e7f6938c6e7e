// Stands in for DevExpress.XtraEditors.LabelControl (DevExpress, commercial): a WinForms label that
// grows with its text (Vertical: keeps its width and wraps) and takes its colours from Appearance.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    public class LabelControl : Label
    {
        private readonly AppearanceObject _appearance = new AppearanceObject();
        private LabelAutoSizeMode _autoSizeMode = LabelAutoSizeMode.Default;

        public LabelControl()
        {
            AutoSize = true;
        }

        public AppearanceObject Appearance
        {
            get { return _appearance; }
        }

        public LabelAutoSizeMode AutoSizeMode
        {
            get { return _autoSizeMode; }
            set
            {
                _autoSizeMode = value;
                AutoSize = value == LabelAutoSizeMode.Default || value == LabelAutoSizeMode.Horizontal;
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (!_appearance.ForeColor.IsEmpty)
            {
                ForeColor = _appearance.ForeColor;
            }
            if (!_appearance.BackColor.IsEmpty)
            {
                BackColor = _appearance.BackColor;
            }
        }

        /// <summary>Draws the text from the top even where the label is lower than a line (the WinForms label drops such a line).</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, Enabled ? ForeColor : SystemColors.GrayText, TextFormatFlags.WordBreak);
        }
    }
}
