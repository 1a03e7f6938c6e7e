/*
 * Drives an XML update tool: the user picks an old and a new file by dialog or drag-and-drop,
 * creates a changeset from them, applies it to the old file and compares files, opening DiffWindow
 * when they differ. The changeset and the patched output use fixed names under
 * Environment.CurrentDirectory, so applying a patch reads the changeset written by the most recent
 * create step, and comparing reads the most recent patched file. When application properties carry
 * Action "compare", Window_Loaded sets a flag and Window_ContentRendered fills the file boxes and
 * runs the comparison once, against the old file rather than the patched one.
 */
using System;
using System.IO;
using System.Windows;
using SoftwareUpdateLogging;
using GarreNix;
using GarreNix.ChangeSetCreator;
using Path = System.IO.Path;

namespace SoftwareUpdateUI
{
	/// <summary>
	/// Логика взаимодействия для MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		#region Constructors

		public MainWindow()
		{
			InitializeComponent();
		}

		#endregion

		#region EventHandlers

		/// <summary>
		/// Set by Window_Loaded and cleared by Window_ContentRendered before use, so the
		/// console-driven comparison runs at most once.
		/// </summary>
		private bool _executingFromConsole;

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			LogAdapter.PathVariable = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "SoftwareUpdateUI.log4net");
            
			var propCount = Application.Current.Properties.Count;
			// Zero properties means an interactive start; any non-empty property set must contain
			// Action, since its value is read unchecked.
			if(propCount.Equals(0))
			{
				return;
			}

			switch(Application.Current.Properties["Action"].ToString())
			{
				case "compare":
					_executingFromConsole = true;
					break;
				default:
					break;
			}
		}

		private void Window_ContentRendered(object sender, EventArgs e)
		{
			if(Application.Current.Properties.Count.Equals(0))
			{
				return;
			}

			if(_executingFromConsole.Equals(true))
			{
				_executingFromConsole = false;
				switch(Application.Current.Properties["Action"].ToString())
				{
					case "compare":
						var oldFileName = Application.Current.Properties["OldFile"].ToString();
						var newFileName = Application.Current.Properties["NewFile"].ToString();
						if(string.IsNullOrEmpty(oldFileName) || string.IsNullOrEmpty(newFileName))
						{
							return;
						}

						TbxOldFile.Text = oldFileName;
						TbxNewFile.Text = newFileName;
						// Checking this box makes btnIsDifferentFiles_Click compare the new file
						// with the old one instead of PatchedFile.xml.
						ChbxDoNotCompareNewAndPatched.IsChecked = true;
						// Called directly with null arguments; the handler does not use sender or
						// e.
						btnIsDifferentFiles_Click(null, null);
						break;
				}
			}
		}

		private void btnOldFile_Click(object sender, RoutedEventArgs e)
		{
			var ofd = new System.Windows.Forms.OpenFileDialog();
			if(ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				TbxOldFile.Text = ofd.FileName;
			}
		}

		private void btnNewFile_Click(object sender, RoutedEventArgs e)
		{
			var ofd = new System.Windows.Forms.OpenFileDialog();
			if(ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				TbxNewFile.Text = ofd.FileName;
			}
		}

		private void btnStChangeset_Click(object sender, RoutedEventArgs e)
		{
			// Adaptive stays as the fallback when the combo box text matches none of the three
			// names.
			CreatorMode mode = CreatorMode.Adaptive;
			switch(CbMode.Text)
			{
				case "Adaptive":
					mode = CreatorMode.Adaptive;
					break;
				case "AtDifferenceOfNodes":
					mode = CreatorMode.AtDifferenceOfNodes;
					break;
				case "ByComparisonNode":
					mode = CreatorMode.ByComparisonNode;
					break;
			}

			var changesetFileName = Path.Combine(Environment.CurrentDirectory, "Changeset.changeset");
			var obj = new ChangeSetProcessor(mode, TbxOldFile.Text, TbxNewFile.Text, changesetFileName);
			var result = obj.CreateChangeSets();

			// An initialization failure gets its own message box and leaves the changeset path box
			// unchanged; otherwise the box shows the path or a failure text.
			if(obj.ResultType == ResultTypeChangeSetCreator.ErrorInitialize)
			{
				MessageBox.Show("Ошибка инициализации сущности", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			TbxChangesetPath.Text = result ? changesetFileName : "При формировании ChangeSet произошел збой";
		}

		private void btnStApplyPatch_Click(object sender, RoutedEventArgs e)
		{
			var patchedFileName = Path.Combine(Environment.CurrentDirectory, "PatchedFile.xml");
			var changesetFileName = Path.Combine(Environment.CurrentDirectory, "Changeset.changeset");

			// Conflict checking is on only when the check box is definitely checked; the
			// indeterminate null state counts as off.
			using(var obj = new XmlPatcher(TbxOldFile.Text, changesetFileName, patchedFileName,
											ChbxCheckConflicts.IsChecked.HasValue && ChbxCheckConflicts.IsChecked.Value))
			{
				if(!obj.Init())
				{
					MessageBox.Show(obj.MessageError, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				TbxPatchedFilePath.Text = obj.ApplyPatch() ? patchedFileName : string.Format("Не удалось пропадчить файл. Ошибка: {0}", obj.MessageError);

				// With conflict checking on, a conflict result replaces whatever text the previous
				// step put in the box.
				if(ChbxCheckConflicts.IsChecked != null && ChbxCheckConflicts.IsChecked.Value)
				{
					if(ChbxCheckConflicts.IsChecked.Value && obj.ResultType.Equals(ResultTypeOfXmlPatcher.ErrorHasConflicts))
					{
						TbxPatchedFilePath.Text = "Не удалось пропадчить файл, так как есть конфликтные ситуации в файле.";
					}
				}
			}
		}

		private void btnIsDifferentFiles_Click(object sender, RoutedEventArgs e)
		{
			// Checked box compares TbxNewFile with TbxOldFile; unchecked or indeterminate compares
			// TbxNewFile with PatchedFile.xml from the last apply step.
			var oldFile = ChbxDoNotCompareNewAndPatched.IsChecked.GetValueOrDefault() && ChbxDoNotCompareNewAndPatched.IsChecked.HasValue ? 
																						TbxOldFile.Text : Path.Combine(Environment.CurrentDirectory, "PatchedFile.xml");
			using(var xmlDiff = new XmlDifference(TbxNewFile.Text, oldFile))
			{

				if(!xmlDiff.Init())
				{
					MessageBox.Show("Ошибка инициализации сущности", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				var isEqual = xmlDiff.AreEqual(true);
				if(isEqual == false)
				{
					// Shown modally inside the using block, so xmlDiff is not disposed while
					// DiffWindow reads it.
					var diffWnd = new DiffWindow(xmlDiff, TbxNewFile.Text, oldFile);
					diffWnd.ShowDialog();
				}
				else
				{
					MessageBox.Show("Одинаковые", "Сравнение файлов");
				}
			}
		}
		private void LblOldFile_OnDrop(object sender, DragEventArgs e)
		{
			var data = e.Data.GetData(DataFormats.FileDrop, true) as string[];
			if(data == null || data.Length == 0)
			{
				return;
			}
			// Only the first dropped file is used; any further files are ignored.
			TbxOldFile.Text = data[0];

		}

		private void LblNewFile_OnDrop(object sender, DragEventArgs e)
		{
			var data = e.Data.GetData(DataFormats.FileDrop, true) as string[];
			if(data == null || data.Length == 0)
			{
				return;
			}
			TbxNewFile.Text = data[0];
		}

		private void TbxChangesetPath_OnClicked(object sender, RoutedEventArgs e)
		{
			// Opens the viewer on whatever the box holds, which after a failed create is the
			// failure text rather than a path.
			var csv = new ChangeSetViewer(TbxChangesetPath.Text);
			csv.ShowDialog();
		}
		#endregion
	}
}
