using System.Runtime.Serialization;

namespace OBMETRO.Sheduler
{
    /// <summary>
    /// A presentation file of the list Presenters serializes.
    /// </summary>
    [DataContract]
    internal class Presenter
    {
    }
}
