using System;
using System.IO;
using System.Xml;

namespace SharedInterfaces.Realization
{
	/// <summary>
	/// Keeps, in one XML file per folder, the last write time of each file uploaded to the
	/// distributor so unchanged files can be skipped.
	/// </summary>
	public class FileTimeStamp
	{
		static string _filename = "filetimestamps.xml";

		/// <summary>
		/// Creates an empty timestamps document only when none exists yet, so Update and LastWrite
		/// can always load it.
		/// </summary>
		private static void Touch(string path)
		{
			string fnFull = Path.Combine(path, _filename);
			if (!File.Exists(fnFull))
			{
                XmlWriterSettings xws = new XmlWriterSettings();
                xws.Encoding = OBMETRO.SharedInterfaces.Realization.Settings.Instance<OBMETRO.SharedInterfaces.Realization.SyncTransportSettings>().GetEncoding();
				xws.Indent = true;
				
				using (XmlWriter writer = XmlWriter.Create(fnFull, xws))
				{
					writer.WriteStartDocument();
					writer.WriteComment("Этот файл содержит временные метки файлов, выгруженных дистрибьютору.");
					writer.WriteComment("Чтобы форсировать выгрузку файла дистрибьютору, удалите запись о файле.");
					writer.WriteStartElement("timestamps");
					writer.WriteEndElement();
					writer.WriteEndDocument();

					using (OBMETRO.SharedInterfaces.Realization.ObmetroLocker lk = OBMETRO.SharedInterfaces.Realization.ObmetroLocker.Create(fnFull))
					{
						writer.Flush();
						writer.Close();
					}
				}
			}
		}

		public static void Update(string path, string filename)
		{
			Touch(path);
			string fnFull = Path.Combine(path, _filename);
			// The whole read, change and rewrite runs inside the lock so two updates cannot
			// overwrite each other's entries.
			using (OBMETRO.SharedInterfaces.Realization.ObmetroLocker lk = OBMETRO.SharedInterfaces.Realization.ObmetroLocker.Create(fnFull))
			{
				XmlDocument xd = new XmlDocument();
				xd.Load(fnFull);
				// Relative paths become nested element paths, so a file in a subfolder is stored
				// as nested elements under the root.
				string s = filename.Replace(Path.DirectorySeparatorChar, '/');

				XmlNode root = xd.DocumentElement;
				XmlNode xn = root.SelectSingleNode(s);
				if (xn == null)
				{
					// A file not yet recorded gets its element chain built and an empty lastWrite
					// attribute, so the assignment below always finds the attribute.
					xn = OBMETRO.SharedInterfaces.Realization.ObmetroHelper.makeXPath(xd, root, s);
					((XmlElement)xn).SetAttribute("lastWrite", "");
				}
				xn.Attributes["lastWrite"].Value = new FileInfo(Path.Combine(path, filename)).LastWriteTime.ToString();

				XmlWriterSettings xws = new XmlWriterSettings();
				xws.Encoding = System.Text.Encoding.UTF8;
				xws.Indent = true;

				using (XmlWriter xw = XmlWriter.Create(fnFull, xws))
				{
					xd.Save(xw);
				}
			}
		}

		public static DateTime LastWrite(string path, string filename)
		{
			Touch(path);
			string fnFull = Path.Combine(path, _filename);
			XmlDocument xd = new XmlDocument();
			xd.Load(fnFull);
			XmlNode xn = xd.DocumentElement.SelectSingleNode(filename.Replace(Path.DirectorySeparatorChar, '/'));
			DateTime dt;
			if (xn != null && xn.Attributes["lastWrite"] != null && DateTime.TryParse(xn.Attributes["lastWrite"].Value, out dt))
			{
				return dt;
			}
			// MinValue is returned for an unrecorded file or an unreadable time, so any real write
			// time compares as newer.
			return DateTime.MinValue;			
		}		
	}
}
