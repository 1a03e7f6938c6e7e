// Stands in for DevExpress.XtraEditors.Controls.EditorButton (DevExpress, commercial): a button shown
// inside an editor; ButtonEdit shows each as a small WinForms button at its right edge.
namespace DevExpress.XtraEditors.Controls
{
    public class EditorButton
    {
        public EditorButton()
            : this(ButtonPredefines.Ellipsis)
        {
        }

        public EditorButton(ButtonPredefines kind)
        {
            Kind = kind;
        }

        public ButtonPredefines Kind { get; set; }
    }
}
