// Stands in for DevExpress.XtraEditors.Controls.RadioGroupItemCollection (DevExpress, commercial):
// the choices of a RadioGroup; every change is passed to the group, which redraws its buttons.
using System;
using System.Collections.ObjectModel;

namespace DevExpress.XtraEditors.Controls
{
    public class RadioGroupItemCollection : Collection<RadioGroupItem>
    {
        internal event EventHandler Changed;

        public void AddRange(RadioGroupItem[] items)
        {
            foreach (RadioGroupItem item in items)
            {
                Add(item);
            }
        }

        public int GetItemIndexByValue(object value)
        {
            for (int i = 0; i < Count; i++)
            {
                if (Equals(this[i].Value, value))
                {
                    return i;
                }
            }
            return -1;
        }

        internal void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }

        protected override void InsertItem(int index, RadioGroupItem item)
        {
            item.Owner = this;
            base.InsertItem(index, item);
            OnChanged();
        }

        protected override void SetItem(int index, RadioGroupItem item)
        {
            item.Owner = this;
            base.SetItem(index, item);
            OnChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            OnChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            OnChanged();
        }
    }
}
