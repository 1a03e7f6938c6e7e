/*
 * Contract for a store of named tables under a work directory: create, delete, read and write
 * tables singly or as a DataSet, and index a field.
 */
using System.Collections;
using System.Data;

namespace OBMETRO.STDBaseTransport.Specification
{
    public interface ISTDBase
    {
        string WorkDirPath
        {
            set;
            get;
        }
        
        bool CreateTable(string tableName);
        bool DeleteTable(string tableName);

        DataSet ReadDataSet(IEnumerable list);
        bool FillDataSet(DataSet dataSet);

        DataTable ReadTable(string tableName);
        bool FillTable(string tableName, DataTable sourceTable);

        bool CreateIndex(string tableName, string fieldName, bool isRegisterFeels);
    }
}
