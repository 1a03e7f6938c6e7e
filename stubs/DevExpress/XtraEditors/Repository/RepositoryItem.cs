// Stands in for DevExpress.XtraEditors.Repository.RepositoryItem (DevExpress, commercial): the
// settings of an editor; it also raises the editor's EditValueChanged, before the editor's own event.
using System;
using System.ComponentModel;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : ISupportInitialize
    {
        public event EventHandler EditValueChanged;

        internal void RaiseEditValueChanged(object editor, EventArgs e)
        {
            if (EditValueChanged != null)
            {
                EditValueChanged(editor, e);
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
