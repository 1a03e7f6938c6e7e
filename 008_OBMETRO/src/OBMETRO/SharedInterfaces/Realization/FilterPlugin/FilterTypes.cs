using System;
using System.ComponentModel;
using System.Runtime.ConstrainedExecution;
using System.Xml.Serialization;
using System.Collections;
using OBMETRO.SharedInterfaces.Specification;

namespace OBMETRO.SharedInterfaces.Realization.FilterPlugin
{
    /// <summary>
    /// Объект-контейнер для информации про используемые в фильтрах таблицы
    /// </summary>
    [Serializable]
    public class ObmetroFilters
    {
        /// <summary>
        /// объект хранит информацию про использование таблиц в фильтрах
        /// </summary>
        [XmlIgnore]
        public Uses Uses;
        /// <summary>
        /// Список фильтров
        /// </summary>
        [XmlArray(ElementName = "Filters", IsNullable = true)]
        [XmlArrayItem(ElementName = "Filter", Type = typeof(Filter), IsNullable = false)]
        public Filters Filters;
    }

    /// <summary>
    /// Хранит ссылки на используемые в фильтрах таблицы 
    /// </summary>
    [Serializable]
    public class Uses : System.Collections.ArrayList
    {
        /// <summary>
        /// Перегрузка индекса для класса Tables
        /// </summary>
        /// <param name="index">Индекс элемента</param>
        /// <returns>Экземпляр объекта Tables</returns>
        new public Tables this[int index]
        {
            // The cast throws InvalidCastException if a non-Tables object was added through the
            // untyped ArrayList methods.
            get { return (Tables)base[index]; }
            set { base[index] = value; }
        }

        /// <summary>
        /// Содержит ли таблица, указанный объект
        /// </summary>
        /// <param name="val">имя таблицы</param>
        /// <returns>Булеан</returns>
        public bool ContainsObject(string val)
        {
            foreach (Object obj in this)
            {
                // The comparison is exact and case-sensitive. Null entries in the list throw.
                if (((Tables)obj).Value == val)
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Класс, хранящий имя таблицы, которая используется в фильтре
    /// </summary>
    [Serializable]
    public class Tables
    {
        /// <summary>
        ///  Отдельное значение
        /// </summary>
        [XmlAttribute]
        public string Value;

        /// <summary>
        /// Создание пустого объекта
        /// </summary>
        public Tables()
        { }

        /// <summary>
        /// Создание объекта с указанными параметрами
        /// </summary>
        /// <param name="val">Значение</param>
        public Tables(string val)
        {
            Value = val;
        }
    }

    /// <summary>
    /// Список, в котором хранится имена, типы и описания фильтров 
    /// </summary>
    [Serializable, XmlInclude(typeof(Filter))]
    public class Filters : System.Collections.ArrayList
    {
        #region Индексатор

        /// <summary>
        /// Перегрузка индекса для внутреннего класса Filter
        /// </summary>
        /// <param name="index">Индекс элемента</param>
        /// <returns>Экземпляр объекта Filter</returns>
        new public Filter this[int index]
        {
            get { return (Filter)base[index]; }
            set { base[index] = value; }
        }

        #endregion

        #region Работа с фильтрами

        /// <summary>
        /// Содержит ли фильтр, объекта с указанным именем
        /// </summary>
        /// <param name="filterName">Имя фильтра</param>
        /// <returns>Булеан</returns>
        virtual public bool ContainsObject(string filterName)
        {
            foreach (Object obj in this)
            {
                // Filter names match case-sensitively. A null filter in the list throws.
                if (((Filter)obj).Name == filterName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Возвращает фильтр по указанному имени
        /// </summary>
        /// <param name="filterName">Имя фильтра</param>
        /// <returns></returns>
        virtual public Filter GetFilterByName(string filterName)
        {
            // Returns the first filter with the name, or null if none matches.
            foreach (Filter item in this)
            {
                if (item.Name == filterName)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Клонировать коллекцию
        /// </summary>
        /// <returns>возвращается копия коллекции</returns>
        public Filters Clone()
        {
            // This is a deep copy: each filter and its rules are new objects, so edits to the copy
            // do not reach the original.
            Filters _filters = new Filters();
            foreach (Filter item in this)
                _filters.Add(item.Clone());

            return _filters;
        }
        #endregion
    }


    /// <summary>
    /// Правило для фильтрации объекта
    /// </summary>
    public class Rule : MarshalByRefObject
    {
        #region Конструкторы

        /// <summary>
        /// Инициализация нового экземпляра с пустым значением
        /// </summary>
        public Rule()
        {
        }

        /// <summary>
        /// Инициализация нового экземпляра ссуказанными значениями
        /// </summary>
        /// <param name="type">Тип объекта</param>
        /// <param name="value">Значение</param>
        public Rule(string type, string value)
        {
            // Rule inherits MarshalByRefObject, so across application domains it is used by
            // reference unless cloned.
            this._type = type;
            this._value = value;
        }

        #endregion

        [XmlIgnore]
        private string _type;
        [XmlIgnore]
        private string _value;

        /// <summary>
        /// Тип правила
        /// </summary>
        [XmlAttribute]
        public string Type
        {
            get { return this._type; }
            set { this._type = value; }
        }

        /// <summary>
        /// Значение правила
        /// </summary>
        [XmlAttribute]
        public string Value
        {
            get { return this._value; }
            set { this._value = value; }
        }

        /// <summary>
        /// Клонирование объекта
        /// </summary>
        /// <returns>Возвращается копия объекта</returns>
        public Rule Clone()
        {
            // Strings are immutable, so copying the references gives a fully independent rule.
            return new Rule(this._type, this._value);
        }
    }

    /// <summary>
    /// Класс для фильтрации объекта
    /// </summary>
    [XmlInclude(typeof(Rule))]
    public class Filter : MarshalByRefObject
    {
        #region Конструкторы

        /// <summary>
        /// Создание пустого объекта
        /// </summary>
        public Filter()
        {
        }

        /// <summary>
        /// Создание объекта с указанными параметрами
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <param name="description"></param>
        public Filter(string name, string type, string description)
        {            
            Name = name;
            Type = type;
            Description = description;
        }

        #endregion

        #region Локальные переменные

        /// <summary>
        /// Переменная указывающая на то требует ли объет компиллирования
        /// </summary>
        [XmlIgnore]
        public bool Compile = false;

        /// <summary>
        /// Имя фильтра
        /// </summary>
        [XmlIgnore]
        private string _name;

        /// <summary>
        /// Тип фильтра
        /// </summary>
        [XmlIgnore]
        private string _type;

        /// <summary>
        /// Описание фильтра
        /// </summary>
        [XmlIgnore]
        private string _description;

        /// <summary>
        /// Список правил
        /// </summary>
        [XmlIgnore]
        private Rules _rules = new Rules();

        #endregion

        #region Свойства фильтра

        /// <summary>
        /// Имя фильтра
        /// </summary>
        [XmlAttribute]
        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        /// <summary>
        /// Описание фильтра
        /// </summary>
        [XmlAttribute]
        public string Description
        {
            get { return this._description; }
            set { this._description = value; }
        }

        /// <summary>
        /// Тип фильтра
        /// </summary>
        [XmlAttribute]
        public string Type
        {
            get { return this._type; }
            set { this._type = value; }
        }

        /// <summary>
        /// Список правил
        /// </summary>
        [XmlArray(ElementName = "Rules", IsNullable = true)]
        [XmlArrayItem(ElementName = "Rule", Type = typeof(Rule), IsNullable = false)]
        public Rules Rules
        {
            get { return _rules; }
            set { this._rules = value; }
        }

        #endregion

        /// <summary>
        /// Клонирует объект
        /// </summary>
        /// <returns></returns>
        public Filter Clone()
        {
            // When the source rules are null, the clone keeps the empty Rules created by the field
            // initializer instead of null.
            Filter clone = new Filter(this._name, this._type, this._description);
            if (this._rules != null)
            {
                clone.Rules = this._rules.Clone();
            }
            clone.Compile = this.Compile;
            return clone;
        }
    }

    /// <summary>
    /// Список правил
    /// </summary>
    [Serializable]
    public class Rules : System.Collections.ArrayList
    {
        /// <summary>
        /// Перегрузка индекса для класса Rule
        /// </summary>
        /// <param name="index">Индекс элемента</param>
        /// <returns>Экземпляр объекта Rule</returns>
        new public Rule this[int index]
        {
            get { return (Rule)base[index]; }
            set { base[index] = value; }
        }

        /// <summary>
        /// Клонировать класс
        /// </summary>
        /// <returns>Возвращается копия класса</returns>
        public Rules Clone()
        {
            // Each rule is cloned, so the new list shares no Rule instances with the source.
            Rules _rules = new Rules();
            foreach (Rule item in this)
                _rules.Add(item.Clone());
            return _rules;
        }
    }
}
