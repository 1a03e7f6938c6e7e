namespace OBMETRO.SharedInterfaces.Realization
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// Класс для работы с настрйоками приложений, где присутсвуют дополнительные наборы настроек, состоящих из пар ключ-значение
    /// </summary>
    public class MultipleKeyValueSettingsManager : KeyValueSettingsManager
    {
        /// <summary>
        /// Id настройки по умолчанию
        /// </summary>
        public const string DefaultSettingsGroupName = "default";

        #region Поля классы, описание структуры xml-файла с настройками
        /// <summary>
        /// Дополнительная структура для хранения дополнительных настроек
        /// </summary>
        protected AdditionalKeyValueSettingsStructure _addStructure;

        /// <summary>
        /// Дополнительные наборы настроек
        /// </summary>
        protected Dictionary<string, Dictionary<string, string>> _additionalGroups;

        /// <summary>
        /// Имя группы настроек
        /// </summary>
        string _curSetting;

        /// <summary>
        /// Индекс настройки в списке настроек плагина
        /// </summary>
        int _curIndex;
        #endregion

        #region Свойства
        /// <summary>
        /// Получает или задание текущую используемую группу настроек
        /// </summary>
        public string CurrentSettingName
        {
            get { return _curSetting; }
            set
            {
                // Only the default group or a group that already exists may be selected; use
                // AddNewAdditionalSetting before switching to a new name.
                if (string.IsNullOrEmpty(value)
                    || value.Equals(DefaultSettingsGroupName, StringComparison.OrdinalIgnoreCase)
                    || ContainsGroup(value))
                {
                    _curSetting = value;
                    // A null or empty name is stored as given but treated like the default group,
                    // so the index becomes 0 while the name stays empty.
                    if( string.IsNullOrEmpty(value) || value.Equals(DefaultSettingsGroupName, StringComparison.OrdinalIgnoreCase) )
                    {
                        _curIndex = 0;
                    }
                    else
                    {
                        // Index is the key's position in dictionary enumeration order plus one,
                        // because index 0 always means the default group. For example, the second
                        // extra group gets index 2.
                        _curIndex = _additionalGroups.Keys.ToList().IndexOf(value) + 1;
                    }
                    
                }
                else
                {
                    throw new ArgumentException("Нельзя установить настройку которой еще нет.");
                }
            }
        }

        /// <summary>
        /// Получает или задает индекс выбраной настройки плагина
        /// </summary>
        public int CurrentSettingIndex
        {
            get { return _curIndex; }
            set 
            {
                // Setting index 0 also rewrites the name to "default", unlike setting the name to
                // null or empty.
                if( value == 0)
                {
                    _curIndex = 0;
                    _curSetting = DefaultSettingsGroupName;
                }
                else if (value > 0 && value <= _additionalGroups.Count)
                {
                    _curIndex = value;
                    // The index counts from 1 over the extra groups, so index 3 maps to the third
                    // key in enumeration order.
                    _curSetting = _additionalGroups.Keys.ToList()[value - 1];
                }
                else
                {
                    throw new ArgumentException("Setting index is not exists!");
                }
            }
        }
        #endregion
        /// <summary>
        /// Создает экземпляр класса, для доступа к пользовательским настройкам.
        /// </summary>
        /// <param name="defStructure">Структура настроек</param>
        /// <param name="addStructure">Структура дополнительных настроек плагина</param>
        /// <param name="currentPluginName">ID текущего исполняемого плагина</param>
        public MultipleKeyValueSettingsManager(KeyValueSettingsStructure defStructure, AdditionalKeyValueSettingsStructure addStructure, string currentPluginName)
            : base(defStructure, currentPluginName)
        {
            _addStructure = addStructure;
            _additionalGroups = new Dictionary<string, Dictionary<string, string>>();
            // Selecting index 0 here starts the manager on the default group with a consistent
            // name and index.
            CurrentSettingIndex = 0;
        }

        /// <summary>
        /// Создает новый файл с настройками.
        /// </summary>
        /// <param name="path">Полный путь до файла с настройками</param>
        /// <param name="settingValues">Список пар ключ-значение</param>
        public override void CreateNewSettings(string path, Dictionary<string, string> settingValues)
        {
            base.CreateNewSettings(path, settingValues);

            // Only the extra groups are cleared; the current name and index are left unchanged.
            _additionalGroups.Clear();
        }

        /// <summary>
        /// Позволяет получить или задать значение настройки. Настройка определяется ключом.
        /// </summary>
        /// <param name="key">Ключ настройки</param>
        /// <returns>Значение настройки</returns>
        public override string this[string key]
        {
            get
            {
                // The default group, or an empty name, reads from the base set. Otherwise a key
                // missing from an existing group reads as null.
                if( string.IsNullOrEmpty(CurrentSettingName) || CurrentSettingName.Equals(DefaultSettingsGroupName, StringComparison.OrdinalIgnoreCase))
                {
                    return base[key];
                }
                else
                {
                    if (_additionalGroups.ContainsKey(CurrentSettingName))
                    {
                        if (_additionalGroups[CurrentSettingName].ContainsKey(key))
                        {
                            return _additionalGroups[CurrentSettingName][key];
                        }
                        return null;
                    }
                    else
                    {
                        // This is reached only when the current name refers to a group that has
                        // been removed.
                        throw new ArgumentException(string.Format(ResourcesManager.Instance().GetMember("brataLia","ErrorCantFindGroupInConfig",true), CurrentSettingName));
                    }
                }
            }
            set
            {
                if (string.IsNullOrEmpty(CurrentSettingName) || CurrentSettingName.Equals(DefaultSettingsGroupName, StringComparison.OrdinalIgnoreCase))
                {
                    base[key] = value;
                }
                else
                {
                    if (_additionalGroups.ContainsKey(CurrentSettingName))
                    {
                        if (_additionalGroups[CurrentSettingName].ContainsKey(key))
                        {
                            _additionalGroups[CurrentSettingName][key] = value;
                        }
                        else
                        {
                            // Writing to an extra group adds keys that are not yet there, so a
                            // group may end up with keys the default set lacks.
                            _additionalGroups[CurrentSettingName].Add(key, value);
                        }
                    }
                    else
                    {
                        throw new ArgumentException(string.Format(ResourcesManager.Instance().GetMember("brataLia", "ErrorCantFindGroupInConfig", true),CurrentSettingName));
                    }
                }
                
            }
        }

        /// <summary>
        /// Создает дополнительную группу настроек с заданным Id
        /// </summary>
        /// <param name="settingId">Id новой группы настроек</param>
        public void AddNewAdditionalSetting(string settingId)
        {
            if (_additionalGroups.Keys.Contains(settingId))
            {
                throw new ArgumentException(string.Format(ResourcesManager.Instance().GetMember("brataLia", "ErrorGroupIdNotUnique", true), settingId));
            }
            else
            {
                // The new group starts as a copy of the current default values, not a reference to
                // them.
                _additionalGroups.Add(settingId, CloneDefSetting());
            }
        }

        /// <summary>
        /// Создает дополнительную группу настроек
        /// </summary>
        public void AddNewAdditionalSetting()
        {
            _additionalGroups.Add(NewGroupId(), CloneDefSetting());
        }

        /// <summary>
        /// The group count plus one, or the next free number above it when a group already has
        /// that ID (for example after a group was deleted from the middle).
        /// </summary>
        private string NewGroupId()
        {
            int id = _additionalGroups.Count + 1;
            while (_additionalGroups.ContainsKey(id.ToString()))
                id++;
            return id.ToString();
        }

        /// <summary>
        /// Создает дополнительную группу пустых настроек
        /// </summary>
        public void AddEmptyAdditionalSetting()
        {
            // The empty group is case-insensitive, matching groups loaded from file.
            _additionalGroups.Add(NewGroupId(), new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Удаляет текущую группу дополнительных настроек
        /// </summary>
        public void DeleteCurrentAdditionalGroup()
        {
            // The current name is not reset here, so after this the name may point to a group that
            // no longer exists. The indexer then throws until another group is selected.
            _additionalGroups.Remove(CurrentSettingName);

            for (int c = 0; c < _additionalGroups.Count; c++)
			{
			    _additionalGroups.Keys.ToList()[c] = c.ToString();
			}
        }

        /// <summary>
        /// Проверянет наличие группы настроек с заданным Id
        /// </summary>
        /// <param name="settingId">Id настроек которые проверяются на существование</param>
        /// <returns>true - если нашли настройку с нужным Id, false - если не нашли</returns>
        public bool ContainsGroup(string settingId)
        {
            return _additionalGroups.Keys.Contains(settingId);
        }

        /// <summary>
        /// Проверянет наличие группы настроек с заданным Id
        /// </summary>
        /// <param name="index">Id настроек которые проверяются на существование</param>
        /// <returns>true - если нашли настройку с нужным Id, false - если не нашли</returns>
        public bool ContainsGroup(int index)
        {
            // This matches only groups whose ID is the decimal text of the number. It does not
            // look up the index used by CurrentSettingIndex.
            return _additionalGroups.Keys.Contains(index.ToString());
        }

        /// <summary>
        /// Получает список Id существующих групп настроек
        /// </summary>
        /// <returns>Массив строк с Id существующих групп настроек</returns>
        public string[] GetAdditionalGroupsList()
        {
            return _additionalGroups.Keys.ToArray();
        }

        /// <summary>
        /// Очищает существующие дополнительные группы настроек
        /// </summary>
        public void ClearAdditionalGroups()
        {
            _additionalGroups.Clear();
            // After the clear only the default group remains valid, so the selection is moved back
            // to it.
            CurrentSettingName = DefaultSettingsGroupName;
        }

        /// <summary>
        /// Переключает выбранную группу на группу "по умолчанию"
        /// </summary>
        public void SetCurrentSettingAsDefault()
        {
            if(CurrentSettingIndex == 0) { return; }
            Dictionary<string, string> newDef = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            
            // The old default values are copied first, so they survive after _settings is
            // overwritten below.
            foreach (KeyValuePair<string, string> sett in _settings)
            {
                newDef.Add(sett.Key, sett.Value);
            }

            foreach (KeyValuePair<string, string> sett in newDef)
            {
                // Only keys that already exist in the default set are taken over from the group.
                // Keys the group has but the default lacks are dropped, and default keys the group
                // lacks keep their old value.
                if (_additionalGroups[CurrentSettingName].ContainsKey(sett.Key))
                {
                     _settings[sett.Key] = _additionalGroups[CurrentSettingName][sett.Key].Clone().ToString();
                }
            }

            // The group keeps its name but now holds the old default values, so promoting a group
            // swaps its contents with the default.
            _additionalGroups.Remove(CurrentSettingName);

            _additionalGroups.Add(CurrentSettingName, newDef);

            // The default becomes the current group after the swap; the group's position in
            // enumeration order may change because it was removed and re-added.
            CurrentSettingIndex = 0;
        }

        /// <summary>
        /// Загружает настройки из xml-файла.
        /// </summary>
        /// <param name="pathToConfig">Полный путь до xml-файла с настройками.</param>
        protected override void Load(string pathToConfig)
        {
            base.Load(pathToConfig);

            // The groups are rebuilt on every load with a case-insensitive comparer, so IDs
            // differing only by case collide and Add throws on the duplicate.
            _additionalGroups = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

            XDocument doc = XDocument.Load(pathToConfig);

            foreach (var item in doc.Root.Elements().Where(e => e.Name.LocalName.Equals(_addStructure.GroupElementName, StringComparison.OrdinalIgnoreCase)))
            {
                string groupId = String.Empty;
                if (item.Attribute(_addStructure.GroupElementAttributeId) == null || string.IsNullOrEmpty(item.Attribute(_addStructure.GroupElementAttributeId).Value))
                {
                    // A group with no ID attribute, or an empty one, gets its 1-based position
                    // among the groups read so far. Example: with two groups already loaded it
                    // becomes "3", and Add throws if a later group in the file carries ID "3"
                    // explicitly.
                    groupId = (_additionalGroups.Count + 1).ToString();
                }
                else
                {
                    groupId = item.Attribute(_addStructure.GroupElementAttributeId).Value;
                }

                _additionalGroups.Add(groupId, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase));

                // A group may hold its settings directly, or wrap them in a single element named
                // like the base group element. Only the wrapped form with exactly one child is
                // unwrapped.
                if (item.Elements().Count() == 1 && item.Elements().First().Name.LocalName.Equals(_baseStructure.GroupElementName, StringComparison.OrdinalIgnoreCase))
                {
                    ReadGroupSettings(item.Elements().First(), groupId);
                }
                else
                {
                    ReadGroupSettings(item, groupId);
                }
            }
        }

        /// <summary>
        /// Считывает группу настроек из XML-файла
        /// </summary>
        /// <param name="groupEl">XElement, представляющий группу настроек</param>
        /// <param name="groupId">Id группы</param>
        protected virtual void ReadGroupSettings(XElement groupEl, string groupId)
        {
            foreach (var element in groupEl.Elements())
            {
                // Every child element must carry both the key and the value attribute; a missing
                // attribute throws. A duplicate key in one group makes Add throw.
                _additionalGroups[groupId].Add(element.Attribute(_addStructure.AttributeKeyName).Value, element.Attribute(_addStructure.AttributeValueName).Value);
            }
        }

        /// <summary>
        /// Преобразует считанные настройки плагина в XML
        /// </summary>
        /// <returns>XML-документ, представляющий настройки плагина</returns>
        protected override XDocument ConvertSettingsToXML()
        {
            XDocument doc = base.ConvertSettingsToXML();

            foreach (var group in _additionalGroups)
            {
                XElement rootAdd = new XElement(_addStructure.GroupElementName);
                XAttribute groupIdAttribute = new XAttribute(_addStructure.GroupElementAttributeId, group.Key);
                rootAdd.Add(groupIdAttribute);
                foreach (var element in group.Value)
                {
                    XAttribute keyAttr = new XAttribute(_addStructure.AttributeKeyName, element.Key);
                    XAttribute valueAttr = new XAttribute(_addStructure.AttributeValueName, element.Value);
                    XElement tempSetting = new XElement(_addStructure.SettingElementName, keyAttr, valueAttr);
                    rootAdd.Add(tempSetting);
                }
                // Each group is appended under the root element produced by the base conversion,
                // after the default settings, in dictionary enumeration order.
                doc.Element(_addStructure.RootElementName).Add(rootAdd);
            }

            return doc;
        }

        /// <summary>
        /// Создает клон группы настроек по умолчанию
        /// </summary>
        /// <returns>Копия настроек по умолчанию</returns>
        Dictionary<string, string> CloneDefSetting()
        {
            Dictionary<string, string> clone = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            // The values are strings, so a shallow copy of the pairs makes the clone independent
            // of later changes to the default set.
            _settings.ToList().ForEach(s => clone.Add(s.Key, s.Value));

            return clone;
        }
    }

    /// <summary>
    /// Специализированный класс, описывающий структуру xml-файла настроек для дополнительных настроек плагина
    /// </summary>
    public class AdditionalKeyValueSettingsStructure : KeyValueSettingsStructure
    {
        /// <summary>
        /// Имя атрибута в котором хранится id группы дополнительных настроек
        /// </summary>
        public string GroupElementAttributeId { get; set; }

        /// <summary>
        /// Конструктор специализированного класса структуры xml-файла настроек для дополнительных настроек плагина
        /// </summary>
        /// <param name="rootName">Имя корневого элемента в xml-файле</param>
        /// <param name="groupName">Имя группы настроек в xml-файле</param>
        /// <param name="groupAttributeName">Имя атрибута, в котором хранится id группы дополнительных настроек</param>
        /// <param name="settingName">Имя элемента, обозначающего 1 настройку</param>
        /// <param name="keyName">Имя атрибута, содержащего ключ настройки</param>
        /// <param name="valueName">Имя атрибута, содержищего значение настройки</param>
        public AdditionalKeyValueSettingsStructure(string rootName, string groupName, string groupAttributeName, string settingName, string keyName, string valueName)
            : base(rootName, groupName, settingName, keyName, valueName)
        {
            GroupElementAttributeId = groupAttributeName;
        }
    }
}
