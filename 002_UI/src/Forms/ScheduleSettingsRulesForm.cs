/*
 * Lets the user pick a group name from ReplicationRules.xml for each of eight rule slots
 * (ImportRefs, ImportRegisters, ImportRests, ImportDebts, ImportDocs, ExportRefs, ExportRegisters,
 * ExportDocs) and keeps the choices in the ScheduleRules dictionary. The basePath constructor
 * deserializes the file through a shared XmlSerializer, flattens the groups of every exchange type
 * and fills the eight combo boxes after a placeholder entry. A caller can fill ScheduleRules and
 * call RefreshRules to move the combos to those values. Each later selection change writes the
 * combo's text back under its slot key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Forms;

using OBMETRO.SharedInterfaces.Realization;

namespace UI.Forms
{
    public partial class ScheduleSettingsRulesForm : Form
    {
        /// <summary>
        /// Placeholder that sits at index 0 of every combo, so index 0 means no group chosen.
        /// RefreshRules relies on that position for keys absent from ScheduleRules.
        /// </summary>
        public static string DoNotSelected = "!!! Не выбрано !!!";
        /// <summary>
        /// Folder expected to hold ReplicationRules.xml. The basePath constructor sets it before
        /// reading the file.
        /// </summary>
        public string BasePath { get; set; }

        /// <summary>
        /// Backing field for RulesSerializer. It is static, so all instances of the form share one
        /// serializer.
        /// </summary>
        private static XmlSerializer _rulesSerializer;

        /// <summary>
        /// Maps a slot key to the chosen combo text, e.g. "ImportDocs" to a group name or to the
        /// DoNotSelected text. The register slots use the plural keys "ImportRegisters" and
        /// "ExportRegisters", as the handlers below do.
        /// </summary>
        public Dictionary<string, string> ScheduleRules = new Dictionary<string, string>();
        /// <summary>
        /// Starts empty. The basePath constructor replaces it with the deserialized file, or with
        /// null when reading fails.
        /// </summary>
        private DETCollection _detCollection = new DETCollection();

        /// <summary>
        /// Order matters: the controls must exist before they are cleared, and clearing before
        /// SetDoNotSelected puts the placeholder at index 0.
        /// </summary>
        public ScheduleSettingsRulesForm()
        {
            InitializeComponent();
            ClearCmbItems();
            SetDoNotSelected();
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the combos already hold only the
        /// placeholder when the groups are appended.
        /// </summary>
        public ScheduleSettingsRulesForm(string basePath) : this()
        {
            BasePath = basePath;
            Exception exception;
            _detCollection = ReadObmetroRules(out exception);
            // On any read failure the combos keep only the placeholder and _detCollection stays
            // null.
            if (exception != null)
            {
                MessageBox.Show(
                    "Ошибка чтения ReplicationRules.xml",
                    "Ошибка",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return;
            }

            // Flattens the groups of every DataExchangeType into one list. A name used under two
            // exchange types therefore appears twice here.
            var groups =
                _detCollection
                    .Cast<DataExchangeType>()
                    .SelectMany(det => det.Groups._groupsFull.Cast<Group>(), (det, @group) => @group)
                    .ToList();

            // Only these eight names are tied to a slot, compared without regard to case. The two
            // register slots look for the singular names ImportRegister and ExportRegister.
            var filteredGroups = groups.Cast<Group>()
                                       .Where(group => group.Name.Equals("ImportRefs", StringComparison.OrdinalIgnoreCase) ||
                                                       group.Name.Equals("ImportRegister", StringComparison.OrdinalIgnoreCase) ||
                                                       group.Name.Equals("ImportRests", StringComparison.OrdinalIgnoreCase) ||
                                                       group.Name.Equals("ImportDebts", StringComparison.OrdinalIgnoreCase) ||
                                                       group.Name.Equals("ImportDocs", StringComparison.OrdinalIgnoreCase) ||
                                                       group.Name.Equals("ExportRefs", StringComparison.OrdinalIgnoreCase) ||
                                                       group.Name.Equals("ExportRegister", StringComparison.OrdinalIgnoreCase) ||
                                                       group.Name.Equals("ExportDocs", StringComparison.OrdinalIgnoreCase))
                                       .ToList();

            // The names of all remaining groups are offered in every combo after the slot-specific
            // entries.
            var otherGroups = groups.Except(filteredGroups).Select(c => c.Name).ToArray();

            // Each loop adds to its combo only the groups whose name matches that slot, keeping
            // the file's own spelling. For example, a group named importrefs appears as
            // importrefs. Distinct compares Group objects, not names.
            foreach (var importRefsGroup in filteredGroups.Where(group => group.Name.Equals("ImportRefs", StringComparison.OrdinalIgnoreCase)).Distinct())
            {
                cmbImportRefs.Items.Add(importRefsGroup.Name);
            }

            foreach (var importRegistersGroup in filteredGroups.Where(group => group.Name.Equals("ImportRegister", StringComparison.OrdinalIgnoreCase)).Distinct())
            {
                cmbImportRegisters.Items.Add(importRegistersGroup.Name);
            }

            foreach (var importRestsGroup in filteredGroups.Where(group => group.Name.Equals("ImportRests", StringComparison.OrdinalIgnoreCase)).Distinct())
            {
                cmbImportRests.Items.Add(importRestsGroup.Name);
            }

            foreach (var importDebtsGroup in filteredGroups.Where(group => group.Name.Equals("ImportDebts", StringComparison.OrdinalIgnoreCase)).Distinct())
            {
                cmbImportDebts.Items.Add(importDebtsGroup.Name);
            }

            foreach (var importDocsGroup in filteredGroups.Where(group => group.Name.Equals("ImportDocs", StringComparison.OrdinalIgnoreCase)).Distinct())
            {
                cmbImportDocs.Items.Add(importDocsGroup.Name);
            }

            foreach (var exportRefsGroup in filteredGroups.Where(group => group.Name.Equals("ExportRefs", StringComparison.OrdinalIgnoreCase)).Distinct())
            {
                cmbExportRefs.Items.Add(exportRefsGroup.Name);
            }

            foreach (var exportRegistersGroup in filteredGroups.Where(group => group.Name.Equals("ExportRegister", StringComparison.OrdinalIgnoreCase)).Distinct())
            {
                cmbExportRegisters.Items.Add(exportRegistersGroup.Name);
            }

            foreach (var exportDocsGroup in filteredGroups.Where(group => group.Name.Equals("ExportDocs", StringComparison.OrdinalIgnoreCase)).Distinct())
            {
                cmbExportDocs.Items.Add(exportDocsGroup.Name);
            }

            // For example, groups ImportRefs and Extra give cmbImportRefs the items placeholder,
            // ImportRefs, Extra, and give cmbImportRests the items placeholder, Extra.
            if (otherGroups.Length != 0)
            {
                cmbImportRefs.Items.AddRange(otherGroups);
                cmbImportRegisters.Items.AddRange(otherGroups);
                cmbImportRests.Items.AddRange(otherGroups);
                cmbImportDebts.Items.AddRange(otherGroups);
                cmbImportDocs.Items.AddRange(otherGroups);
                cmbExportRefs.Items.AddRange(otherGroups);
                cmbExportRegisters.Items.AddRange(otherGroups);
                cmbExportDocs.Items.AddRange(otherGroups);
            }
        }

        /// <summary>
        /// Setting DialogResult closes a modal form. The choices are already in ScheduleRules
        /// because every selection change stored them.
        /// </summary>
        private void BtnOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Called only right after ClearCmbItems, so the placeholder becomes item 0 of each combo.
        /// </summary>
        private void SetDoNotSelected()
        {
            cmbImportRefs.Items.Add(DoNotSelected);
            cmbImportRegisters.Items.Add(DoNotSelected);
            cmbImportRests.Items.Add(DoNotSelected);
            cmbImportDebts.Items.Add(DoNotSelected);
            cmbImportDocs.Items.Add(DoNotSelected);
            cmbExportRefs.Items.Add(DoNotSelected);
            cmbExportRegisters.Items.Add(DoNotSelected);
            cmbExportDocs.Items.Add(DoNotSelected);
        }

        private void ClearCmbItems()
        {
            cmbImportRefs.Items.Clear();
            cmbImportRegisters.Items.Clear();
            cmbImportRests.Items.Clear();
            cmbImportDebts.Items.Clear();
            cmbImportDocs.Items.Clear();
            cmbExportRefs.Items.Clear();
            cmbExportRegisters.Items.Clear();
            cmbExportDocs.Items.Clear();
        }

        /// <summary>
        /// For each slot, selects the stored text if the key exists and otherwise selects the
        /// placeholder at index 0. Assigning SelectedIndex raises SelectedValueChanged, whose
        /// handler writes the combo's Text back. After this call, keys that were missing hold the
        /// placeholder text.
        /// </summary>
        public void RefreshRules()
        {
            // If the stored name is not among the items, IndexOf returns -1 and the combo ends up
            // with no selection.
            if (ScheduleRules.ContainsKey("ImportRefs"))
                cmbImportRefs.SelectedIndex = cmbImportRefs.Items.IndexOf(ScheduleRules["ImportRefs"]);
            else
                cmbImportRefs.SelectedIndex = 0;

            if (ScheduleRules.ContainsKey("ImportRegisters"))
                cmbImportRegisters.SelectedIndex = cmbImportRegisters.Items.IndexOf(ScheduleRules["ImportRegisters"]);
            else
                cmbImportRegisters.SelectedIndex = 0;

            if (ScheduleRules.ContainsKey("ImportRests"))
                cmbImportRests.SelectedIndex = cmbImportRests.Items.IndexOf(ScheduleRules["ImportRests"]);
            else
                cmbImportRests.SelectedIndex = 0;

            if (ScheduleRules.ContainsKey("ImportDebts"))
                cmbImportDebts.SelectedIndex = cmbImportDebts.Items.IndexOf(ScheduleRules["ImportDebts"]);
            else
                cmbImportDebts.SelectedIndex = 0;

            if (ScheduleRules.ContainsKey("ImportDocs"))
                cmbImportDocs.SelectedIndex = cmbImportDocs.Items.IndexOf(ScheduleRules["ImportDocs"]);
            else
                cmbImportDocs.SelectedIndex = 0;

            if (ScheduleRules.ContainsKey("ExportRefs"))
                cmbExportRefs.SelectedIndex = cmbExportRefs.Items.IndexOf(ScheduleRules["ExportRefs"]);
            else
                cmbExportRefs.SelectedIndex = 0;

            if (ScheduleRules.ContainsKey("ExportRegisters"))
                cmbExportRegisters.SelectedIndex = cmbExportRegisters.Items.IndexOf(ScheduleRules["ExportRegisters"]);
            else
                cmbExportRegisters.SelectedIndex = 0;

            if (ScheduleRules.ContainsKey("ExportDocs"))
                cmbExportDocs.SelectedIndex = cmbExportDocs.Items.IndexOf(ScheduleRules["ExportDocs"]);
            else
                cmbExportDocs.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns null and sets exception on any failure, such as a missing file, unreadable XML
        /// or a null BasePath, which makes Path.Combine throw inside the try block. The caller
        /// checks exception rather than the return value.
        /// </summary>
        private DETCollection ReadObmetroRules(out Exception exception)
        {
            DETCollection detCollection = null;
            exception = null;
            try
            {
                using (FileStream file = new FileStream(Path.Combine(BasePath, "ReplicationRules.xml"),
                                                        FileMode.Open, FileAccess.Read))
                {
                    // The stream is opened read-only and is disposed by the using block even if
                    // deserialization throws.
                    detCollection = (DETCollection)RulesSerializer.Deserialize(file);
                }
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            return detCollection;
        }

        /// <summary>
        /// Created on first use, with the document root element named ReplicationRules.
        /// XmlSerializer instances built with a custom root are not cached by the framework, so
        /// reusing one avoids generating it again for each form.
        /// </summary>
        private static XmlSerializer RulesSerializer
        {
            get
            {
                if (_rulesSerializer == null)
                {
                    XmlRootAttribute xRoot = new XmlRootAttribute("ReplicationRules");
                    _rulesSerializer = new XmlSerializer(typeof(DETCollection), xRoot);
                }
                return _rulesSerializer;
            }
        }

        private void cmbImportRefs_SelectedValueChanged(object sender, EventArgs e)
        {
            SetSelectedValueChanged("ImportRefs", (ComboBox)sender);
        }

        private void cmbImportRegisters_SelectedValueChanged(object sender, EventArgs e)
        {
            SetSelectedValueChanged("ImportRegisters", (ComboBox)sender);
        }

        private void cmbImportRests_SelectedValueChanged(object sender, EventArgs e)
        {
            SetSelectedValueChanged("ImportRests", (ComboBox)sender);
        }

        private void cmbImportDebts_SelectedValueChanged(object sender, EventArgs e)
        {
            SetSelectedValueChanged("ImportDebts", (ComboBox)sender);
        }

        private void cmbImportDocs_SelectedValueChanged(object sender, EventArgs e)
        {
            SetSelectedValueChanged("ImportDocs", (ComboBox)sender);
        }

        private void cmbExportRefs_SelectedValueChanged(object sender, EventArgs e)
        {
            SetSelectedValueChanged("ExportRefs", (ComboBox)sender);
        }

        private void cmbExportRegisters_SelectedValueChanged(object sender, EventArgs e)
        {
            SetSelectedValueChanged("ExportRegisters", (ComboBox)sender);
        }

        private void cmbExportDocs_SelectedValueChanged(object sender, EventArgs e)
        {
            SetSelectedValueChanged("ExportDocs", (ComboBox)sender);
        }

        /// <summary>
        /// Adds or overwrites the entry for the key. Storing Text records the name shown in the
        /// combo, including the placeholder text.
        /// </summary>
        private void SetSelectedValueChanged(string key, ComboBox cmb)
        {
            if (ScheduleRules.ContainsKey(key))
                ScheduleRules[key] = cmb.Text;
            else
                ScheduleRules.Add(key, cmb.Text);
        }
    }
}
