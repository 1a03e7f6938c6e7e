// Stands in for DevExpress.XtraEditors.ButtonEdit (DevExpress, commercial): a TextEdit showing each of
// its Properties.Buttons as a small WinForms button at its right edge; a click raises ButtonClick.
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class ButtonEdit : TextEdit
    {
        public event ButtonPressedEventHandler ButtonClick;

        public new RepositoryItemButtonEdit Properties
        {
            get { return (RepositoryItemButtonEdit)base.Properties; }
        }

        protected override RepositoryItemTextEdit CreateRepositoryItem()
        {
            return new RepositoryItemButtonEdit();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Buttons added after the handle exists never show in this stub, unlike DevExpress.
            if (Controls.Count > 0)
            {
                return;
            }
            foreach (EditorButton editorButton in Properties.Buttons)
            {
                EditorButton pressed = editorButton;
                // Each button shows "..." whatever its Kind, unlike the per-kind glyphs DevExpress
                // draws.
                Button button = new Button { Text = "...", Width = 22, Dock = DockStyle.Right, Cursor = Cursors.Default };
                button.Click += (sender, args) => OnButtonClick(new ButtonPressedEventArgs(pressed));
                Controls.Add(button);
            }
        }

        protected virtual void OnButtonClick(ButtonPressedEventArgs e)
        {
            if (ButtonClick != null)
            {
                ButtonClick(this, e);
            }
        }
    }
}
