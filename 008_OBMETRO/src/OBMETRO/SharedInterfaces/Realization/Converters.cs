/*
 * Turns setting values into the text shown in a property editor and back. Two EnumConverter
 * subclasses map DecimalSeparator and ArchiveCommand members to localized strings fetched from
 * ResourcesManager under the obmetro_SyncTransport section. Two TimeSpanConverter subclasses show
 * a TimeSpan as a plain count of days or seconds. The enums pick up their converters through
 * TypeConverter attributes on their own declarations. PackageObjects is an XML-serializable list
 * of Name/Time pairs with a case-insensitive lookup by name.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace OBMETRO.SharedInterfaces.Realization
{
    /// <summary>
    /// Логический конвертор для сеттинга параметра "Разделитель" в экспорте в текстовый файл (TxtImport)
    /// </summary>
    public class DecimalSeparatorConverter : EnumConverter
    {
        /// <summary>
        /// EnumConverter needs the enum type; the TypeConverter attribute on the enum supplies it
        /// when the converter is created for that type.
        /// </summary>
        public DecimalSeparatorConverter(Type type)
            : base(type)
        {
        }

        /// <summary>
        /// Compares the incoming text with the localized comma label only; any other text,
        /// including an empty or unknown one, becomes Point.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string stringValue = value.ToString();
            if (stringValue == ResourcesManager.Instance().GetMember("obmetro_SyncTransport", "DecimalSeparator_Coma", true))
                return DecimalSeparator.Comma;
            else
                return DecimalSeparator.Point;
        }

        /// <summary>
        /// Matches on the enum member name (value.ToString() gives "Comma"), not on the localized
        /// label, and returns the localized label; destinationType is not consulted.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            string stringValue = value.ToString();
            if (stringValue == DecimalSeparator.Comma.ToString())
                return ResourcesManager.Instance().GetMember("obmetro_SyncTransport", "DecimalSeparator_Coma", true);
            else
                return ResourcesManager.Instance().GetMember("obmetro_SyncTransport", "DecimalSeparator_Point", true);
        }
    }

    /// <summary>
    /// Конвертор для сеттинга параметра "Использовать фильтр по сроку хранения накладных" в MobileTrader3
    /// </summary>
    public class RetentionPeriodConverter : TimeSpanConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // The text is a day count parsed as ushort, so only 0 to 65535 is accepted: "30" gives
            // 30 days, while "-1" or "70000" throws. The value must be a string or the cast
            // throws.
            return TimeSpan.FromDays(ushort.Parse((string)value));
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only the whole-day component is kept, so 1.12:00:00 shows as "1" and the half day is
            // lost.
            return ((TimeSpan)value).Days.ToString();
        }
    }

    public class TimePackageConverter : TimeSpanConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Same scheme as the day converter but counting seconds: "90" becomes 00:01:30.
            return TimeSpan.FromSeconds(ushort.Parse((string)value));
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // TotalSeconds keeps fractions and is formatted with the current culture, so 1.5
            // seconds shows as "1.5" or "1,5", which ushort.Parse in ConvertFrom does not accept
            // back.
            return ((TimeSpan)value).TotalSeconds.ToString();
        }
    }

    /// <summary>
    /// Конвертор для свойства ArchiveCommand
    /// </summary>
    public class ArchiveCommandConverter : EnumConverter
    {
        public ArchiveCommandConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string stringValue = value.ToString();
            // Tries the localized Archive label, then the Delete label; any other text falls back
            // to None.
            if (stringValue == ResourcesManager.Instance().GetMember("obmetro_SyncTransport", "ArchiveCommand_Archive", true))
                return ArchiveCommand.Archive;
            else
                if (stringValue == ResourcesManager.Instance().GetMember("obmetro_SyncTransport", "ArchiveCommand_Delete", true))
                    return ArchiveCommand.Delete;
                else
                    return ArchiveCommand.None;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Anything that is not an ArchiveCommand yields null rather than text.
            if (value is ArchiveCommand)
            {
                if ((ArchiveCommand)value == ArchiveCommand.Archive)
                    return ResourcesManager.Instance().GetMember("obmetro_SyncTransport", "ArchiveCommand_Archive", true);
                else
                    if ((ArchiveCommand)value == ArchiveCommand.Delete)
                        return ResourcesManager.Instance().GetMember("obmetro_SyncTransport", "ArchiveCommand_Delete", true);
                    else
                        return ResourcesManager.Instance().GetMember("obmetro_SyncTransport", "ArchiveCommand_None", true);
            }
            else
                return null;
        }
    }

    /// <summary>
    /// Список упакованных элемент со значением упаковки
    /// </summary>
    [XmlRoot("PackageObjects")]
    public class PackageObjects : List<PackageObject>
    {
        /// <summary>
        /// Получить упакованный элемент по имени
        /// </summary>
        /// <param name="nameObj">Имя объекта</param>
        /// <returns>Элемент списка</returns>
        public PackageObject GetPackageObjectByName(string nameObj)
        {
            // Linear scan returning the first item whose Name matches ignoring case, so "Goods"
            // finds "GOODS"; returns null when nothing matches, so callers must check.
            foreach (PackageObject item in this)
            {
                if (item.Name.Equals(nameObj, StringComparison.OrdinalIgnoreCase))
                {
                    return item;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Значения для упаковки
    /// </summary>
    [Serializable]
    public class PackageObject
    {
        private double _time;

        /// <summary>
        /// Starts as an empty string, so objects built by the parameterless constructor, as
        /// XmlSerializer does, have a non-null Name.
        /// </summary>
        private string _name = string.Empty;

        public PackageObject()
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="name">Имя который упаковывается</param>
        /// <param name="size">Размер упаковки</param>
        public PackageObject(string name, int size)
        {
            _name = name;
            // The int argument is stored as the double Time value, which is what the Time
            // attribute serializes.
            _time = size;
        }

        /// <summary>
        /// Имя которое упаковывается
        /// </summary>
        [XmlAttribute(AttributeName = "Name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Размер упаковки
        /// </summary>
        [XmlAttribute(AttributeName = "Time")]
        public double Time
        {
            get { return _time; }
            set { _time = value; }
        }
    }
}
