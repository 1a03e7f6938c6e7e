/*
 * Defines the WCF data contracts passed as operation parameters, and RemoteFileInfo, a message
 * contract that streams one file with its name, length and node id carried in SOAP headers. A
 * DataMember marked IsRequired must be present in incoming data, or deserialization fails.
 */
using System;
using System.ServiceModel;
using System.Runtime.Serialization;
using System.IO;

namespace OBMETRO.Sheduler
{
    [DataContract]
    public class OnlineDExParams 
    {
        [DataMember(IsRequired = true)]
        public string LoginID { get; set; }
        [DataMember(IsRequired = true)]
        public string FolderIn { get; set; }
        [DataMember(IsRequired = true)]
        public string FolderOut { get; set; }
        [DataMember(IsRequired = true)]
        public string Status { get; set; }
        /// <summary>
        /// Optional: data without it still deserializes, and the property stays null.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string ClientVersion { get; set; }
    }

    [DataContract]
    public class AfterUploadParams 
    {
        [DataMember(IsRequired = true)]
        public string LoginID { get; set; }
        [DataMember(IsRequired = true)]
        public string FolderIn { get; set; }
    }

    [DataContract]
    public class BeforeDownloadParams 
    {
        [DataMember(IsRequired = true)]
        public string LoginID { get; set; }
        [DataMember(IsRequired = true)]
        public string FolderIn { get; set; }
        [DataMember(IsRequired = true)]
        public string FolderOut { get; set; }
        [DataMember(IsRequired = false)]
        public string ClientVersion { get; set; }
    }

    [DataContract]
    public class AfterDownloadParams 
    {
        [DataMember(IsRequired = true)]
        public string LoginID { get; set; }
        [DataMember(IsRequired = true)]
        public string FolderOut { get; set; }
        [DataMember(IsRequired = true)]
        public string Ver { get; set; }
    }

    [DataContract]
    public class dexReplicParams
    {
        [DataMember(IsRequired = true)]
        public long NodeID { get; set; }
        [DataMember(IsRequired = true)]
        public string Group { get; set; }
    }

    [DataContract]
    public class dexConsolidationReplicParams
    {
        [DataMember(IsRequired = true)]
        public RemoteFileInfo file { get; set; }
    }

    /// <summary>
    /// With a Stream as the body member, the whole body is the file content, so every other value
    /// has to travel in headers, as FileName, Length and NodeID do here.
    /// </summary>
    [MessageContract]
    public class RemoteFileInfo : IDisposable
    {
        /// <summary>
        /// MustUnderstand makes the receiver reject the message if it cannot process this header;
        /// Length is the one header allowed to be ignored.
        /// </summary>
        [MessageHeader(MustUnderstand = true)]
        public string FileName;
        [MessageHeader(MustUnderstand = false)]
        public long Length;
        [MessageHeader(MustUnderstand = true)]
        public long NodeID;
        [MessageBodyMember(Order = 1)]
        public System.IO.Stream FileByteStream;
        /// <summary>
        /// Closes and clears the stream, so calling Dispose again does nothing.
        /// </summary>
        public void Dispose()
        {
            if (FileByteStream != null)
            {
                FileByteStream.Close();
                FileByteStream = null;
            }
        }
    }

    /// <summary>
    /// Данные ping-пакета
    /// DTO объект в котором передаются данные для DexServer-а от DexClient-а.
    /// </summary>
    [DataContract]
    public class dexPingParams
    {
        /// <summary>
        /// Уникальный код ноды
        /// </summary>
        [DataMember(IsRequired = true)]
        public long NodeID { get; set; }

        /// <summary>
        /// IP адрес DexClient-а
        /// </summary>
        [DataMember(IsRequired = false)]   
        public string IPinternal { get; set; }

    }
}
