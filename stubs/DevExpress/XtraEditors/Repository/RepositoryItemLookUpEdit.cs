// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit (DevExpress, commercial):
// the data source of a LookUpEdit. Each row's ValueMember field is its value and its DisplayMember
// field its text (the row itself where a member is not named); rows are addressed by their index.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemLookUpEdit : RepositoryItemButtonEdit
    {
        private readonly LookUpEdit _owner;
        private readonly LookUpColumnInfoCollection _columns = new LookUpColumnInfoCollection();
        private object _dataSource;
        private string _displayMember = string.Empty;
        private string _valueMember = string.Empty;

        /// <summary>
        /// Unlike DevExpress, where a repository item can be made on its own and shared by several
        /// editors, this one needs the LookUpEdit it serves: data settings refresh that editor's
        /// items, and NullText and PopupWidth are read from and written to it.
        /// </summary>
        public RepositoryItemLookUpEdit(LookUpEdit owner)
        {
            _owner = owner;
            ShowHeader = true;
        }

        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                _owner.RefreshItems();
            }
        }

        public string DisplayMember
        {
            get { return _displayMember; }
            set
            {
                _displayMember = value ?? string.Empty;
                _owner.RefreshItems();
            }
        }

        public string ValueMember
        {
            get { return _valueMember; }
            set
            {
                _valueMember = value ?? string.Empty;
                _owner.RefreshItems();
            }
        }

        /// <summary>
        /// Columns are kept but not shown: the list shows each row's display text alone, whereas
        /// DevExpress shows one cell per column.
        /// </summary>
        public LookUpColumnInfoCollection Columns
        {
            get { return _columns; }
        }

        /// <summary>The text shown while no row is chosen.</summary>
        public string NullText
        {
            get { return _owner.NullText; }
            set { _owner.NullText = value; }
        }

        /// <summary>The drop-down list shows one column, so the header setting changes nothing there.</summary>
        public bool ShowHeader { get; set; }

        public int PopupWidth
        {
            get { return _owner.DropDownWidth; }
            set { _owner.DropDownWidth = value; }
        }

        public void ForceInitialize()
        {
            _owner.RefreshItems();
        }

        /// <summary>One column per public property of the data source's rows.</summary>
        public void PopulateColumns()
        {
            _columns.Clear();
            IList<object> rows = Rows;
            PropertyDescriptorCollection properties = rows.Count > 0
                ? TypeDescriptor.GetProperties(rows[0])
                : System.Windows.Forms.ListBindingHelper.GetListItemProperties(_dataSource);
            foreach (PropertyDescriptor property in properties)
            {
                _columns.Add(new LookUpColumnInfo(property.Name));
            }
        }

        public int GetDataSourceRowIndex(string fieldName, object value)
        {
            IList<object> rows = Rows;
            for (int i = 0; i < rows.Count; i++)
            {
                if (Equals(GetFieldValue(rows[i], fieldName), value))
                {
                    return i;
                }
            }
            return -1;
        }

        public object GetDataSourceValue(string fieldName, int rowIndex)
        {
            IList<object> rows = Rows;
            return rowIndex >= 0 && rowIndex < rows.Count ? GetFieldValue(rows[rowIndex], fieldName) : null;
        }

        internal IList<object> Rows
        {
            get
            {
                List<object> rows = new List<object>();
                IEnumerable source = _dataSource is IListSource ? ((IListSource)_dataSource).GetList() : _dataSource as IEnumerable;
                if (source != null)
                {
                    foreach (object row in source)
                    {
                        rows.Add(row);
                    }
                }
                return rows;
            }
        }

        internal string GetDisplayText(object row)
        {
            object text = GetFieldValue(row, _displayMember);
            return text == null ? string.Empty : text.ToString();
        }

        internal static object GetFieldValue(object row, string fieldName)
        {
            if (row == null || string.IsNullOrEmpty(fieldName))
            {
                return row;
            }
            PropertyDescriptor property = TypeDescriptor.GetProperties(row)[fieldName];
            return property != null ? property.GetValue(row) : null;
        }
    }
}
