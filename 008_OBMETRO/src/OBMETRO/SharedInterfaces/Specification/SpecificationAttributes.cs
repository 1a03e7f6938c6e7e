/*
 * Declares three attributes for properties and fields: two carry no data and serve only as markers
 * read through reflection, while CustomUIAttr also stores a name.
 */
using System;

namespace OBMETRO.SharedInterfaces.Specification
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class UsedInMTInstall : System.Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class NonSettingProperty : System.Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class CustomUIAttr : System.Attribute
    {
        /// <summary>
        /// Stays empty when the parameterless constructor is used.
        /// </summary>
        private string _name = string.Empty;
        public CustomUIAttr()
        { }
        public CustomUIAttr(string Name)
        {
            _name = Name;
        }
        public string Name
        {
            get { return _name; }
        }
    }
}
