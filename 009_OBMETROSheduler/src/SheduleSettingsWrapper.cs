/*
 * Wraps a settings object for property display under a plugin name and gives properties marked
 * with CustomUIAttr a custom editor.
 */
using System.ComponentModel;
using System.Drawing.Design;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;

namespace OBMETRO.Sheduler
{
    public class SheduleSettingsWrapper: SettingsWrapper
    {
        public SheduleSettingsWrapper(object obj, string pluginName) : base(obj, pluginName)
        {
        }

        protected override void AddWrappedProperty(PropertyDescriptor pd)
        {
            // A property carrying an attribute equal to CustomUIAttr gets WhiteDistributorEditor
            // as its UITypeEditor through ExtPropDesc. Other properties pass unchanged, and both
            // kinds are stored as MyPropDesc.
            if (pd.Attributes.Contains(new CustomUIAttr()))
            {
                ExtPropDesc ePd = new ExtPropDesc(pd);
                ePd.AddAttribute(new EditorAttribute(typeof (WhiteDistributorEditor), typeof (UITypeEditor)));
                _propsCollection.Add(new MyPropDesc(ePd, _pluginName));
            }
            else
                _propsCollection.Add(new MyPropDesc(pd, _pluginName));
        }
    }
}
