// Stands in for DevExpress.XtraWizard.WizardControl (DevExpress, commercial): shows one of its Pages at
// a time between a header (the page's Text and DescriptionText, HeaderImage) and a command bar with
// Back, Next (Finish on the last page) and Cancel. Next and Finish first validate the page's controls
// (ValidateChildren) and stay on it if one refuses; Finish raises FinishClick and, unless cancelled,
// closes the form with DialogResult.OK; Cancel closes it with DialogResult.Cancel. Each page change
// raises SelectedPageChanged, then CustomizeCommandButtons.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraWizard
{
    public class WizardControl : Control, ISupportInitialize
    {
        private const int HeaderHeight = 64;
        private const int CommandBarHeight = 44;

        private readonly Panel _header = new Panel { BackColor = SystemColors.Window };
        private readonly Label _title = new Label { Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold), Location = new Point(12, 10), AutoSize = true };
        private readonly Label _description = new Label { Location = new Point(24, 32), AutoSize = true };
        private readonly PictureBox _headerPicture = new PictureBox { SizeMode = PictureBoxSizeMode.CenterImage };
        private readonly Panel _commandBar = new Panel();
        private readonly WizardPageCollection _pages;
        private readonly WizardButton _prevButton;
        private readonly WizardButton _nextButton;
        private readonly WizardButton _cancelButton;
        private BaseWizardPage _selectedPage;
        private string _nextText = "&Next >";
        private string _finishText = "&Finish";

        public WizardControl()
        {
            _pages = new WizardPageCollection(this);
            _header.Controls.Add(_title);
            _header.Controls.Add(_description);
            _header.Controls.Add(_headerPicture);
            Controls.Add(_header);
            Controls.Add(_commandBar);
            // No Help button is made, unlike DevExpress.
            _prevButton = new WizardButton(this) { Text = "< &Back" };
            _nextButton = new WizardButton(this) { Text = _nextText };
            _cancelButton = new WizardButton(this) { Text = "Cancel" };
            _prevButton.Click += (sender, e) => MoveBy(-1);
            _nextButton.Click += (sender, e) => OnNextClick();
            _cancelButton.Click += (sender, e) => CloseForm(DialogResult.Cancel);
        }

        /// <summary>
        /// There is no NextClick, PrevClick, CancelClick or SelectedPageChanging event here, which
        /// DevExpress raises before a move so that handlers can cancel it.
        /// </summary>
        public event WizardPageChangedEventHandler SelectedPageChanged;

        public event CancelEventHandler FinishClick;

        public event WizardCustomizeCommandButtonsEventHandler CustomizeCommandButtons;

        public WizardPageCollection Pages
        {
            get { return _pages; }
        }

        internal Panel CommandBar
        {
            get { return _commandBar; }
        }

        public BaseWizardPage SelectedPage
        {
            get { return _selectedPage; }
            set
            {
                if (value == _selectedPage || !_pages.Contains(value))
                {
                    return;
                }
                _selectedPage = value;
                foreach (BaseWizardPage page in _pages)
                {
                    page.Visible = page == value;
                }
                UpdateHeader();
                UpdateButtons();
                if (SelectedPageChanged != null)
                {
                    SelectedPageChanged(this, new WizardPageChangedEventArgs(value));
                }
                if (CustomizeCommandButtons != null)
                {
                    // Handlers get only the Back button here; the DevExpress arguments also carry
                    // the wizard's other command buttons.
                    CustomizeCommandButtons(this, new CustomizeCommandButtonsEventArgs(value, _prevButton));
                }
            }
        }

        public string PreviousText
        {
            get { return _prevButton.Text; }
            set { _prevButton.Text = value; }
        }

        public string NextText
        {
            get { return _nextText; }
            set
            {
                _nextText = value;
                UpdateButtons();
            }
        }

        public string FinishText
        {
            get { return _finishText; }
            set
            {
                _finishText = value;
                UpdateButtons();
            }
        }

        public string CancelText
        {
            get { return _cancelButton.Text; }
            set { _cancelButton.Text = value; }
        }

        public Image HeaderImage
        {
            get { return _headerPicture.Image; }
            set { _headerPicture.Image = value; }
        }

        internal void OnPageAdded(BaseWizardPage page)
        {
            if (!Controls.Contains(page))
            {
                Controls.Add(page);
            }
            if (_selectedPage == null)
            {
                SelectedPage = page;
            }
            else
            {
                page.Visible = false;
                UpdateButtons();
            }
            PerformLayout();
        }

        internal void UpdateHeader()
        {
            _title.Text = _selectedPage != null ? _selectedPage.Text : string.Empty;
            WizardPage page = _selectedPage as WizardPage;
            _description.Text = page != null ? page.DescriptionText : string.Empty;
        }

        private void UpdateButtons()
        {
            int index = _pages.IndexOf(_selectedPage);
            _prevButton.Enabled = index > 0;
            _nextButton.Text = index == _pages.Count - 1 ? _finishText : _nextText;
        }

        private void MoveBy(int step)
        {
            int index = _pages.IndexOf(_selectedPage) + step;
            if (index >= 0 && index < _pages.Count)
            {
                SelectedPage = _pages[index];
            }
        }

        private void OnNextClick()
        {
            if (_selectedPage == null || !_selectedPage.ValidateChildren())
            {
                return;
            }
            if (_pages.IndexOf(_selectedPage) < _pages.Count - 1)
            {
                MoveBy(1);
                return;
            }
            CancelEventArgs e = new CancelEventArgs();
            if (FinishClick != null)
            {
                FinishClick(this, e);
            }
            if (!e.Cancel)
            {
                CloseForm(DialogResult.OK);
            }
        }

        private void CloseForm(DialogResult result)
        {
            Form form = FindForm();
            if (form != null)
            {
                form.DialogResult = result;
                if (!form.Modal)
                {
                    form.Close();
                }
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (_cancelButton == null)
            {
                // Still being built.
                return;
            }
            _header.SetBounds(0, 0, Width, HeaderHeight);
            _headerPicture.SetBounds(Math.Max(0, Width - HeaderHeight), 0, HeaderHeight, HeaderHeight);
            _commandBar.SetBounds(0, Math.Max(HeaderHeight, Height - CommandBarHeight), Width, CommandBarHeight);
            int left = Width - 12;
            foreach (WizardButton button in new[] { _cancelButton, _nextButton, _prevButton })
            {
                left -= 75;
                button.SetBounds(left, 11, 75, 23);
                left -= 6;
            }
            foreach (BaseWizardPage page in _pages)
            {
                // Every page gets the same area under the header; DevExpress lays out welcome and
                // completion pages without that header.
                page.SetBounds(0, HeaderHeight, Width, Math.Max(0, Height - HeaderHeight - CommandBarHeight));
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            PerformLayout();
        }
    }
}
