using System;
using System.Data;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.STDBaseTransport.Realization
{
    public partial class STDBaseAdapter
    {
        /// <summary>
        /// Creates an empty table file (a header without fields or records), replacing any file
        /// of that name.
        /// </summary>
        public bool CreateTable(string tableName)
        {
            try
            {
                _stdbase.PutTable(_workDirPath + tableName + ".db", new DataTable(tableName));
            }
            catch (Exception e)
            {
                _transport.Log(LogLevel.Error, e.Message + "; tableName = " + tableName);
                return false;
            }
            return true;
        }

        /// <summary>
        /// STDBase files keep no index: records are always read in full, so there is no index to
        /// build. The call only checks that the table holds the field.
        /// </summary>
        public bool CreateIndex(string tableName, string fieldName, bool isRegisterFeels)
        {
            DataTable table = ReadTable(tableName);
            return table != null && table.Columns.Contains(fieldName);
        }
    }
}
