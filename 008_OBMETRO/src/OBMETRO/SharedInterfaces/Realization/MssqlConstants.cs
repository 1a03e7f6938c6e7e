/*
 * Holds the MS SQL transport's plugin name, which is used for resource and log lookups, two
 * threshold versions and a settable static protocol version.
 */
using System;

namespace OBMETRO.SharedInterfaces.Realization
{
    public class MssqlConstants
    {
        public static readonly Version SetsFromVersion = new Version("2.8.0.5");
        public static SyncProtocolVersion ProtocolVersion;
        public static readonly Version AttributesBaseVersion = new Version("2.10.2.4");
        public static readonly string PluginName = "obmetro_MSSQLTransport";
    }
}
