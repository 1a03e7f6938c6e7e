using System.Collections;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SharedInterfaces.Specification
{
    public interface IObmetroObjects : IList
    {
        /// <summary>
        /// Returns an int position, matching the IList.Add contract.
        /// </summary>
        int Add(ObmetroObject obj);
        /// <summary>
        /// Hides the untyped IList indexer with a read-only one that returns ObmetroObject; the IList
        /// indexer stays reachable through an IList reference.
        /// </summary>
        new ObmetroObject this[int index] {get;}
        bool ContainsObject(string tableName);
        ObmetroObject FindObject(string tableName, ObmetroObjectAction action);
    }
}
