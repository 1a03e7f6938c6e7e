using System;
using System.Collections;
using System.Linq;
using System.Xml.Serialization;

namespace OBMETRO.SharedInterfaces.Realization
{
    /// <summary>
    /// The schedule of a Task. It is stored as a cron-like mask, "minute hour day-of-month month
    /// day-of-week [year]"; readCronTimeMask fills the lists that Task evaluates from it. A field
    /// is "*", a number, a range "a-b" or a comma list of those. Days of the week count from
    /// Monday (1) to Sunday (7). A "*" for minutes or hours becomes -1, which Task reads as "any";
    /// a "*" for days and months lists every value.
    /// </summary>
    [Serializable]
    public class Period : ICloneable
    {
        [XmlElement(ElementName = "Periodicity")]
        public Periodicity periodicity;
        [XmlElement(ElementName = "TimeMask")]
        public string timeMask;
        [XmlElement(ElementName = "HourFrom")]
        public int m_hourFrom;
        [XmlElement(ElementName = "HourTo")]
        public int m_hourTo;
        [XmlElement(ElementName = "Interval")]
        public int m_period;

        [XmlIgnore]
        public ArrayList m_minutes = new ArrayList();
        [XmlIgnore]
        public ArrayList m_hours = new ArrayList();
        [XmlIgnore]
        public ArrayList m_mDays = new ArrayList();
        [XmlIgnore]
        public ArrayList m_months = new ArrayList();
        [XmlIgnore]
        public ArrayList m_wDays = new ArrayList();
        [XmlIgnore]
        public int m_year;

        /// <summary>
        /// Monday is 1, Sunday is 7.
        /// </summary>
        public static int DayOfWeekToNumber(DayOfWeek day)
        {
            return day == DayOfWeek.Sunday ? 7 : (int)day;
        }

        /// <summary>
        /// Fills the lists from a mask; a mask with a wrong number of fields or a bad value throws
        /// FormatException.
        /// </summary>
        public void readCronTimeMask(string mask)
        {
            string[] fields = (mask ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length != 5 && fields.Length != 6)
                throw new FormatException(string.Format("Wrong schedule mask '{0}'", mask));

            m_minutes = ReadField(fields[0], 0, 59, true);
            m_hours = ReadField(fields[1], 0, 23, true);
            m_mDays = ReadField(fields[2], 1, 31, false);
            m_months = ReadField(fields[3], 1, 12, false);
            m_wDays = ReadField(fields[4], 1, 7, false);
            m_year = fields.Length == 6 ? int.Parse(fields[5]) : 0;
            timeMask = mask;
        }

        /// <summary>
        /// A run at the given minute, hour and year day, once.
        /// </summary>
        public void writeOnceTime(DateTime time)
        {
            readCronTimeMask(string.Format("{0} {1} {2} {3} {4} {5}", time.Minute, time.Hour, time.Day, time.Month,
                DayOfWeekToNumber(time.DayOfWeek), time.Year));
        }

        /// <summary>
        /// A run at the given minute and hour on the given days of the week.
        /// </summary>
        public void writeDailyTime(int minute, int hour, ArrayList wDays)
        {
            readCronTimeMask(string.Format("{0} {1} * * {2}", minute, hour, string.Join(",", wDays.Cast<object>())));
        }

        private static ArrayList ReadField(string field, int min, int max, bool anyAsMinusOne)
        {
            var values = new ArrayList();
            if (field == "*")
            {
                if (anyAsMinusOne)
                    values.Add(-1);
                else
                    for (int i = min; i <= max; i++)
                        values.Add(i);
                return values;
            }
            foreach (string part in field.Split(','))
            {
                string[] range = part.Split('-');
                int from = int.Parse(range[0]);
                int to = range.Length > 1 ? int.Parse(range[1]) : from;
                if (range.Length > 2 || from < min || to > max || from > to)
                    throw new FormatException(string.Format("Wrong schedule field '{0}'", field));
                for (int i = from; i <= to; i++)
                    if (!values.Contains(i))
                        values.Add(i);
            }
            return values;
        }

        public override bool Equals(object obj)
        {
            var other = obj as Period;
            return other != null && periodicity == other.periodicity && timeMask == other.timeMask &&
                   m_hourFrom == other.m_hourFrom && m_hourTo == other.m_hourTo && m_period == other.m_period;
        }

        public override int GetHashCode()
        {
            return (timeMask ?? string.Empty).GetHashCode() ^ (int)periodicity;
        }

        public object Clone()
        {
            var period = (Period)MemberwiseClone();
            period.m_minutes = (ArrayList)m_minutes.Clone();
            period.m_hours = (ArrayList)m_hours.Clone();
            period.m_mDays = (ArrayList)m_mDays.Clone();
            period.m_months = (ArrayList)m_months.Clone();
            period.m_wDays = (ArrayList)m_wDays.Clone();
            return period;
        }
    }
}
