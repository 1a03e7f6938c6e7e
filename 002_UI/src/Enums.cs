/*
 * Lists the product, package, wizard step and setup action kinds used by the installer UI.
 */
namespace UI
{
    public enum ProductType
    {
        ReplicationCO,
        Mt3Sync,
        ReplicationDistr,
        Undefined
    }

    public enum PackageType
    {
        EXE,
        MSI,
        MSP,
        MSU,
        MSI_EXE
    }
    public enum StepType
    {
        Bootstrap,
        DemoDirect,
        Direct,
        ReplicationCO,
        ReplicationDistr,
        InstallNew,
        UpdateOrRestore,
        Delete,
        None
    }
    public enum SetupActions
    {
        InstallNew,
        ReInstallNSIS,
        ReInstallMSI,
        Update,
        Uninstall,
        /// <summary>
        /// Implicit values follow declaration order, so None is 5 and Downgrade 6; inserting a
        /// member shifts every later value.
        /// </summary>
        None,
        Downgrade,
        Restore,
        More,
        RemoveCopySelect,
        ExternalDBPage,
        ExternalDBInstallPage
    }
}
