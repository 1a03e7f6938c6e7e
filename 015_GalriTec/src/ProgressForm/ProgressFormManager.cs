/*
 * Shows a progress window on a thread-pool thread with its own message loop, so the caller's
 * thread stays free. Show queues RunForm. Hide and the Message setter wait until the form and its
 * handle exist, then marshal the work to it with Invoke. The _visible and _initComplete flags are
 * shared between the two threads.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;
using System.Drawing;

namespace GalriTec.ProgressForm
{
	public class ProgressFormManager : IDisposable
	{

		/// <summary>
		/// Parent location, size and handle are read here on the caller's thread, so RunForm can
		/// centre the window without touching the parent form.
		/// </summary>
		public ProgressFormManager(string message, bool showOnStart, Form parentForm)
		{
            _isParent = true;
            _parentPosition = parentForm.Location;
            _parentSize = parentForm.Size;
            _parentHandle = parentForm.Handle.ToInt32();
			_message = message;
			if (showOnStart)
				Show();
		}

        public ProgressFormManager(string message, bool showOnStart)
        {
            _message = message;
            if (showOnStart)
                Show();
        }

		public ProgressFormManager(string message)
			: this(message, true)
		{
		}

		public ProgressFormManager()
			: this("")
		{
		}

		~ProgressFormManager()
		{
			Hide();
		}

		public void Show()
		{
			// The caller's UI culture is passed along so the worker thread uses the same culture.
			if (!_visible)
				ThreadPool.QueueUserWorkItem(new WaitCallback(RunForm), Thread.CurrentThread.CurrentUICulture);
			_visible = true;
		}

		public void Hide()
		{
			if (_visible)
			{
				// Hide may follow Show before the worker has built the form, and Invoke needs a
				// created handle.
				while (!_initComplete || !_form.IsHandleCreated)
				{
					System.Threading.Thread.Sleep(0);
				}
				_form.Invoke(new FormCloseDelegate(FormClose));
			}
			_visible = false;
		}

		public string Message
		{
			get
			{
				return _message;
			}
			set
			{
				// When shown, this waits for the worker thread to build the form before updating it.
				_message = value;
				if (_visible)
				{
					while (!_initComplete || !_form.IsHandleCreated)
					{
						System.Threading.Thread.Sleep(0);
					}
					_form.Invoke(new FormSetMessageDelegate(FormSetMessage), value);
				}
			}
		}

		/// <summary>
		/// The window is already hidden here, so the finalizer is suppressed.
		/// </summary>
		public void Dispose()
		{
			Hide();
			GC.SuppressFinalize(this);
		}

		private void RunForm(object state)
		{
			Thread.CurrentThread.CurrentUICulture = (CultureInfo)state;
			_form = new ProgressForm();
			_form.SetMessage(_message);

            if (_isParent)
            {
                _form.StartPosition = FormStartPosition.Manual;
                // For example, a parent at X=100 with width 800 and a form 300 wide gives x = 100
                // + 400 - 150 = 350.
                int x = _parentPosition.X + (_parentSize.Width / 2) - (_form.Size.Width / 2);
                int y = _parentPosition.Y + (_parentSize.Height / 2) - (_form.Size.Height / 2);
                _form.Location = new Point(x, y);
                _form.WindowsHandle.Add(_parentHandle);
            }

			try
			{
				// The flag is set before the handle exists, which is why waiters also check
				// IsHandleCreated.
				_initComplete = true;
				Application.Run(_form);
			}
			finally
			{
				// These run when the message loop ends, so a later Show starts a fresh thread and
				// form.
				_initComplete = false;
				_visible = false;
				_form.Dispose();
				_form = null;
			}
		}

		private delegate void FormCloseDelegate();
		private void FormClose()
		{
			_form.Close();
		}

		private delegate void FormSetMessageDelegate(string message);
		private void FormSetMessage(string message)
		{
			_form.SetMessage(message);
		}

		string _message;
		ProgressForm _form;
		bool _visible;
		bool _initComplete;

        Point _parentPosition;
        Size _parentSize;
        int _parentHandle;



        bool _isParent = false;
	}
}
