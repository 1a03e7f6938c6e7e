/*
 * Finds earlier installs of the replication products on the local machine for a WiX Burn
 * bootstrapper UI and keeps them in two dictionaries. The ProductFinder constructor does all
 * detection in one pass, in this order: related bundle versions from the engine, a plain MT3Sync
 * uninstall entry, prefixed MSI uninstall entries, WMI services whose executable is
 * obmetro_Sheduler.exe, older uninstall entries read by FindRegKey, and finally product types from
 * each folder's cyrobex.dll.config. A service found in a folder an MSI already holds only lends
 * that package its service name; any other service becomes an ObmetroInstallInfo. The remaining
 * public methods edit or delete uninstall and installer-folder registry entries after
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using System.Xml;
using System.Management;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System.DirectoryServices.AccountManagement;

namespace UI
{
    /// <summary>Информация о продукте с ведомого тоько в случае OBMETRO 3.1
    /// </summary>
    public class ObmetroInstallInfo
    {
        /// <summary>
        /// Folder of the install, always stored with a trailing backslash so it can be compared
        /// directly with folders cut from service paths.
        /// </summary>
        public string InstallLocation;
        /// <summary>
        /// For service-found installs this is the FileVersion of obmetro_Sheduler.exe, not a
        /// registry value.
        /// </summary>
        public string Version;
        /// <summary>
        /// Set only by FindRegKey, to the uninstall key path whose uninstaller lives in this
        /// install's folder; stays null when no such entry matches.
        /// </summary>
        public string RegKey;
        /// <summary>
        /// Name of the Windows service taken from WMI; when two services share a folder, the later
        /// one in the WMI enumeration wins.
        /// </summary>
        public string ServiceName;
        /// <summary>
        /// Starts as ProductType.Undefined and is filled in by the constructor from the folder's
        /// config file.
        /// </summary>
        public ProductType ProductType;
        public ObmetroInstallInfo()
        {
        }
    }

    /// <summary>Поиск установленных продуктов из наших установщиков.
    /// Ура! Полностью на шарпе!!!
    /// </summary>
    public class ProductFinder
    {
        #region Properties

        /// <summary>
        /// Текущая версия
        /// </summary>
        public Version CurVersion { get; private set; }

        /// <summary>
        /// Версия схаппированной версии национального приложения
        /// </summary>
        public Version OldVersionBA { get; private set; }

        /// <summary>
        /// msi установленные на компьютере
        /// </summary>
        public Dictionary<MsiPackage, bool> OldMsis = new Dictionary<MsiPackage, bool>();

        /// <summary>Ведомая OBMETRO установленная на том же компьютере
        /// </summary>
        public Dictionary<ObmetroInstallInfo, bool> OldRplsInfo = new Dictionary<ObmetroInstallInfo, bool>();
        #endregion

        #region Constructor

        /// <summary>
        /// All detection happens here, so a new instance is needed to see changes made on the
        /// machine later. The bool value of each dictionary entry starts as true and is set to
        /// false when setupConfigName rules out that product type.
        /// </summary>
        public ProductFinder(BootstrapperApplication bootstrapper, string setupConfigName)
        {
            // With an Unknown action nothing is detected: CurVersion and OldVersionBA stay null
            // and both dictionaries stay empty.
            if (bootstrapper.Command.Action == LaunchAction.Unknown) return;

            //новая версия устанавливаемого продукта
            CurVersion = new Version(bootstrapper.Engine.VersionVariables["WixBundleVersion"].ToString());
            //версия национального приложения
            bootstrapper.DetectRelatedBundle += (s, e) =>
            {
                // Keeps the highest version among all related bundles reported; for example,
                // reports of 3.1.2 and then 3.0.9 leave OldVersionBA at 3.1.2.
                if (OldVersionBA == null)
                    OldVersionBA = new Version(e.Version.ToString());
                else
                    if (OldVersionBA < e.Version)
                        OldVersionBA = new Version(e.Version.ToString());
            };
            // The DetectRelatedBundle handler is attached above, before Detect is called, so that
            // related-bundle events raised by this detection reach it.
            if (bootstrapper.Engine != null)
                bootstrapper.Engine.Detect();

            //поиск установленных продуктов
            RegistryKey localKey = null;
            // Picks the native registry view, so that the plain MT3Sync entry is read where a
            // 64-bit system keeps native entries.
            if (Environment.Is64BitOperatingSystem)
                localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            else
                localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);

            // The plain MT3Sync key has no GUID suffix; GetMsisFromReg skips it because its name
            // does not parse as a GUID, so only this block handles it.
            RegistryKey oldKey = localKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + "MT3Sync");
            if (oldKey != null)
            {
                // This package is typed MSI_EXE and gets its ProductCode and UninstallString from
                // a bundle registration found below, not from the MT3Sync key.
                MsiPackage oldPackage = new MsiPackage();
                oldPackage.Type = PackageType.MSI_EXE;
                // UninstallPath holds the install folder here; it is used as InstallLocation after
                // a trailing backslash is added.
                string sPath = oldKey.GetValue("UninstallPath").ToString();

                Version newV = new Version();
                // A parsable version is stored in normalized form, for example "03.1.0" becomes
                // "3.1.0"; text that does not parse is kept as written.
                if (Version.TryParse(oldKey.GetValue("Version").ToString(), out newV))
                {
                    oldPackage.Version = newV.ToString();
                }
                else
                {
                    oldPackage.Version = oldKey.GetValue("Version").ToString(); ;
                }
                
                oldPackage.InstallLocation = sPath;
                if (!oldPackage.InstallLocation.EndsWith(@"\"))
                    oldPackage.InstallLocation += @"\";

                // Bundle registrations are searched in the 32-bit view only, whatever the
                // operating system.
                localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                RegistryKey NSISKey = localKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\");
                // Looks for a bundle registration, marked by a BundleUpgradeCode value, that has a
                // fixed display name and a non-empty UninstallString. If several entries match,
                // the last one enumerated supplies the values.
                foreach (string subKeyName in NSISKey.GetSubKeyNames())
                {
                    // Subkeys with no values are skipped, because empty uninstall keys cannot
                    // describe a product.
                    if (NSISKey.OpenSubKey(subKeyName).GetValueNames().Length == 0) continue;
                    if (NSISKey.OpenSubKey(subKeyName).GetValueNames().Contains("BundleUpgradeCode"))
                    {
                        if (NSISKey.OpenSubKey(subKeyName).GetValueNames().Contains("DisplayName"))
                            if (NSISKey.OpenSubKey(subKeyName).GetValue("DisplayName", string.Empty).ToString().Equals("Подсистема обмена данными", StringComparison.OrdinalIgnoreCase))
                            {
                                if (NSISKey.OpenSubKey(subKeyName).GetValueNames().Contains("UninstallString"))
                                    if (!string.IsNullOrEmpty(NSISKey.OpenSubKey(subKeyName).GetValue("UninstallString", string.Empty).ToString()))
                                    {
                                        oldPackage.UninstallString = NSISKey.OpenSubKey(subKeyName).GetValue("UninstallString").ToString();
                                        // The registration's subkey name, which is the bundle
                                        // code, is used as the ProductCode of this package.
                                        oldPackage.ProductCode = subKeyName;
                                    }

                            }
                    }
                }
                // The package is recorded only when a matching bundle registration gave it an
                // uninstall command. Otherwise the plain MT3Sync key is treated as left over and
                // deleted.
                if (!string.IsNullOrEmpty(oldPackage.UninstallString))
                {
                    oldPackage.ProductType = ProductType.Mt3Sync;
                    OldMsis.Add(oldPackage, true);
                }
                else
                {
                    DeleteOldMt3SyncKey(ProductType.Mt3Sync);
                }

            }

            // Registry MSIs are collected before services are scanned, so a service found in an
            // MSI folder attaches to that package and does not become a separate ObmetroInstallInfo.
            GetMsisFromReg();

            //поиск служб которые могут оказаться синхронизаторами obmetro
            //Налию имя и закидываем в OldRplsInfo, в дальнейшем если эта служба приблизительно 
            //совпадает с которой-нибудь в нашей директории инсталяции Msi то сопоставляем их и 
            //полнимаем
            //поиск установленных служб
            ManagementObjectCollection managementObjectCollection = null;
            // Every Win32_Service instance is read so that services running obmetro_Sheduler.exe
            // can be tied to install folders.
            try
            {
                ManagementClass managementClass = new ManagementClass("Win32_Service");
                managementObjectCollection = managementClass.GetInstances();
            }
            catch (NotImplementedException)
            {
                // Mono has no WMI (the class throws when made): no service is matched, and the
                // registry findings stay.
            }
            catch (ManagementException)
            {
                // When WMI fails, everything found so far is discarded and the constructor stops.
                // FindRegKey, the config reading and DeleteBrokenProdKeys are then not run.
                OldMsis.Clear();
                OldRplsInfo.Clear();

                // The warning is shown only when a setup configuration name was given.
                if (!string.IsNullOrEmpty(setupConfigName))
                    if (MessageBox.Show("Внимание - нет возможности работать с установлеными программами.\r\nПоскольку системная служба WMI не работает на вашем компьютере! Для исправления ситуации обратитесь к системному администратору.\r\nХотите перейти по ссылке и узнать больше?", "Служба WMI не работает на вашем компьютере", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        System.Diagnostics.Process.Start(@"http://blogs.technet.com/b/askperf/archive/2009/04/13/wmi-rebuilding-the-wmi-repository.aspx");
                    
                // Returning here leaves CurVersion and OldVersionBA set but both dictionaries
                // empty.
                return;
                
            }

            // Both the quoted and the unquoted form of the path are accepted, for example
            // "\"C:\Obmetro\obmetro_Sheduler.exe\"" and C:\Obmetro\obmetro_Sheduler.exe.
            if (managementObjectCollection != null)
            foreach (ManagementObject managementObject in managementObjectCollection)
                if (managementObject.GetPropertyValue("PathName") != null)
                    if (managementObject.GetPropertyValue("PathName").ToString().EndsWith("obmetro_Sheduler.exe\"", StringComparison.OrdinalIgnoreCase) ||
                        managementObject.GetPropertyValue("PathName").ToString().EndsWith("obmetro_Sheduler.exe", StringComparison.OrdinalIgnoreCase))
                    {
                        // Quotes are removed so the text can be used as a file path, for example
                        // "\"C:\Obmetro\obmetro_Sheduler.exe\"" becomes C:\Obmetro\obmetro_Sheduler.exe.
                        string IdExePath = managementObject.GetPropertyValue("PathName").ToString().Replace("\"", "");
                        // Services whose executable no longer exists on disk are ignored.
                        if (File.Exists(IdExePath))
                        {
                            // The service Name property is the short service name that is stored
                            // as ServiceName.
                            string name = managementObject.GetPropertyValue("Name").ToString();
                            // Removing the exe name leaves the folder with a trailing backslash,
                            // for example C:\Obmetro\. This matches the trailing-backslash form kept
                            // in InstallLocation. Replace is case-sensitive, so a differently
                            // cased exe name stays in the path.
                            var path = System.IO.Path.GetFullPath(IdExePath.Replace("obmetro_Sheduler.exe", string.Empty));

                            // An install that an earlier service in this loop has already added
                            // only takes the newer service name; no second record is made.
                            var oldSyncForService = OldRplsInfo.Keys.FirstOrDefault(i => i.InstallLocation.Equals(path, StringComparison.OrdinalIgnoreCase));
                            if (oldSyncForService != null) //update name
                            {
                                oldSyncForService.ServiceName = name;
                                continue;
                            }

                            // MSIs were collected before this loop, so a service in an MSI's
                            // folder is attached to that package instead of becoming an
                            // ObmetroInstallInfo.
                            var oldMsiForService = OldMsis.Keys.FirstOrDefault(p => p.InstallLocation.Equals(path, StringComparison.OrdinalIgnoreCase));
                            if (oldMsiForService != null) //update service name
                            {
                                oldMsiForService.ServiceName = name;
                                continue; //skip if Msi already has service   
                            }

                            //add to cache
                            oldSyncForService = new ObmetroInstallInfo();
                            // The folder from GetFullPath already ends with a backslash in the
                            // usual case; the check below keeps the rule if it does not.
                            oldSyncForService.InstallLocation = path;
                            if (!oldSyncForService.InstallLocation.EndsWith(@"\"))
                            {
                                oldSyncForService.InstallLocation += @"\";
                            }
                            // The version comes from the executable's version resource, because a
                            // service has no uninstall entry to read it from.
                            oldSyncForService.Version = System.Diagnostics.FileVersionInfo.GetVersionInfo(IdExePath).FileVersion;
                            oldSyncForService.ServiceName = name;
                            // The type is left undefined here; the config-reading loop below
                            // decides it.
                            oldSyncForService.ProductType = ProductType.Undefined; //это СО
                            // Added as true; the loop below may set it to false depending on
                            // setupConfigName.
                            OldRplsInfo.Add(oldSyncForService, true);
                        }
                    }

            // Both views are searched, 32-bit first. Each call can set RegKey on a service-found
            // install or delete an uninstall entry whose path is gone.
            localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            FindRegKey(localKey);
            localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            FindRegKey(localKey);
            

            //определим что за продукт по самому поиск ведомого по тексту конфига
            XmlDocument document = new XmlDocument();
            // Enumerates a copy of the keys so that the dictionary's values can be reassigned
            // inside the loop. The single XmlDocument is reloaded for each folder.
            foreach (MsiPackage oldMsi in OldMsis.Keys.ToList())
            {
                try
                {
                    // The config file is read from the install folder; a missing or malformed file
                    // lands in the catch and leaves the package unchanged.
                    document.Load(Path.Combine(oldMsi.InstallLocation, @"cyrobex.dll.config"));
                    // The four plugin names come from the first two UsePlugin elements of the
                    // first two Mode elements under DataLayer.
                    string sDataProviderMod = document.DocumentElement.SelectSingleNode("/configuration/SynchronizationMT/DataLayer/Mode[1]/UsePlugin[1]").Attributes["Name"].Value;
                    string sDataPluginMod = document.DocumentElement.SelectSingleNode("/configuration/SynchronizationMT/DataLayer/Mode[1]/UsePlugin[2]").Attributes["Name"].Value;
                    string sMetaDataProviderMod = document.DocumentElement.SelectSingleNode("/configuration/SynchronizationMT/DataLayer/Mode[2]/UsePlugin[1]").Attributes["Name"].Value;
                    string sMetaDataPluginMod = document.DocumentElement.SelectSingleNode("/configuration/SynchronizationMT/DataLayer/Mode[2]/UsePlugin[2]").Attributes["Name"].Value;

                    // If any of the four plugins is named "Sync transport", the install is a
                    // ProductType.Mt3Sync, unless a type was already set.
                    if (sDataProviderMod.Equals("Sync transport", StringComparison.OrdinalIgnoreCase) ||
                        sDataPluginMod.Equals("Sync transport", StringComparison.OrdinalIgnoreCase) ||
                        sMetaDataProviderMod.Equals("Sync transport", StringComparison.OrdinalIgnoreCase) ||
                        sMetaDataPluginMod.Equals("Sync transport", StringComparison.OrdinalIgnoreCase))
                    {
                        // A type set earlier, for example from a registry prefix, is never
                        // overwritten here.
                        if (oldMsi.ProductType == ProductType.Undefined)
                            oldMsi.ProductType = ProductType.Mt3Sync; //Продукт - Ведомый MT3 OBMETRO
                    }
                    // Reached when the plugin check set no type; the node id then separates the
                    // central node from a distributor.
                    if (oldMsi.ProductType == ProductType.Undefined)
                    {
                        // ObmetroNodeId 1 means the central node (ReplicationCO). Any other value
                        // means a distributor. A non-numeric value throws and is ignored.
                        long nodeId = long.Parse(document.SelectSingleNode(@"/configuration/asmSettings/add[@key='ObmetroNodeId']").Attributes["value"].Value);
                        // For example, a value of "1" gives ReplicationCO and "7" gives
                        // ReplicationDistr.
                        oldMsi.ProductType = nodeId == 1 ? ProductType.ReplicationCO : ProductType.ReplicationDistr;
                    }
                }
                catch
                {
                    //ничего не менять если файла не существует или формат неверен
                }

                // Marks entries that do not belong to the product being set up. For example, a
                // setupConfigName containing "MT3Sync" sets every non-Mt3Sync package to false.
                if (setupConfigName.Contains("MT3Sync") && oldMsi.ProductType != ProductType.Mt3Sync)
                    OldMsis[oldMsi] = false;
                // With a name containing "ObmetroDistr", every package that is not
                // ReplicationDistr is set to false.
                if (setupConfigName.Contains("ObmetroDistr") && oldMsi.ProductType != ProductType.ReplicationDistr)
                    OldMsis[oldMsi] = false;
            }

            // Same type detection and flag rules as the MSI loop above, applied to the
            // service-found installs, which always start as Undefined.
            foreach (ObmetroInstallInfo ri in OldRplsInfo.Keys.ToList())
            {
                try
                {
                    // A failing load or a missing XML node throws into the catch below, and ri
                    // keeps its current type.
                    document.Load(Path.Combine(ri.InstallLocation, @"cyrobex.dll.config"));
                    string sDataProviderMod = document.DocumentElement.SelectSingleNode("/configuration/SynchronizationMT/DataLayer/Mode[1]/UsePlugin[1]").Attributes["Name"].Value;
                    string sDataPluginMod = document.DocumentElement.SelectSingleNode("/configuration/SynchronizationMT/DataLayer/Mode[1]/UsePlugin[2]").Attributes["Name"].Value;
                    string sMetaDataProviderMod = document.DocumentElement.SelectSingleNode("/configuration/SynchronizationMT/DataLayer/Mode[2]/UsePlugin[1]").Attributes["Name"].Value;
                    string sMetaDataPluginMod = document.DocumentElement.SelectSingleNode("/configuration/SynchronizationMT/DataLayer/Mode[2]/UsePlugin[2]").Attributes["Name"].Value;

                    // Any "Sync transport" plugin makes a still-undefined install an Mt3Sync.
                    if (sDataProviderMod.Equals("Sync transport", StringComparison.OrdinalIgnoreCase) ||
                        sDataPluginMod.Equals("Sync transport", StringComparison.OrdinalIgnoreCase) ||
                        sMetaDataProviderMod.Equals("Sync transport", StringComparison.OrdinalIgnoreCase) ||
                        sMetaDataPluginMod.Equals("Sync transport", StringComparison.OrdinalIgnoreCase))
                    {
                        if (ri.ProductType == ProductType.Undefined)
                            ri.ProductType = ProductType.Mt3Sync;
                    }
                    // Used only when the plugin check left the type undefined.
                    if (ri.ProductType == ProductType.Undefined)
                    {
                        // ObmetroNodeId 1 gives ReplicationCO, and any other value gives
                        // ReplicationDistr.
                        long nodeId = long.Parse(document.SelectSingleNode(@"/configuration/asmSettings/add[@key='ObmetroNodeId']").Attributes["value"].Value);
                        // For example, ObmetroNodeId "1" gives ReplicationCO and "12" gives
                        // ReplicationDistr.
                        ri.ProductType = nodeId == 1 ? ProductType.ReplicationCO : ProductType.ReplicationDistr;
                    }
                }
                catch
                {
                    //ничего не менять если файла не существует или формат неверен
                }
                // With a setup name containing "MT3Sync", an install of any other type is flagged
                // false.
                if (setupConfigName.Contains("MT3Sync") && ri.ProductType != ProductType.Mt3Sync)
                    OldRplsInfo[ri] = false;
                // With a setup name containing "ObmetroDistr", only ReplicationDistr installs stay
                // true.
                if (setupConfigName.Contains("ObmetroDistr") && ri.ProductType != ProductType.ReplicationDistr)
                    OldRplsInfo[ri] = false;
            }

            // Runs last, so prefix entries whose product-code key is gone are removed from the
            // registry and from OldMsis before the caller sees the results.
            DeleteBrokenProdKeys(true);
        }
        #endregion

        #region Methods

        //Поиск msi  установленных
        private void GetMsisFromReg()
        {
            // Reads the native view, the same one DeleteBrokenProdKeys and UpdateVersionForMSI use
            // for these prefixed keys.
            RegistryKey localMachineKey = null;
            if (Environment.Is64BitOperatingSystem)
                localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            else
                localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            // Each matching entry is added to OldMsis as true; a second entry with the same
            // product code becomes a separate package.
            RegistryKey uninstallKey = localMachineKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\");
            foreach (string subKeyName in uninstallKey.GetSubKeyNames())
            {
                // Entries are named prefix_guid, for example ObmetroDistr_{guid}. Only the three known
                // prefixes are considered.
                if (subKeyName.StartsWith("MT3Sync", StringComparison.OrdinalIgnoreCase) ||
                    subKeyName.StartsWith("ObmetroCO", StringComparison.OrdinalIgnoreCase) ||
                    subKeyName.StartsWith("ObmetroDistr", StringComparison.OrdinalIgnoreCase))
                {
                    // Entries with no values are skipped before any value is read.
                    if (uninstallKey.OpenSubKey(subKeyName).GetValueNames().Length == 0) continue;
                    // Without an underscore IndexOf gives -1 and the whole name is parsed, so
                    // "MT3Sync" alone fails and is skipped; "ObmetroCO_{guid}" yields the GUID.
                    Guid guid;
                    if (Guid.TryParse(subKeyName.Substring(subKeyName.IndexOf("_") + 1), out guid))
                    {
                        // ProductCode is the GUID in braces, for example
                        // {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}, which is how the matching
                        // product key is named.
                        MsiPackage package = new MsiPackage();
                        package.Type = PackageType.MSI;
                        package.ProductCode = guid.ToString("b");
                        package.InstallLocation = uninstallKey.OpenSubKey(subKeyName).GetValue("UninstallPath", string.Empty).ToString();
                        // A missing UninstallPath gives an empty string, which becomes a lone
                        // backslash.
                        if (!package.InstallLocation.EndsWith(@"\"))
                            package.InstallLocation += @"\";
                        package.Version = uninstallKey.OpenSubKey(subKeyName).GetValue("Version", string.Empty).ToString();
                        package.UpgradeCode = uninstallKey.OpenSubKey(subKeyName).GetValue("UpgradeCode").ToString();
                        // When no uninstall key is named by the product code, the MSI is removed
                        // through msiexec, for example "MsiExec.exe /X{guid}"; otherwise that
                        // key's own UninstallString is used.
                        if (uninstallKey.OpenSubKey(package.ProductCode) == null)
                            package.UninstallString = string.Format("MsiExec.exe /X{0}", package.ProductCode);
                        else
                            package.UninstallString = uninstallKey.OpenSubKey(package.ProductCode).GetValue("UninstallString", string.Empty).ToString();

                        // The type comes from the prefix: MT3Sync, then ObmetroDistr, otherwise ObmetroCO.
                        ProductType productType = subKeyName.StartsWith("MT3Sync", StringComparison.OrdinalIgnoreCase) ?
                            ProductType.Mt3Sync : subKeyName.StartsWith("ObmetroDistr", StringComparison.OrdinalIgnoreCase) ?
                                ProductType.ReplicationDistr : ProductType.ReplicationCO;

                        package.ProductType = productType;

                        // Packages found here are typed by prefix, so the config check in the
                        // constructor does not change their type.
                        OldMsis.Add(package, true);
                    }
                }
            }

        }

        /// <summary>Поиск в реестре установленных ранее ведомых OBMETRO 3.1, инсталируемых пользователем.
        /// Нужно для того чтобы отследить файлы с локальными URP, которые переходят на новую установку.
        /// </summary>
        private void FindRegKey(RegistryKey baseKey)
        {
            // The three blocks are tried in order, and the first one that deletes an entry or
            // matches an install ends the method.
            RegistryKey CO_Key = baseKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + "ST - Репликация(МТ3)");
            // The UninstallString is used as a path: either an uninstaller file or a folder.
            if (CO_Key != null && CO_Key.GetValue("UninstallString") != null)
            {
                string oldInstallPath = CO_Key.GetValue("UninstallString").ToString();
                // A path that exists neither as a file nor as a folder means the product is gone,
                // so the uninstall entry is deleted in both views and the search stops.
                if (!File.Exists(oldInstallPath) && !Directory.Exists(oldInstallPath))
                {
                    ClearNSISRegistry(ProductType.Mt3Sync);
                    return;
                }

                // The exact comparison means a folder with any other attribute also set, such as
                // ReadOnly, is treated like a file and its parent folder is taken.
                if (File.GetAttributes(oldInstallPath) != FileAttributes.Directory)
                    oldInstallPath = Path.GetDirectoryName(oldInstallPath);

                // InstallLocation ends with a backslash, so GetDirectoryName yields the folder
                // itself, for example C:\Obmetro\ gives C:\Obmetro. That is compared with the
                // uninstaller's folder.
                var oldSyncFound = OldRplsInfo.Keys.FirstOrDefault(i => Path.GetDirectoryName(i.InstallLocation).Equals(oldInstallPath, StringComparison.OrdinalIgnoreCase));

                // Only an install already found through its service gets RegKey; an uninstall
                // entry with no matching service is left alone.
                if (oldSyncFound != null)
                {
                    // The stored RegKey is the path below HKLM, without the hive, valid for
                    // whichever view this call received.
                    oldSyncFound.RegKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + "ST - Репликация(МТ3)";
                    return;
                }
            }
            //если не нашли, то от старой
            CO_Key = baseKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + "ST - Репликация");
            if (CO_Key != null && CO_Key.GetValue("UninstallString") != null)
            {
                // Same steps as the block above: a missing path deletes the entry, and an existing
                // one is matched against install folders.
                string oldInstallPath = CO_Key.GetValue("UninstallString").ToString();
                if (!File.Exists(oldInstallPath) && !Directory.Exists(oldInstallPath))
                {
                    // ClearNSISRegistry maps ReplicationCO to this same key name and deletes it in
                    // both views.
                    ClearNSISRegistry(ProductType.ReplicationCO);
                    return;
                }
                if (File.GetAttributes(oldInstallPath) != FileAttributes.Directory)
                    oldInstallPath = Path.GetDirectoryName(oldInstallPath);

                // Compares folders without the trailing backslash, for example C:\Obmetro\ becomes
                // C:\Obmetro before comparison.
                var oldSyncFound = OldRplsInfo.Keys.FirstOrDefault(i => Path.GetDirectoryName(i.InstallLocation).Equals(oldInstallPath, StringComparison.OrdinalIgnoreCase));

                if (oldSyncFound != null)
                {
                    oldSyncFound.RegKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + "ST - Репликация";
                    return;
                }

            }
            //СО дистрибутор?
            CO_Key = baseKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + "ST - Репликация");
            // The same key name and path checks are used as in the block above.
            if (CO_Key != null && CO_Key.GetValue("UninstallString") != null)
            {
                string oldInstallPath = CO_Key.GetValue("UninstallString").ToString();
                if (!File.Exists(oldInstallPath) && !Directory.Exists(oldInstallPath))
                {
                    // ClearNSISRegistry maps ReplicationDistr to the same key name it uses for
                    // ReplicationCO.
                    ClearNSISRegistry(ProductType.ReplicationDistr);
                    return;
                }
                if (File.GetAttributes(oldInstallPath) != FileAttributes.Directory)
                    oldInstallPath = Path.GetDirectoryName(oldInstallPath);

                // A match sets RegKey on the first install whose folder equals the uninstaller's
                // folder.
                var oldSyncFound = OldRplsInfo.Keys.FirstOrDefault(i => Path.GetDirectoryName(i.InstallLocation).Equals(oldInstallPath, StringComparison.OrdinalIgnoreCase));

                if (oldSyncFound != null)
                {
                    oldSyncFound.RegKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + "ST - Репликация";
                    return;
                }
            }
        }

        //Удалить ключи в реестре как будто продукта не было
        //ключ с реестра
        public void ClearNSISRegistry(ProductType type)
        {
            // Each product type maps to one fixed uninstall key name; ReplicationCO and
            // ReplicationDistr share the same key name.
            string regKeyName = string.Empty;
            switch (type)
            {
                case ProductType.ReplicationCO:
                    regKeyName = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + "ST - Репликация";
                    break;
                case ProductType.Mt3Sync:
                    regKeyName = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + "ST - Репликация(МТ3)";
                    break;
                case ProductType.ReplicationDistr:
                    regKeyName = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + "ST - Репликация";
                    break;
                // Undefined, or any type not listed, deletes nothing.
                case ProductType.Undefined:
                default:
                    return;
                    
            }

            // The key is removed from the 32-bit view and then from the 64-bit view, so it is gone
            // whichever view held it.
            RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            // The key is opened writable only to test that it exists; DeleteSubKey works on the
            // base key by full path.
            if (localKey.OpenSubKey(regKeyName, true) != null)
            {
                localKey.DeleteSubKey(regKeyName);
                // Flush makes the deletion be written to the registry before the method returns.
                localKey.Flush();
            }
            localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            if (localKey.OpenSubKey(regKeyName, true) != null)
            {
                localKey.DeleteSubKey(regKeyName);
                localKey.Flush();
            }
        }

       /// <summary>
       /// Removes prefix_productCode uninstall entries whose product-code key no longer exists, and
       /// drops the matching packages from OldMsis.
       /// </summary>
       public void DeleteBrokenProdKeys(bool deleteInMemory = true)
        {
            // Uses the native view, where GetMsisFromReg found these entries.
            RegistryKey localMachineKey = null;
            if (Environment.Is64BitOperatingSystem)
                localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            else
                localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            // Packages to drop are collected first, because OldMsis cannot be changed while its
            // keys are being enumerated.
            List<MsiPackage> delPacks = new List<MsiPackage>();
            foreach (MsiPackage p in OldMsis.Keys)
            {
                // An entry counts as broken when the prefixed key exists but the key named by the
                // product code alone does not.
                if (localMachineKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + @"\" + @"MT3Sync" + "_" + p.ProductCode) != null
                    && localMachineKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + @"\" + p.ProductCode) == null)
                {
                    localMachineKey.DeleteSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + @"\" + @"MT3Sync" + "_" + p.ProductCode);
                    // Only the first matching prefix is handled for each package, because the
                    // checks are chained with else if.
                    delPacks.Add(p);
                }
                else if (localMachineKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + @"\" + @"ObmetroCO" + "_" + p.ProductCode) != null
                    && localMachineKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + @"\" + p.ProductCode) == null)
                {
                    localMachineKey.DeleteSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + @"\" + @"ObmetroCO" + "_" + p.ProductCode);
                    delPacks.Add(p);
                }
                else if (localMachineKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + @"\" + @"ObmetroDistr" + "_" + p.ProductCode) != null
                    && localMachineKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + @"\" + p.ProductCode) == null)
                {
                    localMachineKey.DeleteSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + @"\" + @"ObmetroDistr" + "_" + p.ProductCode);
                    delPacks.Add(p);
                }
            }

            // Removal happens after the loop has finished, for the reason given at delPacks.
            foreach (MsiPackage p in delPacks)
                OldMsis.Remove(p);
        }

        /// <summary> Проверяем на сущестовование устнановленного bundle MT3 sync кэшированного
        /// </summary>
        /// <param name="bundleCode"></param>
        /// <returns></returns>
        public bool CheckMt3SyncBundleCode(string bundleCode)
        {
            // Looks only in the 32-bit view, where the constructor also searches bundle
            // registrations.
            var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            //в Ветви кэшированных узнаем версию ЦО
            if (localKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + @"\" + bundleCode) != null
                         && localKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + @"\" + bundleCode).GetValueNames().Length != 0)
                return true;
            
            return false;
        }
        /// <summary> Удаление ветви со старой реестра 
        /// </summary>
        /// <param name="type"></param>
        ///
        public void DeleteOldMt3SyncKey(ProductType type)
        {
            // The key name is the bare prefix with no GUID, the form the constructor checks for
            // the MT3Sync product.
            string regKeyName = string.Empty;
            switch (type)
            {
                case ProductType.ReplicationCO:
                    regKeyName = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + "ObmetroCO";
                    break;
                case ProductType.Mt3Sync:
                    regKeyName = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + "MT3Sync";
                    break;
                case ProductType.ReplicationDistr:
                    regKeyName = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + "ObmetroDistr";
                    break;
                // Undefined or any unlisted type deletes nothing.
                case ProductType.Undefined:
                default:
                    return;

            }
            // Deletes in the native view only, the same view the constructor reads the plain
            // MT3Sync key from.
            RegistryKey localMachineKey = null;
            if (Environment.Is64BitOperatingSystem)
                localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            else
                localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            // Deletion is attempted only when the key exists.
            if (localMachineKey.OpenSubKey(regKeyName) != null)
            {
                localMachineKey.DeleteSubKey(regKeyName);
            }
        }

        /// <summary>
        /// Writes newVersion into two places: the Version value of the prefix_productCode key and
        /// the DisplayVersion value of the product-code key.
        /// </summary>
        public void UpdateVersionForMSI(MsiPackage msi, string newVersion)
        {
            RegistryKey localMachineKey = null;
            if (Environment.Is64BitOperatingSystem)
                localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            else
                localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            // The uninstall key is opened read-only; the two product keys below are opened
            // writable.
            RegistryKey uninstallKey = localMachineKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\");

            string subKeyName = string.Empty;
            // The prefix is taken from the package's type, so a package with an undefined type is
            // left unchanged.
            switch (msi.ProductType)
            {
                case ProductType.ReplicationCO:
                    subKeyName = "ObmetroCO";
                    break;
                case ProductType.Mt3Sync:
                    subKeyName = "MT3Sync";
                    break;
                case ProductType.ReplicationDistr:
                    subKeyName = "ObmetroDistr";
                    break;
                case ProductType.Undefined:
                default:
                    return;
            }

            // For example, a ReplicationDistr package with product code {guid} uses the key
            // ObmetroDistr_{guid}.
            string key = subKeyName + "_" + msi.ProductCode;

            // Both keys are opened writable so that SetValue can update them.
            RegistryKey currentUninstallKey = uninstallKey.OpenSubKey(key, true);
            RegistryKey prodKey = uninstallKey.OpenSubKey(msi.ProductCode, true);
            // Nothing is written unless both keys exist.
            if (currentUninstallKey == null || prodKey == null)
                return;

            // Values are only replaced, never created: a key without Version or DisplayVersion is
            // left as it is.
            if(currentUninstallKey.GetValueNames().Contains("Version"))
                currentUninstallKey.SetValue("Version", newVersion);
            if (prodKey.GetValueNames().Contains("DisplayVersion"))
                prodKey.SetValue("DisplayVersion", newVersion);

        }

        /// <summary>
        /// Удаление значений с записями от наших программ в раздел InstalledFolders реестра
        /// </summary>
        /// <param name="path"></param>
        internal void DeleteReplicationFoldersInReg(string path)
        {
            // Uses the native view, where Installer\Folders holds one value per folder path.
            RegistryKey localKey = null;
            if (Environment.Is64BitOperatingSystem)
                localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            else
                localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);

            // The Folders key is opened writable so values can be deleted while walking it.
            RegistryKey replicationFolders = localKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\Folders", true);
            // GetValueNames returns an array taken before the loop, so deleting values inside the
            // loop does not disturb the enumeration.
            foreach (string valueName in replicationFolders.GetValueNames())
            {
                // Every path starting with the given prefix is removed, for example "C:\Obmetro\" also
                // removes "C:\Obmetro\Logs\". The comparison is case-sensitive.
                if (valueName.StartsWith(path))
                {
                    // Only the value is removed; the folder on disk is not touched.
                    replicationFolders.DeleteValue(valueName);
                }
            }
        }
    }

        #endregion
}
