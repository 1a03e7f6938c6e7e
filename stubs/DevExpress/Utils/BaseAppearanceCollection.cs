// Stands in for DevExpress.Utils.BaseAppearanceCollection (DevExpress, commercial): the
// appearances of a tree list's or grid view's elements.
namespace DevExpress.Utils
{
    public class BaseAppearanceCollection
    {
        private readonly AppearanceObject _focusedCell = new AppearanceObject();

        public AppearanceObject FocusedCell
        {
            get { return _focusedCell; }
        }
    }
}
