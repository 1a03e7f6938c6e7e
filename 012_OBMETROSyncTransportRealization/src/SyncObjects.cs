/*
 * Concrete list of SyncObject entries, used as SyncGroup's serialized array.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace OBMETRO.SyncTransport.Realization
{
    public class SyncObjects : List<SyncObject>
    {
        
    }
}
