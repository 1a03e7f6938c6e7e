using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;

namespace OBMETRO.SharedInterfaces.Realization
{
    /// <summary>
    /// The exchange context of the running program (our node, the node being exchanged with) and
    /// the file and folder helpers the parts share. The config folder is the folder of the running
    /// program, where its own .config files are read.
    /// </summary>
    public static class ObmetroHelper
    {
        /// <summary>
        /// How the scheduler exchanges with the mobile terminals.
        /// </summary>
        public enum MTExchangeType
        {
            Xml,
            Chicago,
            NetEnv
        }

        public const string FacadeMutexName = "obmetro_cyroBexFacade";

        /// <summary>
        /// Id of this node in the replication tree (ObmetroNodeId of cyroBex.dll.config).
        /// </summary>
        public static long OurNodeId { get; set; }

        /// <summary>
        /// Id of the node being exchanged with.
        /// </summary>
        public static long ContextId { get; set; }

        /// <summary>
        /// The context of the exchange as given on the command line (a node id or a route).
        /// </summary>
        public static string ContextString { get; set; }

        public static MTExchangeType MtExchangeType { get; set; }

        /// <summary>
        /// The config folder, with a trailing separator.
        /// </summary>
        public static string GetConfigPath()
        {
            string path = AppDomain.CurrentDomain.BaseDirectory;
            return path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// The file of the given name (a program, a plugin or a .config) in the config folder.
        /// </summary>
        public static string GetConfigPath(string fileName)
        {
            return GetConfigPath() + Path.GetFileName(fileName);
        }

        /// <summary>
        /// The program's temporary folder, with a trailing separator.
        /// </summary>
        public static string GetTempPath()
        {
            string path = GetConfigPath() + "Temp" + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// The node's name in ReplicationTree.xml; the id itself when the tree does not name it.
        /// </summary>
        public static string GetDistrNameByID(long id)
        {
            string treePath = GetConfigPath() + "ReplicationTree.xml";
            if (File.Exists(treePath))
            {
                var tree = new XmlDocument();
                tree.Load(treePath);
                var node = tree.SelectSingleNode(string.Format("descendant::Node[@id='{0}']", id)) as XmlElement;
                if (node != null && node.HasAttribute("name"))
                    return node.GetAttribute("name");
            }
            return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The node that made an id: its upper 16 bits.
        /// </summary>
        public static long GetDistrNode(long id)
        {
            return id >> 48;
        }

        /// <summary>
        /// Quotes a command-line value that holds spaces, quotes or backslashes (Mono drops a
        /// backslash outside quotes when it splits a command line).
        /// </summary>
        public static string EscapeArguments(string value)
        {
            if (value.IndexOfAny(new[] { ' ', '\t', '"', '\\' }) < 0)
                return value;
            return "\"" + value.Replace("\"", "\\\"") + "\"";
        }

        public static string SQLEscape(string value)
        {
            return value.Replace("'", "''");
        }

        public static bool CompareByteArraysByWord(byte[] first, byte[] second)
        {
            if (first == null || second == null)
                return first == second;
            return first.SequenceEqual(second);
        }

        /// <summary>
        /// MD5 of the file's content as hex text.
        /// </summary>
        public static string GetHashCodeOfFile(string path)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(path))
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
        }

        /// <summary>
        /// Builds the chain of elements of a relative path "a/b/c" under root and returns the last.
        /// </summary>
        public static XmlNode makeXPath(XmlDocument doc, XmlNode root, string path)
        {
            XmlNode node = root;
            foreach (string name in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                node = node.SelectSingleNode(name) ?? node.AppendChild(doc.CreateElement(name));
            return node;
        }

        /// <summary>
        /// Copies a folder with its subfolders; names in exclude are passed over.
        /// </summary>
        public static void CopyDir(string source, string destination, bool overwrite = false, List<string> exclude = null)
        {
            Directory.CreateDirectory(destination);
            foreach (string file in Directory.GetFiles(source))
                if (exclude == null || !exclude.Contains(Path.GetFileName(file), StringComparer.OrdinalIgnoreCase))
                    File.Copy(file, Path.Combine(destination, Path.GetFileName(file)), overwrite);
            foreach (string dir in Directory.GetDirectories(source))
                if (exclude == null || !exclude.Contains(Path.GetFileName(dir), StringComparer.OrdinalIgnoreCase))
                    CopyDir(dir, Path.Combine(destination, Path.GetFileName(dir)), overwrite, exclude);
        }

        /// <summary>
        /// Deletes what a folder holds, but the names in exclude, and with deleteDir the folder itself.
        /// </summary>
        public static void EmptyDir(string path, bool deleteDir, List<string> exclude = null)
        {
            if (!Directory.Exists(path))
                return;
            foreach (string file in Directory.GetFiles(path))
                if (exclude == null || !exclude.Contains(Path.GetFileName(file), StringComparer.OrdinalIgnoreCase))
                    File.Delete(file);
            foreach (string dir in Directory.GetDirectories(path))
                if (exclude == null || !exclude.Contains(Path.GetFileName(dir), StringComparer.OrdinalIgnoreCase))
                    Directory.Delete(dir, true);
            if (deleteDir && (exclude == null || Directory.GetFileSystemEntries(path).Length == 0))
                Directory.Delete(path, true);
        }

        /// <summary>
        /// Deletes the files of a folder that are older than the given number of days.
        /// </summary>
        public static void CleanDir(string path, int days)
        {
            if (!Directory.Exists(path))
                return;
            foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                if ((DateTime.Now - File.GetLastWriteTime(file)).TotalDays > days)
                    File.Delete(file);
        }
    }
}
