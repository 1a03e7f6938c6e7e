using System.Drawing;
using System.Resources;

namespace UI.Properties
{
    /// <summary>
    /// Typed access to Resources.resx: the marks of the navigation panel.
    /// </summary>
    internal class Resources
    {
        private static readonly ResourceManager _resourceManager = new ResourceManager("UI.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// Mark of the current step.
        /// </summary>
        internal static Bitmap arrow
        {
            get { return (Bitmap)_resourceManager.GetObject("arrow"); }
        }

        /// <summary>
        /// Mark of a passed step.
        /// </summary>
        internal static Bitmap yes
        {
            get { return (Bitmap)_resourceManager.GetObject("yes"); }
        }
    }
}
