using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GalriTec.ProgressForm
{
	// The small window that ProgressFormManager runs on its own thread to show a message.
	public class ProgressForm : Form
	{
		private Label _labelMessage;

		// Handles of the windows the form is shown over.
		public List<int> WindowsHandle = new List<int>();

		public ProgressForm()
		{
			_labelMessage = new Label();
			_labelMessage.Dock = DockStyle.Fill;
			_labelMessage.TextAlign = ContentAlignment.MiddleCenter;
			Controls.Add(_labelMessage);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			Size = new Size(300, 100);
		}

		public void SetMessage(string message)
		{
			_labelMessage.Text = message;
		}
	}
}
