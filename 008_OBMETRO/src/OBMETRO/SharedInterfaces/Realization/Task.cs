/*
 * Holds one scheduled exchange task: XML-serialized schedule and target fields, plus runtime-only
 * fields marked XmlIgnore. It decides whether the task is due at a given minute or inside an
 * interval, builds the command-line argument string for the task, and starts an ObmetroProcess for
 * it. HitInPeriod combines GetIsTaskForTime, an exact-minute match, with GetNextTaskTime, a
 * forward search that uses GetNextExecutionDateByDays to move onto a listed weekday. WaitTask
 * starts a process, blocks until it exits and passes it to FinishLog for logging, while AsyncTask
 * starts one and returns it at once. Once builds a one-time task, and Clone copies every field.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Xml.Serialization;

namespace OBMETRO.SharedInterfaces.Realization
{
    /// <summary>
    /// Derives from EventArgs so an instance can be the argument of EventHandler&lt;Task&gt;, which
    /// is the type of exitHandler.
    /// </summary>
    [Serializable]
    public class Task : EventArgs, ICloneable
    {
        /// <summary>
        /// Drives all scheduling; GetIsTaskForTime and GetNextTaskTime dereference it and its lists
        /// without a null check.
        /// </summary>
        [XmlElement(ElementName = "Period")]
        public Period period;
        /// <summary>
        /// Read case-insensitively by DET, which calls ToLower on it, so it must be non-null
        /// whenever DET or either ToString overload is used.
        /// </summary>
        [XmlElement(ElementName = "GroupType")]
        public string groupType;
        [XmlElement(ElementName = "GroupName")]
        public string groupName;
        [XmlElement(ElementName = "Action")]
        public ActionType action;
        /// <summary>
        /// Compared in Equals(Task); Once sets it to 0.
        /// </summary>
        [XmlElement(ElementName = "CreatorId")]
        public Int64 creatorId;
        /// <summary>
        /// Once sets FromDate to one minute after creation and ToDate to the same value; the
        /// scheduling methods here read neither field.
        /// </summary>
        [XmlElement(ElementName = "FromDate")]
        public DateTime FromDate;
        [XmlElement(ElementName = "ToDate")]
        public DateTime ToDate;
        [XmlElement(ElementName = "Url")]
        public string Url;
        /// <summary>
        /// Kept as a string and passed into the argument line only when DET is ExchangeCO.
        /// </summary>
        [XmlElement(ElementName = "Timeout")]
        public string Timeout;
        
        /// <summary>
        /// Each entry pairs a context node ID with a settings name. Equals(Task, string) reads
        /// entry 0, so that overload needs at least one entry.
        /// </summary>
        [XmlElement(ElementName = "ContextNodeID", IsNullable = true)]
        public List<ContextNode> ContextNodeID;
        
        /// <summary>
        /// When true and MTVersion is null, ToString emits a fixed -mtVersion value instead of
        /// omitting it.
        /// </summary>
        [XmlElement(ElementName = "Mt3WorkWithSets", IsNullable = true)]
        public Nullable<bool> Mt3WorkWithSets;

        // Additional Parameters
        //
        [XmlIgnore]
        public bool isRemoute;
        /// <summary>
        /// inpath and outpath are not serialized and only appear as -inpath and -outpath when
        /// non-empty.
        /// </summary>
        [XmlIgnore]
        public string inpath;
        [XmlIgnore]
        public string outpath;
        /// <summary>
        /// Compared by delegate equality in Equals(Task) and carried into copies by Clone.
        /// </summary>
        [XmlIgnore]
        public EventHandler<Task> exitHandler;
        /// <summary>
        /// Takes priority over Mt3WorkWithSets when the -mtVersion argument is built.
        /// </summary>
        [XmlIgnore]
        public Version MTVersion;
        /// <summary>
        /// Appended verbatim after one space at the end of the argument line, without escaping.
        /// </summary>
        [XmlIgnore]
        public string AddParams;
        /// <summary>
        /// Maps groupType to a DEMode, ignoring case; any unrecognized text falls back to
        /// Synchronization. For example, "ExchangeCO" gives DEMode.ExchangeCO, and "Other" gives
        /// DEMode.Synchronization.
        /// </summary>
        [XmlIgnore]
        public DEMode DET
        {
            get
            {
                if (groupType.ToLower().Equals("synchronization"))
                    return DEMode.Synchronization;
                else if (groupType.ToLower().Equals("synchronizationmt"))
                    return DEMode.SynchronizationMT;
                else if (groupType.ToLower().Equals("synchronizationstdb"))
                    return DEMode.SynchronizationSTDB;
                else if (groupType.ToLower().Equals("replicationforsync"))
                    return DEMode.ReplicationForSync;
                else if (groupType.ToLower().Equals("exchangeco"))
                    return DEMode.ExchangeCO;
                else if (groupType.ToLower().Equals("confirmation"))
                    return DEMode.Confirmation;
                else
                    return DEMode.Synchronization;
            }
        }
        /// <summary>
        /// Сравнивает текущий экземпляр этого объекта с указанным объектом
        /// по Id контекстного узла
        /// </summary>
        /// <param name="task2">Объект, с которым проводится сравнение с текущим</param>
        /// <returns>true — если сравниваемые объекты одинаковы; в противном случае — false</returns>
        public bool Equals(Task task2, string contextNodeId)
        {
            // Two tasks count as equal here when their argument strings match. This task renders
            // the ID of its first context node, and task2 renders contextNodeId. Each
            // ToString(string) call looks up the settings name for its ID in its own list, so
            // settings, paths and versions all take part in the comparison.
            if (ToString(ContextNodeID[0].ContextNodeID) == task2.ToString(contextNodeId))
                return true;
            else
                return false;
        }
        /// <summary>
        /// Сравнивает текущий экземпляр этого объекта с указанным объектом
        /// по всем записям.
        /// </summary>
        /// <param name="task">Объект, с которым проводится сравнение с текущим</param>
        /// <returns>true — если сравниваемые объекты одинаковы; в противном случае — false</returns>
        public bool Equals(Task task)
        {
            if (ContextNodeID == null || task.ContextNodeID == null)
            {
                // поскольку при установке тасков с одинаковыми параметрами, только разными по Id профилей, в UI не передается ни один профиль вообще, то контекстным узлам присваивается значение null, из-за чего происходит исключение “System.NullReferenceException: Object reference not set to an instance of an object.”.
                return true;
            }
            // Collects this task's nodes that share neither the ID nor the settings name with any
            // node of task. One shared value is enough for a node to be matched: {A,"s1"} against
            // {B,"s1"} leaves the result empty. Only this task's nodes are checked against the
            // other's list.
            IEnumerable<ContextNode> different = ContextNodeID.Where(n => task.ContextNodeID.All(t => (t.ContextNodeID != n.ContextNodeID) && (t.settingsName != n.settingsName)));
            // groupName, AddParams and Mt3WorkWithSets are not part of this comparison; period is
            // compared through Period.Equals.
            if (action == task.action &&
                different.Count() == 0 &&
                creatorId == task.creatorId &&
                FromDate == task.FromDate &&
                groupType == task.groupType &&
                inpath == task.inpath &&
                isRemoute == task.isRemoute &&
                MTVersion == task.MTVersion &&
                outpath == task.outpath &&
                ToDate == task.ToDate &&
                period.Equals(task.period) &&
                exitHandler == task.exitHandler &&
                Url == task.Url &&
                Timeout == task.Timeout)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Tells whether the task is due at the minute of time; seconds are ignored. In every list
        /// -1 matches any value. For example, hourly with m_hours {9} and m_minutes {30} gives true
        /// at 09:30 and false at 10:30.
        /// </summary>
        public bool GetIsTaskForTime(DateTime time)
        {
            switch (period.periodicity)
            {
                case (Periodicity.minutely):
                    {
                        //
                        // Выполнение каждую минуту или N раз в час
                        //
                        foreach (int minute in period.m_minutes)
                        {
                            // Minutely schedules look only at the minute; the hour and day lists
                            // are not consulted.
                            if (minute == time.Minute || minute == -1)
                                return true;
                        }
                        break;
                    }
                // Hourly schedules need some pair of listed hour and minute to match; the day
                // lists are not consulted.
                case (Periodicity.hourly):
                    {
                        //
                        // Выполнение N раз в день
                        //
                        foreach (int hour in period.m_hours)
                        {
                            foreach (int minute in period.m_minutes)
                            {
                                if (minute == time.Minute || minute == -1)
                                    if (hour == time.Hour || hour == -1)
                                        return true;
                            }
                        }
                        break;
                    }
                // The weekday is compared through Period.DayOfWeekToNumber, so m_wDays uses that
                // numbering rather than the DayOfWeek enum values.
                case (Periodicity.daily):
                    {
                        //
                        // Выполнение в определенные дни недели по N раз в день
                        //
                        foreach (int day in period.m_wDays)
                        {
                            foreach (int hour in period.m_hours)
                            {
                                foreach (int minute in period.m_minutes)
                                {
                                    if (minute == time.Minute || minute == -1)
                                        if (hour == time.Hour || hour == -1)
                                            if (day == Period.DayOfWeekToNumber(time.DayOfWeek) || day == -1)
                                                return true;
                                }
                            }
                        }
                        break;
                    }
                // Monthly schedules compare against the day of the month, the hour and the minute.
                case (Periodicity.monthly):
                    {
                        //
                        // Выполнение N раз в месяц
                        //
                        foreach (int day in period.m_mDays)
                        {
                            foreach (int hour in period.m_hours)
                            {
                                foreach (int minute in period.m_minutes)
                                {
                                    if (minute == time.Minute || minute == -1)
                                        if (hour == time.Hour || hour == -1)
                                            if (day == time.Day || day == -1)
                                                return true;
                                }
                            }
                        }
                        break;
                    }

                // A one-time schedule uses only the first element of each list plus m_year, and
                // must match to the exact minute; -1 is not a wildcard here. The casts are needed
                // because the lists hold boxed objects.
                case (Periodicity.once):
                    {
                        //
                        // Однократное выполнение
                        //
                        if (((int)period.m_minutes[0] == time.Minute) &&
                            ((int)period.m_hours[0] == time.Hour) &&
                            ((int)period.m_mDays[0] == time.Day) &&
                            ((int)period.m_months[0] == time.Month) &&
                            (period.m_year == time.Year))
                            return true;
                        break;
                    }
                default:
                    break;
            }
            // Reached when nothing matched, when a list is empty, or when the periodicity has no
            // case.
            return false;
        }
        /// <summary>
        /// Returns currentDay moved forward, with its time of day kept, by the smallest number of
        /// days to any listed weekday, wrapping around a 7-day week. For example, with the current
        /// day numbered 5 and the list {2, 6}: day 2 needs 7-(5-2)=4 days and day 6 needs 1, so one
        /// day is added. If the current weekday is listed, zero days are added. With an empty list
        /// minDays stays Int32.MaxValue, and AddDays then throws ArgumentOutOfRangeException.
        /// </summary>
        private DateTime GetNextExecutionDateByDays(ArrayList WeekDaysList, DateTime currentDay)
        {
            int daycurrentNum = Period.DayOfWeekToNumber(currentDay.DayOfWeek);
            int minDays = Int32.MaxValue;

            foreach (int dayNum in WeekDaysList)
            {
                int daysCount = 0;
                if (daycurrentNum > dayNum)
                    daysCount = 7 - (daycurrentNum - dayNum);
                else
                    daysCount = dayNum - daycurrentNum;

                minDays = daysCount < minDays ? daysCount : minDays;
            }

            return currentDay.AddDays(minDays);
        }
        /// <summary>
        /// Searches for the earliest run time later than startTime and returns DateTime.MaxValue
        /// when none is found. Each case builds a candidate for every combination of list values,
        /// and the smallest candidate that differs from startTime is kept.
        /// </summary>
        private DateTime GetNextTaskTime(DateTime startTime)
        {
            DateTime getNext = DateTime.MaxValue;
            DateTime next;
            // For every periodicity except once, returns no time at all unless today's weekday
            // number is in m_wDays and today's day of month is in m_mDays. This test reads
            // DateTime.Now, not startTime, and uses Contains, so a -1 entry does not satisfy it.
            if (period.periodicity != Periodicity.once && (!(period.m_wDays.Contains(Period.DayOfWeekToNumber(DateTime.Now.DayOfWeek))
                && period.m_mDays.Contains(DateTime.Now.Day))))
            {
                return DateTime.MaxValue;
            }
            switch (period.periodicity)
            {
                case (Periodicity.minutely):
                    {
                        //
                        // Выполнение каждую минуту или N раз в час
                        //
                        foreach (int minute in period.m_minutes)
                        {
                            // A wildcard minute means every minute, so the next run is one minute
                            // after startTime.
                            if (minute == -1)
                            {
                                 return startTime.AddMinutes(1);
                            }
                            // Minute 0 at :59 is reached by adding one minute, which rolls into
                            // the next hour. Any other minute is set inside startTime's hour,
                            // which can lie in the past.
                            if (minute == 0 && (startTime.Minute == 59))
                            {
                                next = startTime.AddMinutes(1);
                            }
                            else
                            {
                                next = startTime.AddMinutes(-startTime.Minute + minute);
                            }
                            // The candidate counts only if its hour is listed in m_hours.
                            // Otherwise getNext is reset to MaxValue, which also discards a
                            // candidate kept from an earlier minute in the loop.
                            if (period.m_hours.Contains(next.Hour))
                            {
                                if (next < startTime)
                                {
                                    // A past candidate moves to the next hour and then to the
                                    // nearest listed weekday. For example, from 10:20 with minute
                                    // 15: 10:15 is earlier, so it becomes 11:15 on the same date
                                    // if today's weekday is listed.
                                    next = next.AddHours(1); // Час
                                    next = GetNextExecutionDateByDays(period.m_wDays, next);
                                }
                                // Excluding a candidate equal to startTime makes an exact match at
                                // startTime yield a later time rather than the start itself.
                                if (getNext > next && next != startTime)
                                    getNext = next;
                            }
                            else
                                getNext = DateTime.MaxValue;


                        }
                        break;
                    }
                case (Periodicity.hourly):
                    {
                        //
                        // Выполнение N раз в день
                        //
                        foreach (int hour in period.m_hours)
                        {
                            foreach (int minute in period.m_minutes)
                            {
                                // Both values are wildcards, so the task runs every minute.
                                if ((minute == -1) && (hour == -1))
                                {
                                    return startTime.AddMinutes(1);
                                }
                                // Wildcard hour: the listed minute in the current hour, or in the
                                // next hour if it has passed. For example, from 10:40 with minute
                                // 15 the result is 11:15.
                                if (hour == -1)
                                {
                                    next = startTime.AddMinutes(-startTime.Minute + minute);
                                    if (next < startTime)
                                        next = next.AddHours(1);
                                }
                                else
                                {
                                    // Fixed hour: minute and hour are set on startTime's date. If
                                    // that time has passed, it moves to the next day and then on
                                    // to the nearest listed weekday. For example, from 14:00 with
                                    // 09:30 the result is 09:30 on the following day or later.
                                    next = startTime.AddMinutes(-startTime.Minute + minute);
                                    next = next.AddHours(-next.Hour + hour);
                                    if (next < startTime)
                                    {
                                        next = next.AddDays(1);
                                        next = GetNextExecutionDateByDays(period.m_wDays, next);
                                    }
                                }
                                if (getNext > next && next != startTime)
                                    getNext = next;
                            }
                        }
                        break;
                    }
                case (Periodicity.daily):
                    {
                        //
                        // Выполнение в определенные дни недели по N раз в день
                        //
                        foreach (int day in period.m_wDays)
                        {
                            foreach (int hour in period.m_hours)
                            {
                                foreach (int minute in period.m_minutes)
                                {
                                    // With all three values as wildcards the task runs every
                                    // minute.
                                    if (minute == -1 && hour == -1 && day == -1)
                                    {
                                        return startTime.AddMinutes(1);
                                    }
                                    // Wildcard weekday: the same minute and hour rules as the
                                    // hourly case, but without the weekday adjustment.
                                    if (day == -1)
                                    {
                                        if (hour == -1)
                                        {
                                            next = startTime.AddMinutes(-startTime.Minute + minute);
                                            if (next < startTime)
                                                next = next.AddHours(1);
                                        }
                                        else
                                        {
                                            DateTime temp = startTime.AddHours(-startTime.Hour + hour);
                                            next = temp.AddMinutes(-startTime.Minute + minute);
                                            if (next < startTime)
                                                next = next.AddDays(1);
                                        }
                                    }
                                    else
                                    {
                                        // Fixed weekday: moves to that weekday in startTime's week
                                        // using Period numbering, then sets the hour and minute,
                                        // with a wildcard keeping startTime's value. A time
                                        // already passed is pushed a week later. For example, from
                                        // day 3 at 12:00 with day 1 at 08:00, two days back is
                                        // earlier, so 7 days are added.
                                        DateTime temp = startTime.AddDays(-Period.DayOfWeekToNumber(startTime.DayOfWeek) + day);
                                        temp = temp.AddHours(-startTime.Hour + (hour == -1 ? startTime.Hour : hour));
                                        next = temp.AddMinutes(-startTime.Minute + (minute == -1 ? startTime.Minute : minute));
                                        if (next < startTime)
                                            next = next.AddDays(7);
                                    }
                                    if (getNext > next && next != startTime)
                                        getNext = next;
                                }
                            }
                        }
                        break;
                    }
                case (Periodicity.monthly):
                    {
                        //
                        // Выполнение N раз в месяц
                        //
                        foreach (int day in period.m_mDays)
                        {
                            foreach (int hour in period.m_hours)
                            {
                                foreach (int minute in period.m_minutes)
                                {
                                    // The monthly case follows the same shape as the daily one,
                                    // with the day of the month in place of the weekday.
                                    if (minute == -1 && hour == -1 && day == -1)
                                    {
                                        return startTime.AddMinutes(1);
                                    }
                                    if (day == -1)
                                    {
                                        if (hour == -1)
                                        {
                                            next = startTime.AddMinutes(-startTime.Minute + minute);
                                            if (next < startTime)
                                                next = next.AddHours(1);
                                        }
                                        else
                                        {
                                            DateTime temp = startTime.AddHours(-startTime.Hour + hour);
                                            next = temp.AddMinutes(-startTime.Minute + minute);
                                            if (next < startTime)
                                                next = next.AddDays(1);
                                        }
                                    }
                                    else
                                    {
                                        // Moves to the listed day within startTime's month by
                                        // adding the difference in days. A day the month lacks
                                        // rolls into the next month: from April 10 with day 31,
                                        // adding 21 days gives May 1. A time already passed is
                                        // moved one month later.
                                        DateTime temp = startTime.AddDays(-startTime.Day + day);
                                        temp = temp.AddHours(-startTime.Hour + (hour == -1 ? startTime.Hour : hour));
                                        next = temp.AddMinutes(-startTime.Minute + (minute == -1 ? startTime.Minute : minute));
                                        if (next < startTime)
                                            next = next.AddMonths(1);
                                    }
                                    if (getNext > next && next != startTime)
                                        getNext = next;
                                }
                            }
                        }
                        break;
                    }

                // Built from the first element of each list with seconds set to 0, ignoring
                // startTime. Out-of-range components make the DateTime constructor throw
                // ArgumentOutOfRangeException.
                case (Periodicity.once):
                    {
                        //
                        // Однократное выполнение
                        return new DateTime(period.m_year, (int)period.m_months[0],
                          (int)period.m_mDays[0], (int)period.m_hours[0], (int)period.m_minutes[0], 0);
                    }
            }
            // Stays DateTime.MaxValue when no candidate was accepted.
            return getNext;
        }

        /// <summary>
        /// Tells whether the task runs inside the interval. When checkStartTime is true,
        /// startPeriod's own minute is tested first with an exact match. For example, a schedule at
        /// minute 3 of every hour, checked from 10:00 to 10:05, finds 10:03 and returns true.
        /// </summary>
        public bool HitInPeriod(DateTime startPeriod, DateTime endPeriod, bool checkStartTime)
        {
            if (checkStartTime == true && GetIsTaskForTime(startPeriod))
                return true;
            // A MaxValue result, meaning no next time, falls inside the interval only when
            // endPeriod is itself DateTime.MaxValue.
            DateTime nextTaskTime = GetNextTaskTime(startPeriod);
            // With checkStartTime, the next time must fall in [startPeriod, endPeriod]. Without
            // it, the next time must fall in (startPeriod, endPeriod].
            if ((checkStartTime == true && startPeriod <= nextTaskTime && nextTaskTime <= endPeriod) ||
                    (checkStartTime == false && (startPeriod < nextTaskTime && nextTaskTime <= endPeriod)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the settings name of the first context node whose ID text equals contextID,
        /// ignoring case. If none matches, settings stay empty and no -settings argument is
        /// produced.
        /// </summary>
        public string ToString(string contextID)
        {
            string settings = string.Empty;
            foreach (var ctx in this.ContextNodeID)
            {
                if (ctx.ContextNodeID.ToString().Equals(contextID, StringComparison.OrdinalIgnoreCase))
                {
                    settings = ctx.settingsName;
                    break;
                }
            }
            return ToString(contextID, settings);
        }

        /// <summary>
        /// Builds the argument line as -det and -action followed by optional parts. Values that
        /// came from text are passed through ObmetroHelper.EscapeArguments. For example, with DET
        /// ExchangeCO, action get, group "G", contextID "5", settings "default", Timeout "30" and
        /// nothing else set, the result holds -det=ExchangeCO -action=get -group=, -contextNodeID=
        /// and -timeout= followed by the escaped values. A contextID of "-1" drops the context
        /// argument. SynchronizationMT and SynchronizationSTDB use the key contextID instead of
        /// contextNodeID.
        /// </summary>
        public string ToString(string contextID, string settings)
        {
            var result = String.Format("-det={0} -action={1}{2}{3}{4}{5}{6}{7}{8}{9}",
                this.DET,
                this.action,
                String.IsNullOrEmpty(this.groupName) ? string.Empty : (" -group=" + ObmetroHelper.EscapeArguments(this.groupName)),
                contextID.Equals("-1", StringComparison.OrdinalIgnoreCase) ? string.Empty : (" -" + (this.DET == DEMode.SynchronizationMT || this.DET == DEMode.SynchronizationSTDB ? "contextID" : "contextNodeID") + "=") + ObmetroHelper.EscapeArguments(contextID),
                String.IsNullOrEmpty(settings) || settings.ToLower() == "default" ? string.Empty : " -settings=" + ObmetroHelper.EscapeArguments(settings),
                String.IsNullOrEmpty(this.inpath) ? string.Empty : " -inpath=" + ObmetroHelper.EscapeArguments(this.inpath),
                String.IsNullOrEmpty(this.outpath) ? string.Empty : " -outpath=" + ObmetroHelper.EscapeArguments(this.outpath),
                this.MTVersion != null ? " -mtVersion=" + this.MTVersion.ToString() : this.Mt3WorkWithSets.HasValue && this.Mt3WorkWithSets.Value ? " -mtVersion=4.1.2" : string.Empty,
                this.DET == DEMode.ExchangeCO && this.Timeout != null ? " -timeout=" + ObmetroHelper.EscapeArguments(this.Timeout) : string.Empty,
                this.DET == DEMode.ExchangeCO && this.Url != null ? " -url=" + ObmetroHelper.EscapeArguments(this.Url) : string.Empty);

            // AddParams goes last, so anything it contains follows all generated arguments.
            if (!string.IsNullOrEmpty(this.AddParams))
                result += " " + this.AddParams;

            return result;
        }
        /// <summary>
        /// True only when one node matches both the ID and the settings name, which is stricter
        /// than the node matching in Equals(Task), where either value is enough.
        /// </summary>
        public bool ContainsContext(ContextNode context)
        {
            foreach (ContextNode item in this.ContextNodeID)
                if (item.ContextNodeID == context.ContextNodeID && item.settingsName == context.settingsName)
                    return true;
            return false;
        }
        /// <summary>
        /// Runs with session 0, no explicit version, and waits with no time limit.
        /// </summary>
        public static int WaitTask(Task task, string contextnodeid)
        {
            return WaitTask(task, contextnodeid, 0, null, 0);
        }
        public static int WaitTask(Task task, string contextnodeid, ulong session)
        {
            return WaitTask(task, contextnodeid, session, null, 0);
        }

        /// <summary>
        /// Starts the process and blocks until it exits. timeout is in milliseconds, since it goes
        /// to WaitForExit and is logged divided by 1000; 0 or less means no limit. If the limit
        /// passes, the process is killed, an error is logged and 1 is returned. Otherwise the
        /// process exit code is returned, or -1 when none is available.
        /// </summary>
        public static int WaitTask(Task task, string routeId, ulong session, Version mtVersion, int timeout = 0)
        {
            ObmetroProcess p = null;
            try
            {
                p = new ObmetroProcess(task, routeId, session, mtVersion);

                p.Start();

                // Logged after Start so that p.Id refers to the running process.
                global::SharedInterfaces.Realization.LogAdapter.Log(LogLevel.Info, "Sheduler", string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "StartTask", true), session, p.StartInfo.Arguments, p.Id));
                if (timeout > 0)
                {
                    if (!p.WaitForExit(timeout))
                    {
                        p.Kill();
                        // FinishLog is skipped on this path, so a timed-out run gets only this
                        // error entry.
                        global::SharedInterfaces.Realization.LogAdapter.Log(LogLevel.Error, "Sheduler", string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "OperationTerminated2", true), p.StartInfo.Arguments, timeout / 1000));
                        return 1;
                    }
                }
                else
                    p.WaitForExit();
                // Called only after a normal exit, so ExitCode can be read inside FinishLog.
                FinishLog(p, session);
            }
            catch (Exception exp)
            {
                // A failure to create or start the process is logged at Info level with the
                // exception; control then falls through to the exit-code read below.
                global::SharedInterfaces.Realization.LogAdapter.Log(LogLevel.Info, "obmetro_Sheduler", ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorStartingProcess", true), exp, true);
            }
            // After a caught exception, ExitCode is read from a process that may not have started
            // or exited. -1 is returned when no exit code is available.
            if (p != null)
            {
                try
                {
                    return p.ExitCode;
                }
                catch (InvalidOperationException)
                {
                    return -1;
                }
            }
            else
                return -1;
        }

        public static void FinishLog(ObmetroProcess p, ulong session)
        {
            // The exit code is cast to ObmetroErrorCode to look up its description, so codes should
            // map to that enum.
            var info = string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "TaskEnd", true), session, p.StartInfo.Arguments, ResourcesManager.Instance().GetMember((ObmetroErrorCode)p.ExitCode), p.Id);
            // The entry is logged as an error only when the exit code is nonzero and a
            // standard-error stream exists.
            global::SharedInterfaces.Realization.LogAdapter.Log(p.ExitCode != 0 && p.StandardError != null ? LogLevel.Error : LogLevel.Info, "Sheduler", info);
            // For negative exit codes the whole standard-error text is also logged, tagged with
            // the session and process id; ReadToEnd blocks until that stream ends.
            if (p.ExitCode < 0 && p.StandardError != null )
                global::SharedInterfaces.Realization.LogAdapter.Log(LogLevel.Error, "Sheduler", string.Format("[{0}] [{1}] {2}", session, p.Id, p.StandardError.ReadToEnd()));
        }

        /// <summary>
        /// Starts the process without waiting and returns it, or returns null if creation or start
        /// failed. The exit handler is attached before Start so that an early exit still reaches
        /// it. No exit logging through FinishLog happens here.
        /// </summary>
        public static ObmetroProcess AsyncTask(Task task, string routeId, ulong session, Version mtVersion, ObmetroEventHandler exited)
        {
            try
            {
                ObmetroProcess p = new ObmetroProcess(task, routeId, session, mtVersion);
                p.ProcessExited += exited;

                p.Start();
                global::SharedInterfaces.Realization.LogAdapter.Log(LogLevel.Info, "Sheduler", string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "StartTask", true), session, p.StartInfo.Arguments, p.Id));
                return p;
            }
            catch (Exception exp)
            {
                global::SharedInterfaces.Realization.LogAdapter.Log(LogLevel.Info, "obmetro_Sheduler", ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorStartingProcess", true), exp, true);
                return null;
            }
        }

        /// <summary>
        /// Builds a one-time task with a single context node. Its settings name is empty, so
        /// ToString emits no -settings argument. isRemoute is first cleared, then set from
        /// isremote, so the parameter decides the final value.
        /// </summary>
        public static Task Once(string groupType, string groupName, string contextNodeID, EventHandler<Task> íandler, ActionType action = ActionType.get, bool isremote = false)
        {
            var task = new Task()
                {
                    creatorId = 0,
                    FromDate = DateTime.Now.AddMinutes(1)
                };
            task.ToDate = task.FromDate;
            task.period = new Period();
            task.period.periodicity = Periodicity.once;
            // The once schedule is filled from the current time through Period.writeOnceTime.
            task.period.writeOnceTime(DateTime.Now);
            task.isRemoute = false;
            task.groupType = groupType;
            task.groupName = groupName;
            task.ContextNodeID = new List<ContextNode>();
            task.ContextNodeID.Add(new ContextNode(contextNodeID, ""));
            task.exitHandler = íandler;
            task.action = action;
            task.isRemoute = isremote;
            return task;
        }

        #region ICloneable Members


        /// <summary>
        /// Copies every field. Context nodes are rebuilt into a new list and period is copied
        /// through its own Clone, so changing them on the copy leaves this task untouched. Null
        /// reference fields stay null on the copy.
        /// </summary>
        public Object Clone()
        {
            Task t = new Task();
            t.action = this.action;
            if (ContextNodeID != null)
            {
                t.ContextNodeID = new List<ContextNode>();
                foreach (var item in ContextNodeID)
                {
                    t.ContextNodeID.Add(new ContextNode(item.ContextNodeID, item.settingsName));
                }
            }
            t.creatorId = creatorId;
            t.FromDate = FromDate;
            if (groupName != null)
                t.groupName = groupName.Clone().ToString();
            if (groupType != null)
                t.groupType = groupType.Clone().ToString();
            if (inpath != null)
                t.inpath = inpath.Clone().ToString();
            t.isRemoute = isRemoute;
            t.MTVersion = MTVersion;
            if (outpath != null)
                t.outpath = outpath.Clone().ToString();
            t.ToDate = ToDate;
            if (period != null)
                t.period = (Period)period.Clone();
            if (Url != null)
                t.Url = (string)Url.Clone();
            if (Timeout != null)
                t.Timeout = (string)Timeout.Clone();
            // The copy's handler starts as null, so adding this task's delegate gives it the same
            // invocation list.
            t.exitHandler += this.exitHandler;
            t.Mt3WorkWithSets = this.Mt3WorkWithSets;
            t.AddParams = this.AddParams;
            return t;
        }

        #endregion
    }
}
