/*
 * Holds a list of change sets, a source file name and a from/to version pair in a form
 * XmlSerializer can read and write through public properties and the parameterless constructor.
 * XmlConflictsResolving deserializes it and matches the PathToValue of each entry against
 * duplicated XML paths.
 */
using System;
using System.Collections.ObjectModel;
using GarreNix.ChangeSetCreator;

namespace GarreNix
{
    public class NeededChanges
    {
        /// <summary>
        /// These defaults stay in place for any property the input leaves unset, because
        /// XmlSerializer runs this constructor before it assigns values from the XML.
        /// </summary>
        public NeededChanges()
        {
            ListOfChangeLocalize = new ObservableCollection<ChangeSet>();
            VersionFrom = new Version(2, 7, 1, 0);
            VersionTo = new Version(2, 7, 2, 0);
            SourceName = "Test.xml";
        }

        public ObservableCollection<ChangeSet> ListOfChangeLocalize { get; set; }
        public string SourceName { get; set; }
        public Version VersionFrom { get; set; }
        public Version VersionTo { get; set; }

        public void AddChangeSet(ChangeSet changeSet)
        {
            ListOfChangeLocalize.Add(changeSet);
        }

        /// <summary>
        /// opId and priority default to zero. Each call appends one new entry and does not check
        /// for an existing one with the same values.
        /// </summary>
        public void AddChangeSet(string newValue, string oldValue, OperationType typeOfOperation, string pathToValue, int opId = 0, int priority = 0)
        {
            ListOfChangeLocalize.Add(new ChangeSet
                                     {
                                         NewValue = newValue,
                                         OldValue = oldValue,
                                         OpId = opId,
                                         PathToValue = pathToValue,
                                         Priority = priority,
                                         TypeOfOperation = typeOfOperation
                                     });
        }
    }
}
