/*
 * Window holding a NeededChanges set that starts empty and is replaced by one read as XML from a
 * named file.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Serialization;
using GarreNix;

namespace SoftwareUpdateUI
{
    public partial class ChangeSetViewer:Window
    {
        /// <summary>
        /// Before the ChangeSet has been deserialized it's important that the Binding to the source is initiated
        /// </summary>
        public ChangeSetViewer()
        {
            Changes = new NeededChanges();
            InitializeComponent();
        }

        public ChangeSetViewer(string fileNameOfChangeSet)
            :this()
        {
            // A missing file is ignored, and the window keeps the empty set from the parameterless
            // constructor.
            if (!File.Exists(fileNameOfChangeSet)) return;

            using (var fs = new FileStream(fileNameOfChangeSet, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var deserializer = new XmlSerializer(typeof(NeededChanges));
                // Malformed or mismatched XML makes Deserialize throw out of this constructor.
                Changes = (NeededChanges) deserializer.Deserialize(fs);
                fs.Close();
            }
        }

        public NeededChanges Changes { get; set; }
    }
}
