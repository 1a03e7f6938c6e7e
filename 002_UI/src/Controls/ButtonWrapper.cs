/*
 * Presents a WinForms Button through a narrower surface: Text, Enabled, Visible and Focus all
 * forward directly to the wrapped control.
 */
using System.Windows.Forms;

namespace UI.Controls
{
    public class ButtonWrapper
    {
        Button _btn;

        public ButtonWrapper(Button btn)
        {
            // A null button is stored as is, so the first member access throws.
            _btn = btn;
        }

        public string Text
        {
            get { return _btn.Text; }
            set { _btn.Text = value; }
        }

        public bool Enabled
        {
            get { return _btn.Enabled; }
            set { _btn.Enabled = value; }
        }

        public bool Visible
        {
            get { return _btn.Visible; }
            set { _btn.Visible = value; }
        }

        public void Focus()
        {
            _btn.Focus();
        }
    }
}
