using System.Windows.Forms;

namespace UI
{
    public static class FolderBrowserLauncher
    {
        /// <summary>
        /// Shows the folder dialog modal to the page's window.
        /// </summary>
        public static DialogResult ShowFolderBrowser(FolderBrowserDialog dialog, IWin32Window owner)
        {
            return dialog.ShowDialog(owner);
        }
    }
}
