/*
 * Gives access to an ObmetroDataBase, BOSets names, compatBackwardTables string arrays, and each
 * table's not-replicated field names.
 */
using System.Collections.Generic;

namespace SharedInterfaces.Realization
{
    public interface IObmetroDbTransport
    {
        List<string> GetNotReplicatedFieldsSync(string tableName);
        List<string> BOSets { get; }
        Dictionary<string, string[]> compatBackwardTables { get; }
        ObmetroDataBase DataBase { get; }
    }
}
