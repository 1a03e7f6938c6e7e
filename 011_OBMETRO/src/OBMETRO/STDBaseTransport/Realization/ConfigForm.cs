using System.Windows.Forms;

namespace OBMETRO.STDBaseTransport.Realization
{
    /// <summary>
    /// Settings window of the STDBase transport. The transport keeps no settings of its own: its
    /// work folder comes with each exchange (SetWorkDirectory), so the window holds no fields.
    /// </summary>
    public class ConfigForm : Form
    {
    }
}
