/*
 * Reads BootstrapperApplicationData.xml from the folder of the running assembly and turns each
 * WixPackageProperties element into an MsiPackage in Data.Packages, in document order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace UI
{
    /// <summary>
    /// The bundle's description that Burn writes as BootstrapperApplicationData.xml beside the
    /// bootstrapper application: one WixPackageProperties element per package.
    /// </summary>
    public class BootstrapperData
    {
        public const string FileName = "BootstrapperApplicationData.xml";
        private const string Namespace = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData";

        public class BundleInfo
        {
            public List<MsiPackage> Packages = new List<MsiPackage>();
        }

        public BundleInfo Data { get; private set; }

        public BootstrapperData()
        {
            Data = new BundleInfo();
            XmlDocument document = new XmlDocument();
            // The path comes from the assembly's own location, not the working directory;
            // XmlDocument.Load throws when the file is absent, so the constructor fails rather
            // than returning an empty list.
            document.Load(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), FileName));
            XmlNamespaceManager ns = new XmlNamespaceManager(document.NameTable);
            // The elements are in this namespace, so the XPath has to use the ba prefix;
            // unprefixed names would match nothing.
            ns.AddNamespace("ba", Namespace);
            foreach (XmlElement node in document.SelectNodes("/ba:BootstrapperApplicationData/ba:WixPackageProperties", ns))
            {
                // GetAttribute returns an empty string for a missing attribute, and any
                // PackageType other than Msi (compared without case), an empty one included,
                // becomes EXE.
                Data.Packages.Add(new MsiPackage
                {
                    Id = node.GetAttribute("Package"),
                    Type = node.GetAttribute("PackageType").Equals("Msi", StringComparison.OrdinalIgnoreCase) ? PackageType.MSI : PackageType.EXE,
                    ProductCode = node.GetAttribute("ProductCode"),
                    UpgradeCode = node.GetAttribute("UpgradeCode"),
                    Version = node.GetAttribute("Version")
                });
            }
        }
    }
}
