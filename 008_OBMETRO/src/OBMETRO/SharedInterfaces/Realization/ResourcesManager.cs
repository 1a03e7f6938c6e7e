/*
 * Loads localized strings from a Localizations.xml file into one lazily created instance and
 * answers lookups by object key and optional field key. The constructor chooses the file path,
 * reads the list of cultures, reads the locale from an INI setting, checks it and then parses that
 * culture's resource section. Any failure ends the process with exit code -204. Each object key
 * holds its text and, when it has child entries, a dictionary of field texts. The codes "eng" and
 * "ua" are rewritten to "en" and "uk" in both the INI setting and the XML file before parsing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using OBMETRO.SharedInterfaces;
using SharedInterfaces.Realization;
using Wintellect.PowerCollections;

namespace OBMETRO.SharedInterfaces.Realization
{
	/// <summary>
	/// Provides access to string resources.
	/// Used a Singleton pattern.
	/// </summary>
	public class ResourcesManager
	{
		private const string RegistryPath = @"Software\Example Vendor\CHICAGO\Replication\";
		/// <summary>
		/// Must be set before the first Instance() call, because the constructor reads it once to
		/// choose between the config path and the executing assembly's folder.
		/// </summary>
		public static bool IsSetup { get; set; }

		// Порядок следования инстанцирования синглтона
		// - конструктор (закрыт)
		// - _instance
		private static ResourcesManager _instance;
		/// <summary>
		/// Путь к файлу с локализованными строками
		/// </summary>
		private readonly string _fileName;
		/// <summary>
		/// Культура
		/// </summary>
		private CultureInfo _currentCulture;
		/// <summary>
		/// Доступные локализации
		/// </summary>
		private Dictionary<string, string> _localizations;

		/// <summary>
		/// Код ключа объекта - код значения объекта(код объекта)
		/// </summary>
		private MultiDictionary<string, object> _resObjectDict;

		private ResourcesManager()
		{
			if(!IsSetup)
			{
				_fileName = ObmetroHelper.GetConfigPath() + "Localizations.xml";
			}
			else
			{
				_fileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Localizations.xml");
			}

			// The steps run in order: cultures, then locale, then resources. Each returns false on
			// failure and the process exits, so a caller never gets a partly initialized instance.
			if(!GetAvailableLocalizations())
			{
				Environment.Exit(-204);
			}

			string curCultureName = GetCultureNameFromRegistry();

			if (!GetCurrentCulture(curCultureName))
			{
				Environment.Exit(-204);
			}

			if (!Init(curCultureName))
			{
				Environment.Exit(-204);
			}
		}

		/// <summary>
		/// Returns a instance of singleton
		/// </summary>
		public static ResourcesManager Instance()
		{
			// The first call runs the constructor, which may end the process; later calls return
			// the same object.
			if (_instance == null)
			{
				_instance = new ResourcesManager();
			}
			return _instance;
		}

		/// <summary>
		/// Возвращает название культуры из ini-файла
		/// </summary>
		/// <returns></returns>
		private string GetCultureNameFromRegistry()
		{
			string defaultCultureName = "ru";
			// An empty setting is written back as "ru" and "ru" is returned; for example, "eng" is
			// stored as "en" and "en" is returned.
			string curCultureName = INI.IniReadValue("General", "currentLocale");
			if (curCultureName == string.Empty)
			{
				INI.IniWriteValue("General", "currentLocale", defaultCultureName);
			}
			else
			{
				defaultCultureName = curCultureName;

				if (defaultCultureName == "eng")
				{
					INI.IniWriteValue("General", "currentLocale", "en");
					defaultCultureName = "en";
				}

				if (defaultCultureName == "ua")
				{
					INI.IniWriteValue("General", "currentLocale", "uk");
					defaultCultureName = "uk";
				}
			}

			return defaultCultureName;
		}

		/// <summary>
		/// Определение текущей культуры
		/// </summary>
		/// <param name="cultureName"></param>
		private bool GetCurrentCulture(string cultureName)
		{
			// Only en, ru and uk are accepted; anything else is logged and makes the constructor
			// exit.
			if (cultureName != "en" && cultureName != "ru" && cultureName != "uk")
			{
				LogAdapter.Log(LogLevel.Error, "SharedInterfaces", String.Format("Unsupported culture '{0}'", cultureName));
				return false;
			}

			_currentCulture = new CultureInfo(cultureName);

			return true;
		}

		private bool FixLocaleXml()
		{
			try
			{
				var doc = new XmlDocument();
				// With no resolver, loading does not fetch external DTDs or entities referenced by
				// the file.
				doc.XmlResolver = null;
				doc.Load(_fileName);

				// Only direct children of the root are examined, and nodes without a CultureName
				// attribute are skipped. The file is saved after each rewrite, and any load or
				// save exception is logged and aborts Init.
				foreach (XmlNode resNode in doc.DocumentElement.ChildNodes)
				{
					XmlAttribute attr = resNode.Attributes == null ? null : resNode.Attributes["CultureName"];
					if (attr == null)
					{
						continue;
					}

					if (attr.Value == "eng")
					{
						attr.Value = "en";
						doc.Save(_fileName);
					}

					if (attr.Value == "ua")
					{
						attr.Value = "uk";
						doc.Save(_fileName);
					}
				}

			}
			catch (Exception ex)
			{
				LogAdapter.Log(LogLevel.Error, "SharedInterfaces",
					string.Format("Error reading file {0}.", _fileName), ex);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Initializes a instance with values read from resource file.
		/// </summary>
		/// <param name="cultureName"></param>
		private bool Init(string cultureName)
		{
			if (!File.Exists(_fileName))
			{
				LogAdapter.Log(LogLevel.Error, "SharedInterfaces", string.Format("File not exist {0}.", _fileName));
				return false;
			}

			// перед чтением фиксим файл xml если в нем культура указана как eng, а не en
			if (!FixLocaleXml())
			{
				return false;
			}

			var doc = new XmlDocument();
			doc.XmlResolver = null;

			try
			{
				doc.Load(_fileName);

				// The constructor argument lets the same value appear more than once under one
				// key.
				_resObjectDict = new MultiDictionary<string, object>(true);

				// An empty name falls back to ru, and so does a culture with no matching Resource
				// element.
				if (cultureName == "")
				{
					cultureName = "ru";
				}

				// The XPath matches a Resource element directly under the root whose CultureName
				// equals the given code.
				XmlNode resNode = doc.SelectSingleNode("*/Resource[@CultureName='" + cultureName + "']");
				if (resNode == null)
				{
					resNode = doc.SelectSingleNode("*/Resource[@CultureName='ru']");
					if (resNode == null)
					{
						return false;
					}
				}

				foreach (XmlNode objNode in resNode.ChildNodes)
				{
                    // если у узла есть атрибуты  Key и Value - это объект без полей
					if (objNode.Attributes != null && objNode.Attributes["Key"] != null && objNode.Attributes["Value"] != null)
					{
						string objCode = objNode.Attributes["Key"].Value;
						string objText = objNode.Attributes["Value"].Value.Replace(@"\r\n", Environment.NewLine);

						// Order matters here: the text is added first and the field dictionary
						// second, and GetMember reads position 0 as text and position 1 as the
						// fields.
						_resObjectDict.Add(objCode, objText);

                        // если объект имеет поля - добавляем список в словарь
						if (objNode.HasChildNodes)
						{
							var fieldDict = new Dictionary<string, string>();

							foreach (XmlNode fieldNode in objNode.ChildNodes)
							{
								if (fieldNode.NodeType != XmlNodeType.Comment && 
									fieldNode.Attributes["Key"] != null &&fieldNode.Attributes["Value"] != null && 
									fieldNode.Attributes["Key"].Value != null && fieldNode.Attributes["Value"].Value != null)
								{
									string fieldCode = fieldNode.Attributes["Key"].Value;
									string fieldText = fieldNode.Attributes["Value"].Value.Replace(@"\r\n", Environment.NewLine);

									// When a field key repeats within one object, the first value
									// is kept and a warning is logged.
									if (!fieldDict.ContainsKey(fieldCode))
									{
										fieldDict.Add(fieldCode, fieldText);
									}
									else
									{
										LogAdapter.Log(LogLevel.Warn, "SharedInterfaces", String.Format("Файл Localizations.xml содержит дубли. Object: {0}, Key: {1}", objCode, fieldCode));
									}
								}
							}

							_resObjectDict.Add(objCode, fieldDict);
						}
					}
				}
			}
			catch (Exception ex)
			{
				LogAdapter.Log(LogLevel.Error, "SharedInterfaces",
					string.Format("Error reading file {0}.", _fileName), ex);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Return localized string by key (string value)
		/// </summary>
		public static string Get(string key, string fieldKey, bool returnKeyIsNotFound = true)
		{
			return Instance().GetMember(key, fieldKey, returnKeyIsNotFound);
		}

		/// <summary>
		/// Return localized string by key (string value)
		/// </summary>
		public string GetMember(string key, string fieldKey, bool returnKeyIsNotFound = true)
		{
			// The dictionary is null until Init has started parsing.
			if (_resObjectDict == null)
			{
				return null;
			}

			if (_resObjectDict.ContainsKey(key))
			{
				if (fieldKey == null)
				{
					// With no field key, the first stored value, the object's text, is returned.
					var resList = new object[_resObjectDict[key].Count];
					_resObjectDict[key].CopyTo(resList, 0);

					return resList[0].ToString();
				}

				// Fewer than two values means the object has no field dictionary, so the not-found
				// result is returned.
				if (_resObjectDict[key].Count < 2)
				{
					// The inner call passes false, so a missing template returns "KeyIsNotFound"
					// itself and the recursion stops there. For example, a missing ("Menu",
					// "Save") formats the template with {0}=Menu and {1}=Save. When
					// returnKeyIsNotFound is false, just the fieldKey is returned.
					return returnKeyIsNotFound ? (string.Format(GetMember("ResourcesManager", "KeyIsNotFound", false), key, fieldKey)) : fieldKey;
				}

				var valueList = new object[_resObjectDict[key].Count];
				_resObjectDict[key].CopyTo(valueList, 0);

				var dict = (Dictionary<string, string>)valueList[1];

				if (dict.ContainsKey(fieldKey))
				{
					return dict[fieldKey];
				}
			}

			// A missing object key or a missing field key both end here.
			return returnKeyIsNotFound ? (string.Format(GetMember("ResourcesManager", "KeyIsNotFound", false), key, fieldKey)) : fieldKey;
		}

		/// <summary>
		/// read all available culture localizations from string resource xml file
		/// </summary>

		private bool GetAvailableLocalizations()
		{
			if (!File.Exists(_fileName))
			{
				LogAdapter.Log(LogLevel.Error, "SharedInterfaces", string.Format("File not exist {0}.", _fileName));
				return false;
			}

			var doc = new XmlDocument();
			doc.XmlResolver = null;

			_localizations = new Dictionary<string, string>();

			try
			{
				doc.Load(_fileName);

				// The root element must be named Resources. Each child with both CultureName and
				// CultureDescription is added, and a repeated CultureName makes Add throw, which
				// is caught and exits the process. This runs before FixLocaleXml, so the codes are
				// stored as they appear in the file at that moment.
				XmlNode resNode = doc.SelectSingleNode("/Resources");
				if (resNode == null)
				{
					return false;
				}

				foreach (XmlNode resAttr in resNode.ChildNodes)
				{
					if (resAttr.Attributes != null && resAttr.Attributes["CultureName"] != null && resAttr.Attributes["CultureDescription"] != null
						&& resAttr.Attributes["CultureName"].Value != null && resAttr.Attributes["CultureDescription"].Value != null)
					{
						string key = resAttr.Attributes["CultureName"].Value;
						string val = resAttr.Attributes["CultureDescription"].Value;
						_localizations.Add(key, val);
					}
				}
			}
			catch (Exception ex)
			{
				LogAdapter.Log(LogLevel.Error, "SharedInterfaces", string.Format("Error reading file {0}.", _fileName), ex);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Доступные локализации
		/// </summary>
		public Dictionary<string, string> Localizations
		{
			// Returns the dictionary built during construction, keyed by culture code with the
			// description as value.
			get { return _localizations; }
		}

		/// <summary>
		/// Текущая культура
		/// </summary>
		public CultureInfo CurrentCulture
		{
			get { return _currentCulture; }
		}

		/// <summary>
		/// Return localized string by code number
		/// </summary>
		public static string Get(ObmetroErrorCode errorCodeNum)
		{
			return Instance().GetMember(errorCodeNum);
		}

		/// <summary>
		/// Return localized string by code number
		/// </summary>
		public string GetMember(ObmetroErrorCode errorCodeNum)
		{
			// All error texts live as fields of this one object key.
			const string objectKey = "obmetro_SharedInterfaces";
			string fieldKey = string.Empty;
			if (!Enum.IsDefined(typeof(ObmetroErrorCode), errorCodeNum))
			{
				// Values outside the enum are reported as UndefinedError, so the lookup key is,
				// for example, "ErrorCode_UndefinedError" under "obmetro_SharedInterfaces".
				errorCodeNum = ObmetroErrorCode.UndefinedError;
			}

			// The lookup uses the enum member's name, so renaming a member requires the same
			// rename of its Key in the XML.
			fieldKey = "ErrorCode_" + Enum.GetName(typeof (ObmetroErrorCode), errorCodeNum);
			return GetMember(objectKey, fieldKey);
		}
	}
}
