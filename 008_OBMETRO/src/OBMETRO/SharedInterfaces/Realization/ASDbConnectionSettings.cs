/*
 * Holds the name, path, database version, credentials and version settings for one
 * accounting-system database connection. The public constructor accepts only server versions 8.1,
 * 8.2 or Undefined and rejects any other value with a localized ArgumentException.
 */
namespace OBMETRO.SharedInterfaces.Realization
{
    public class ASDbConnectionSettings
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string DbVersion { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public TradeManagementVersion TMVersion { get; set; }
        /// <summary>
        /// Версия системы
        /// </summary>
        public AccountSystemVersion ServerVersion { get; set; }
        /// <summary>
        /// путь к папке для обмена данными
        /// </summary>
        public string DataExchangePath { get; set; }
        private ASDbConnectionSettings()
        {
        }
        public ASDbConnectionSettings(string name, string path, string dbVersion, AccountSystemVersion serverVersion)
        {
            Name = name;
            Path = path;
            DbVersion = dbVersion;

            // Any other AccountSystemVersion value stops construction before ServerVersion is
            // assigned, so a constructed instance never holds such a value.
            if (serverVersion != AccountSystemVersion.V_8_1 && serverVersion != AccountSystemVersion.V_8_2 &&
                serverVersion != AccountSystemVersion.Undefined)
            {
                throw new System.ArgumentException(ResourcesManager.Instance().GetMember("wizard_MtSyncForm", "ErrorServerASMustBeVersion8orLater", true));
            }

            ServerVersion = serverVersion;
        }
        /// <summary>
        /// Only the name is shown, for example in list controls; a null Name yields an empty
        /// string.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}", Name);
        }
    }
}
