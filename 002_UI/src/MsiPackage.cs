namespace UI
{
    /// <summary>
    /// A package of the product: one listed in the bundle (BootstrapperApplicationData.xml) or one
    /// found installed in the uninstall registry.
    /// </summary>
    public class MsiPackage
    {
        /// <summary>Package id in the bundle, e.g. MT3Sync64.</summary>
        public string Id;
        public PackageType Type;
        public ProductType ProductType = ProductType.Undefined;
        /// <summary>Braced GUID, e.g. {6F9619FF-8B86-D011-B42D-00CF4FC964FF}.</summary>
        public string ProductCode;
        public string UpgradeCode;
        public string Version;
        /// <summary>Install folder with a trailing backslash.</summary>
        public string InstallLocation;
        public string UninstallString;
        public string ServiceName;
    }
}
