using System;

// Stands in for the WorkFolder type of the data exchange service ("ST - СОД", installed by
// sde2_setup.exe, not part of this code): the service keeps it, serialized and encrypted, in its
// registry parameters; the installer reads back only the folder.
namespace SystemTechnologies.DataExchange
{
    [Serializable]
    public class WorkFolder
    {
        public string _path;

        public WorkFolder(string path)
        {
            _path = path;
        }
    }
}
