/*
 * Base UserControl for wizard pages: Init shows the page's NavigationName in the shared wizard's
 * description and enables Back and Next, and subclasses may override CollectSettings.
 */
using System.Windows.Forms;

namespace UI.Controls
{
    public abstract class WizardPageAbstract : UserControl
    {
        protected IWizardControl _wizard;

        public abstract string NavigationName { get; }

        public virtual void Init()
        {
            _wizard.Description.Text = NavigationName;
            _wizard.Description.Visible = true;

            _wizard.Back.Enabled = true;
            _wizard.Next.Enabled = true;
        }

        public virtual void CollectSettings()
        {
        }

        /// <summary>
        /// Leaves _wizard null, so Init throws unless a subclass assigns it first.
        /// </summary>
        public WizardPageAbstract()
        {
        }

        public WizardPageAbstract(IWizardControl control)
        {
            _wizard = control;
        }
    }
}
