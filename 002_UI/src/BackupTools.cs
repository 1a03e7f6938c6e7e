/*
 * Keeps dated backups of a service's working folder under a per-product folder next to the common
 * documents folder, and finds, restores and deletes them. BackupReplication copies the folder into
 * a subfolder named service~version~ddMMyyyy and can pack it into a .bak file with the same name.
 * FindBacks lists those .bak files and keeps only the ones whose names BackupStructure can parse
 * into a name, a version and a date. RestoreReplication unpacks one of them over the working
 * folder, and DeleteBacks removes all of a service's backups that FindBacks returns.
 */
namespace UI {
    using OBMETRO.SharedInterfaces.Realization;
    using SharedInterfaces.Realization;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.ServiceProcess;
    using System.Windows.Forms;

    public class BackupHelper {

        /// <summary>
        /// The per-product backup folders are built under the parent of this folder.
        /// </summary>
        static private string commonDocuments = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
        // Mono gives no common documents folder (an empty path, which has no parent): the backup
        // folders are then looked for relative to the working folder, where none are found.
        static private string commonFolder = commonDocuments.Length == 0 ? commonDocuments : Directory.GetParent(commonDocuments).FullName;

        /// <summary>
        /// Set by each BackupReplication call before any folder is created, so it holds the path
        /// even when that call then fails.
        /// </summary>
        public static string BackupFolder { get; private set; }

        public static List<BackupStructure> FindBacks(ProductType prodType, string serviceName, string thisVersion = null) {
            List<BackupStructure> backs = new List<BackupStructure>();
            // Any product type other than Mt3Sync or ReplicationCO maps to the ObmetroDistr folder.
            string backPath = Path.Combine(commonFolder, "Northwind Software Ltd", prodType == ProductType.Mt3Sync ? "MT3Sync" : prodType == ProductType.ReplicationCO ? "ObmetroCO" : "ObmetroDistr");
            if (!Directory.Exists(backPath)) return backs;
            // Only .bak archives are listed, so the unpacked backup folders are never returned.
            string[] fileNames = Directory.GetFiles(backPath, "*.bak");
            if (fileNames == null) return backs;
            foreach (string fileName in fileNames) {
                BackupStructure backStrct = new BackupStructure() { FullPath = fileName };
                // A file counts only when its name parses down to a date, and parsing the date
                // needs the name and version first.
                if (backStrct.IsValid) backs.Add(backStrct);
            }
            if (string.IsNullOrEmpty(thisVersion)) {
                return backs.FindAll(b => b.Name.Equals(serviceName, StringComparison.OrdinalIgnoreCase));
            } else {
                // Versions are compared as text: thisVersion "1.2.0" drops Svc~1.2.0~ backups,
                // while "1.2" would not drop them.
                return backs.FindAll(b => b.Name.Equals(serviceName, StringComparison.OrdinalIgnoreCase) && !b.Version.ToString().Equals(thisVersion, StringComparison.OrdinalIgnoreCase));
            }
        }

        public static bool BackupReplication(ProductType prodType, string workDir, string version, string serviceName, bool archive) {
            // Two backups of the same service and version made on the same day get the same
            // folder, and the archive step replaces the earlier .bak.
            string arcName = string.Format("{0}~{1}~{2}", serviceName, version, DateTime.Now.ToString("ddMMyyyy"));
            string backPath = Path.Combine(commonFolder, "Northwind Software Ltd", prodType == ProductType.Mt3Sync ? "MT3Sync" : prodType == ProductType.ReplicationCO ? "ObmetroCO" : "ObmetroDistr");
            BackupFolder = Path.Combine(backPath, arcName);
            LogAdapter.Log(LogLevel.Info, "Setup", $"Бекапирование компонентов ST - Репликации в папку: {BackupFolder}");
            try {
                if (!Directory.Exists(Path.Combine(commonFolder, "Northwind Software Ltd"))) Directory.CreateDirectory(Path.Combine(commonFolder, "Northwind Software Ltd"));
                if (!Directory.Exists(backPath)) Directory.CreateDirectory(backPath);
                // A missing working folder returns false only after the backup folders have
                // already been created.
                if (!Directory.Exists(workDir)) {
                    LogAdapter.Log(LogLevel.Info, "Setup", $"Репликации в папке: {workDir} не обнаружено.");
                    return false;
                }
                ObmetroHelper.CopyDir(workDir, BackupFolder, true, new List<string>() { "Logs" });
                if (archive) {
                    Archiver arc = new Archiver();
                    arc.arcFullName = Path.Combine(backPath, arcName + ".bak");
                    if (File.Exists(arc.arcFullName)) File.Delete(arc.arcFullName);
                    arc.CompressDirectory(BackupFolder, false);
                }
            } catch (Exception Ex) {
                LogAdapter.Log(LogLevel.Info, "Setup", $"Ошибка бекапирования Р по пути {workDir}.", Ex);
                return false;
            }
            return true;
        }
        public static bool RestoreReplication(string workDir, BackupStructure back) {
            // The safety copy is made next to the parent folder: a workDir of C:\App\Repl gives
            // C:\App_RestoreCopy.
            string backDir = Path.GetDirectoryName(workDir) + "_RestoreCopy";
            try {
                ObmetroHelper.CopyDir(workDir, backDir, true, null);
                System.Threading.Thread.Sleep(100);
                try {
                    ObmetroHelper.EmptyDir(workDir, true, null);
                } catch (IOException) {
                    // An IOException while emptying is rethrown only when workDir still holds both
                    // files and subfolders; in any other case the archive is unpacked over
                    // whatever is left.
                    if (Directory.Exists(workDir) && Directory.GetFiles(workDir).Length > 0 && Directory.GetDirectories(workDir).Length > 0) {
                        throw;
                    }
                }
                Archiver arc = new Archiver();
                using (FileStream InStream = new FileStream(back.FullPath, FileMode.Open)) {
                    arc.DecompressToDirectory(InStream, workDir);
                }
            } catch (Exception Ex) {
                // After any failure, the safety copy, if it exists, is copied back over workDir
                // before false is returned.
                if (Directory.Exists(backDir)) ObmetroHelper.CopyDir(backDir, workDir, true, null);
                LogAdapter.Log(LogLevel.Info, "Setup", $"Ошибка восстановления Р по пути {workDir}.", Ex);
                return false;
            } finally {
                // The safety copy is emptied on success and on failure, and on failure this runs
                // after the copy-back.
                if (Directory.Exists(backDir)) ObmetroHelper.EmptyDir(backDir, true, null);
            }
            return true;
        }
        public static void DeleteBacks(ProductType prodType, string serviceName) {
            // No version is passed, so every valid backup of the service is found whatever its
            // version; a failed delete is skipped silently.
            List<BackupStructure> backs = FindBacks(prodType, serviceName);
            foreach (BackupStructure back in backs) {
                if (!File.Exists(back.FullPath)) continue;
                try {
                    File.Delete(back.FullPath);
                } catch {

                }
            }
        }
    }
    /// <summary>
    /// Splits a file name of the form name~version~ddMMyyyy.bak on demand and caches each part once
    /// it parses; a failed parse is not cached and is retried on the next read.
    /// </summary>
    public class BackupStructure {
        public string FullPath;
        private string _name;
        public bool IsValid { get { return CrDate.HasValue; } }
        public string Name {
            get {
                if (string.IsNullOrEmpty(_name)) {
                    if (string.IsNullOrEmpty(FullPath)) return null;
                    string fileName = Path.GetFileName(FullPath);
                    // The name must be followed by a tilde and have at least one character; a
                    // leading tilde or no tilde gives null.
                    if (fileName.IndexOf("~") < 1) return null;
                    _name = fileName.Substring(0, fileName.IndexOf("~"));
                }
                return _name;
            }
        }
        private Version _version;
        public Version Version {
            get {
                if (_version == null) {
                    if (string.IsNullOrEmpty(Name)) return null;
                    string fileName = Path.GetFileName(FullPath);
                    // Removing the name and its tilde leaves version~date.bak, and the version is
                    // the text before the next tilde: Svc~1.2.0~ gives 1.2.0.
                    int endindex = fileName.Replace(Name + "~", "").IndexOf("~");
                    if (endindex < 1) return null;
                    if (!Version.TryParse(fileName.Replace(Name + "~", "").Substring(0, endindex), out _version)) _version = null;
                }
                return _version;
            }
        }

        private DateTime? _crDate;
        public DateTime? CrDate {
            get {
                if (!_crDate.HasValue) {
                    if (Version == null) return null;
                    // The prefix is rebuilt from the parsed Name and Version, so only the date
                    // stamp should remain, and it must match ddMMyyyy exactly.
                    string dateVal = Path.GetFileName(FullPath).Replace(string.Format("{0}~{1}~", Name, Version), "").Replace(".bak", "");
                    if (string.IsNullOrEmpty(dateVal)) return null;
                    DateTime date;
                    if (DateTime.TryParseExact(dateVal, "ddMMyyyy", null, System.Globalization.DateTimeStyles.None, out date)) {
                        _crDate = date;
                    }
                }
                return _crDate;
            }
        }
    }
}
