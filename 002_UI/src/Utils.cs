/*
 * Holds a fixed catalogue of stored procedures with hashes of their known versions, and reads a
 * procedure's current definition from SQL Server to hash it. GetSPText joins the text rows
 * returned by sp_helptext, and GetSPHash passes that text through the private MD5 helper. The
 * resulting 32-character uppercase hex string has the same form as the keys in each Versions
 * dictionary. All members are static, and the only state is the Procedures list, built once when
 * the class is first used.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;

namespace UI
{
    class Utils
    {
        /// <summary>
        /// Holds six entries, one per procedure, and each Versions dictionary maps a hash to a
        /// timestamp. Several hashes may share a timestamp, but a hash repeated within one
        /// dictionary makes the collection initializer throw ArgumentException, so Utils would fail
        /// with TypeInitializationException on first use. The list and dictionaries are public and
        /// mutable, so any caller's change is seen by all later readers.
        /// </summary>
        public static List<StoredProcedure> Procedures = new List<StoredProcedure>
        {
            // obmetro_getContextCondition
            new StoredProcedure
            {
                // isUpdate is false in all six entries, and Filename holds a script path that no
                // method here reads.
                Name = "sp_obmetro_getContextCondition",
                Filename = "$/Replication/REL/src/DB/scripts/obmetro_getContextCondition.sql",
                isUpdate = false,
                Versions = new Dictionary<string, DateTime>
                {
                    { "21D5C2F2254C6F342C790C435A2EED5C", new DateTime(2013, 3, 20, 14, 33, 7) },
                    { "3E454047CCE36B44C66A84878CA30130", new DateTime(2013, 2, 20, 11, 13, 18) },
                    { "107AB164B12843D79BBF9275540D5CC2", new DateTime(2012, 9, 21, 9, 58, 25) },
                    { "7610789310CA79AFF22B9DC28985C094", new DateTime(2012, 7, 9, 10, 6, 20) },
                    { "6AC595ACFF8339D2251AD746824772E5", new DateTime(2013, 1, 31, 10, 16, 47) },
					{ "5F2A64CEC01A22B5E36318D33E6F6506", new DateTime(2011, 11, 01, 12, 0, 0) },
				}
            },
            // obmetro_getSyncData
            new StoredProcedure
            {
                Name = "sp_obmetro_getsyncdata",
                Filename = "$/Replication/REL/src/DB/scripts/obmetro_getSyncData.sql",
                isUpdate = false,
                Versions = new Dictionary<string, DateTime>
                {
                    { "1126788987B0C461D6113427680C6812", new DateTime(2015, 5, 28, 10, 46, 56) },
                    { "D376EA9D251B148DB8AFDA104D7A4D50", new DateTime(2014, 6, 24, 15, 29, 8) },
                    { "0253F5EC0E75D3641874688EF7AB70BF", new DateTime(2014, 4, 1, 11, 18, 50) },
                    { "B7B31DCE2CFE3B7B8BD1D686CD3FFC09", new DateTime(2014, 3, 27, 13, 43, 44) },
                    { "1BFD24F76805A973EC9E48112226900C", new DateTime(2014, 3, 14, 9, 5, 44) },
                    { "B3E461EE06392C4794E7E96B47917A5D", new DateTime(2014, 3, 14, 9, 2, 11) },
                    { "10EE2F441889CD144F495EE06B14626F", new DateTime(2014, 3, 12, 16, 1, 53) },
                    { "206F2ED75BF1B4E728CB2DC9711AC88F", new DateTime(2013, 11, 13, 16, 31, 0) },
                    { "0D40EE8633932D28EC0B93AF43B87128", new DateTime(2013, 7, 17, 16, 19, 44) },
                    { "AED410204C4044C6BB34A2DD36F15CB4", new DateTime(2013, 7, 29, 13, 23, 16) },
                    { "0DEF28D8233B2AA4EAF06BDCDC43ABF9", new DateTime(2013, 6, 14, 18, 15, 55) },
                    { "6BB45922F72F0B3E5E0CB0C42F054D9E", new DateTime(2013, 2, 25, 15, 21, 19) },
                    { "D3100A25B689A94302A8A220BD6FCB4F", new DateTime(2012, 7, 9, 10, 6, 20) }
                }
            },
            // ReplQueueDocsVerstamp
            new StoredProcedure
            {
                Name = "ReplQueueDocsVerstamp",
                Filename = "$/Replication/REL/src/DB/scripts/ReplQueueDocsVerstamp.sql",
                isUpdate = false,
                Versions = new Dictionary<string, DateTime>
                {
                    { "62868059D370F2FA9A3CEC87CE001E25", new DateTime(2012, 10, 29, 10, 22, 3) },
                    { "3656C546064D47BE76139A5AFE234B17", new DateTime(2012, 7, 25, 17, 17, 39) },
                    { "FA575D492A3E0214159F0F8E37BE2967", new DateTime(2012, 7, 17, 17, 15, 0) }
                }
            },
            // sp_obmetro_searchValues
            new StoredProcedure
            {
                Name = "sp_obmetro_searchValues",
                Filename = "$/Replication/REL/src/DB/scripts/obmetro_searchValues.sql",
                isUpdate = false,
                Versions = new Dictionary<string, DateTime>
                {
                    { "681467F39F6BAB66978079FC480CA060", new DateTime(2015, 8, 6, 14, 16, 1) },
                    { "5E1C9A726BFDD96385CD91C66C49500A", new DateTime(2015, 7, 15, 15, 54, 3) },
                    { "36C9D9BB324BBFEC323BDDC6B9EC28F1", new DateTime(2015, 6, 25, 16, 48, 47) },
                    { "5FEE7D4E325451D231E5A0A4DFD95813", new DateTime(2015, 5, 14, 10, 34, 54) },
                    { "383DDCA5C4CA528B2E1A4EA6D4274BE8", new DateTime(2015, 2, 10, 15, 5, 12) },
                    { "7F106C08A0C1BFADB89373FE5F9811AA", new DateTime(2014, 12, 30, 13, 40, 47) },
                    { "6425E8D2C91B126EA60AF4DB1E497C73", new DateTime(2014, 10, 10, 16, 43, 47) },
                    { "0FE32849E1C7427A4B5775CC059F1233", new DateTime(2014, 6, 3, 10, 6, 28) },
                    { "4C11703FEA7546BBC362C0E71CE8E9D7", new DateTime(2014, 4, 17, 17, 18, 34) },
                    { "4EAAE6291389B5E64B69FBBEADC3536F", new DateTime(2013, 11, 22, 11, 5, 58) },
                    { "53D67B72F1B2357908F3DBF25ECF27C1", new DateTime(2013, 11, 7, 11, 27, 43) },
                    { "B2CD0956A232835C2781A81E3879BB3F", new DateTime(2013, 9, 3, 16, 18, 33) },
                    { "C50CD71A893574F43729128ACD1B3874", new DateTime(2013, 8, 6, 16, 28, 54) },
                    { "7732252741A9C1F9ED8F53AA7F7BE2F6", new DateTime(2013, 8, 6, 16, 28, 54) },
                    { "01E7C81E21E8D4678F23DF52EDF3A4A0", new DateTime(2012, 7, 9, 10, 6, 20) },
                    { "6E0E82412F51680167E055E0AF1EA872", new DateTime(2015, 6, 24, 16, 15, 22) },
                    { "A755E8BFAF292FF2ECC17987938E42E0", new DateTime(2015, 5, 5, 17, 40, 56) },
                    { "9C4CD4C53AD2B1BA088F9F912A1F4F6E", new DateTime(2014, 6, 2, 10, 37, 51) },
                    { "4BBCF19E6496495A16266FE5AAEC5007", new DateTime(2013, 7, 29, 16, 44, 55) },
                }
            },
            // sp_obmetro_ProcessDistributionCenters
            new StoredProcedure
            {
                Name = "sp_obmetro_ProcessDistributionCenters",
                Filename = "$/Replication/REL/src/DB/scripts/sp_obmetro_ProcessDistributionCenters.sql",
                isUpdate = false,
                Versions = new Dictionary<string, DateTime>
                {
                    { "973F279121F95A110BDE8952C1D8CDDC", new DateTime(2015, 10, 22, 11, 40, 6) },
                    { "5D308E517F9E8FBC011FD31DA83C49B4", new DateTime(2015, 4, 3, 16, 51, 16) },
                    { "36B6DAAB159C55C441FDDD4667DA45DF", new DateTime(2015, 4, 3, 16, 51, 16) },
                    { "BEA46E53CAB1E5F2C1A9E961F671A800", new DateTime(2015, 1, 31, 1, 12, 3) },
                    { "5F74BF5F8B1C08338238456CE1EB9FC8", new DateTime(2014, 5, 7, 11, 19, 39) },
                    { "D9BE4E7AADCDF84E293D74201E8DC3C8", new DateTime(2014, 4, 17, 14, 42, 1) },
                    { "ECA65395B27CD417107EF898C697B994", new DateTime(2014, 2, 25, 10, 21, 0) },
                }
            },
            // rep_GetMarketingMaterialPacketsByRoute
            new StoredProcedure
            {
                Name = "rep_GetMarketingMaterialPacketsByRoute",
                Filename = "$/Replication/REL/src/DB/scripts/rep_GetMarketingMaterialPacketsByRoute.sql",
                isUpdate = false,
                Versions = new Dictionary<string, DateTime>
                {
                    { "E6A1902754251A30FAF533ADD27A6078", new DateTime(2016, 09, 12, 13, 23, 35) },
                    { "90B66B8EE8EE84B20AD8EF7693B114D2", new DateTime(2016, 3, 10, 16, 3, 7) },
                    { "CA905AF25B059D7403904FFD9831F923", new DateTime(2015, 10, 19, 17, 1, 7) },
                    { "E537F5ADD1BD20B48F2931FE002C6E75", new DateTime(2015, 9, 23, 10, 31, 42) },
                }
            }
        };

        /// <summary>
        /// Runs sp_helptext on the given connection, which must already be open because
        /// ExecuteReader does not open it. It builds the definition by appending the first column
        /// of every row in order, with no separators added. If sp_helptext cannot find the object,
        /// the server error comes back from ExecuteReader as SqlException.
        /// </summary>
        public static string GetSPText(string sp, SqlConnection connection)
        {
            SqlDataReader result = new SqlCommand
            {
                CommandType = CommandType.StoredProcedure,
                CommandText = "sp_helptext",
                CommandTimeout = 480,
                Connection = connection,
                Parameters =
                { 
                    new SqlParameter("@objname", sp) 
                }
                
            }.ExecuteReader();

            string sql = string.Empty;

            while (result.Read())
            {
                // With no rows the result stays empty, and GetSPHash then hashes the empty string.
                sql += result.GetValue(0).ToString();
            }

            // Closes the reader so the connection can run further commands. An open reader blocks
            // other commands on the same connection unless multiple active result sets are
            // enabled.
            result.Close();

            return sql;
        }

        public static string GetSPHash(string sp, SqlConnection connection)
        {
            // The hash depends on every character of the returned text, whitespace and line breaks
            // included, so a definition that differs only in spacing gives a different hash.
            return MD5(GetSPText(sp, connection));
        }

        /// <summary>
        /// This method shares its name with the hash type, so the Create call below is fully
        /// qualified; an unqualified MD5.Create would resolve to this method.
        /// </summary>
        private static string MD5(string input)
        {
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            // Encodes as ASCII, so each non-ASCII character is hashed as '?'. Two definitions that
            // differ only in such characters give the same hash.
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            // convert byte array to hex string
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The 16 digest bytes become 32 uppercase hex digits, two per byte (0x0F gives "0F"),
            // the same form as the Versions keys.
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }

            return sb.ToString();
        }
    }

    /// <summary>
    /// Plain data holder with public fields and no validation. Versions is null unless an
    /// initializer sets it, as every entry in Utils.Procedures does.
    /// </summary>
    public class StoredProcedure
    {
        public string Name;
        public string Filename;
        public bool isUpdate;
        public Dictionary<string, DateTime> Versions;
    }
}
