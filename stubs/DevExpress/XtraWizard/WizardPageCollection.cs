// Stands in for DevExpress.XtraWizard.WizardPageCollection (DevExpress, commercial): the pages of a
// WizardControl in the order Next walks them.
using System.Collections.ObjectModel;

namespace DevExpress.XtraWizard
{
    public class WizardPageCollection : Collection<BaseWizardPage>
    {
        private readonly WizardControl _owner;

        public WizardPageCollection(WizardControl owner)
        {
            _owner = owner;
        }

        public void AddRange(BaseWizardPage[] pages)
        {
            foreach (BaseWizardPage page in pages)
            {
                Add(page);
            }
        }

        protected override void InsertItem(int index, BaseWizardPage item)
        {
            base.InsertItem(index, item);
            _owner.OnPageAdded(item);
        }
    }
}
