/*
 * Base for change-set creators. Init copies the old and new XML files to fixed working copies,
 * strips their comments and loads them into OldDocument and NewDocument. A subclass's
 * CreateChangeSets then fills Changes, and SaveChangeSets serializes Changes to ChangeSetFile.
 * Init must succeed before creation, and Dispose deletes the working copies.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace GarreNix.ChangeSetCreator
{
    public abstract class AbstractXmlChangeSetCreator : System.IDisposable
    {
        /// <summary>
        /// Relative names, so the working copies land in the current directory and every instance
        /// uses the same two paths.
        /// </summary>
        protected const string OldTemplate = "OldFile.xml";
        protected const string NewTemplate = "NewFile.xml";

        protected readonly XmlDocument NewDocument;
        protected readonly string NewFileName;
        protected readonly XmlDocument OldDocument;
        protected readonly string OldFileName;
        protected readonly string ChangeSetFile = "ChangeSet.xml";

        /// <summary>
        /// Accumulates the change sets a subclass produces; SaveChangeSets writes it out as a
        /// whole.
        /// </summary>
        protected readonly NeededChanges Changes = new NeededChanges();
        
        protected AbstractXmlChangeSetCreator(string oldDocument, string newDocument)
        {
            OldDocument = new XmlDocument();
            NewDocument = new XmlDocument();
            NewFileName = newDocument;
            OldFileName = oldDocument;
        }

        protected AbstractXmlChangeSetCreator(string oldDocument, string newDocument, string changeSetFile)
            : this(oldDocument, newDocument)
        {
            ChangeSetFile = changeSetFile;
        }

        public abstract bool CreateChangeSets();

        public void Dispose()
        {
            File.Delete(OldTemplate);
            File.Delete(NewTemplate);
        }

        /// <summary>
        /// Returns false if either source file is missing or a working copy fails to parse; errors
        /// while clearing attributes or copying are not caught here.
        /// </summary>
        public virtual bool Init()
        {
            if (!File.Exists(NewFileName))
                return false;

            if (!File.Exists(OldFileName))
                return false;

            // Clears attributes such as read-only on the source files before they are copied.
            File.SetAttributes(OldFileName, FileAttributes.Normal);
            File.SetAttributes(NewFileName, FileAttributes.Normal);
            File.Copy(OldFileName, OldTemplate, true);
            File.Copy(NewFileName, NewTemplate, true);
            XmlHelper.RemoveCommentsFromFile(OldTemplate);
            XmlHelper.RemoveCommentsFromFile(NewTemplate);
            
            try
            {
                OldDocument.Load(OldTemplate);
                NewDocument.Load(NewTemplate);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Any serialization or file error is reported as false rather than thrown.
        /// </summary>
        protected bool SaveChangeSets()
        {
            try
            {
                var serializer = new XmlSerializer(typeof(NeededChanges));
                var writer = new StreamWriter(ChangeSetFile);
                serializer.Serialize(writer, Changes);
                writer.Close();
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
