/*
 * One edit record: operation, old and new values, target and parent XPaths, an id and a priority;
 * the parameterless constructor lets XmlSerializer create it.
 */
namespace GarreNix.ChangeSetCreator
{
    public class ChangeSet
    {
        public OperationType TypeOfOperation { set; get; }
        public string OldValue { set; get; }
        public string NewValue { set; get; }
        public string PathToValue { set; get; }
        public string ParentPathToValue { set; get; }

        public int OpId { set; get; }
        public int Priority { get; set; }

        public ChangeSet() {}
    }
}
