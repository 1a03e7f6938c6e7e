namespace UI
{
    public static class SetupConsts
    {
        /// <summary>
        /// Settings files, relative to the install folder, that are carried from a backup or from
        /// another copy into a fresh install.
        /// </summary>
        public static readonly string[] ConfigFiles =
        {
            "cyroBex.dll.config",
            "cyroBex.dll.log4net",
            "Localizations.xml",
            "obmetro_Client.exe.config",
            "obmetro_GUI.exe.config",
            "obmetro_Sheduler.exe.config",
            "obmetro_MSSQLTransport.dll.config",
            "obmetro_FTPTransport.dll.config",
            "ReplicationTree.xml",
            "Sheduler.xml",
            @"MT\obmetro_SQLiteTransport.dll.config",
            @"Synchronization\Config\obmetro_SyncTransport.dll.config"
        };
    }
}
