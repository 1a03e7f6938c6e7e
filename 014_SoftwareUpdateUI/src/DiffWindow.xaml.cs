/*
 * Dialog that shows an XML comparison; the three-argument constructor builds the layout first,
 * then hands the difference and both names to DiffCntrl.
 */
using System.Windows;
using GarreNix;

namespace SoftwareUpdateUI
{
	/// <summary>
	/// Логика взаимодействия для DiffWindow.xaml
	/// </summary>
	public partial class DiffWindow : Window
	{
		public DiffWindow()
		{
			InitializeComponent();
		}

		public DiffWindow(XmlDifference difference, string oldFileName, string newFileName) : this()
		{
			DiffCntrl.LoadData(difference, oldFileName, newFileName);
		}
	}
}
