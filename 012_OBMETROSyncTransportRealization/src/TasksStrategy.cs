/*
 * Checks task schedules in incoming data in Services mode only. It works across the task table,
 * its ScheduleDays child table and the ScheduleDay grandchild table, joined through views sorted
 * on task_Id and ScheduleDays_Id. Tasks of type 602 need DaysOfWeek between 1 and 127 or are
 * dropped. Type 604 tasks lose only ScheduleDay rows whose DayOfMonth is outside 1 to 31, and
 * every other task, 602 included, loses its ScheduleDays rows. Removals are collected and applied
 * after the loop, and ToXml passes data through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using OBMETRO.SharedInterfaces.Realization;
using SharedInterfaces.Realization;
using System.Linq;

namespace OBMETRO.SyncTransport.Realization
{
    class TasksStrategy: DataProcessingStrategy
    {
        public TasksStrategy(SyncTransport transport)
            : base(transport)
        {
        }

        internal override object ProcessingFromXml(object obj)
        {
            if (!_transport.CurrentDeMode.Equals(DEMode.Services))
                return obj;

            DataTable taskTable = ((DataSet)obj).Tables["tasks_task"];
            DataTable taskScheduleDaysTable = ((DataSet)obj).Tables["tasks_ScheduleDays"];
            DataTable taskScheduleDayTable = ((DataSet)obj).Tables["tasks_ScheduleDay"];
            DataView taskScheduleDaysView = new DataView(taskScheduleDaysTable, null, "task_Id", DataViewRowState.CurrentRows);
            DataView taskScheduleDayView = new DataView(taskScheduleDayTable, null, "ScheduleDays_Id", DataViewRowState.CurrentRows);
            var rowsToRemove = new List<DataRow>();
            var scheduleDaysRowsToRemove = new List<DataRow>();
            var scheduleDayRowsToRemove = new List<DataRow>();            
            
            foreach (DataRow taskRow in taskTable.Rows)
            {
                // For every type other than 602 the DaysOfWeek cell is set to 0, so a 604 task
                // sent with 5 leaves with 0.
                if (!taskRow["ScheduleType"].Equals("602"))
                {
                    if (taskRow["DaysOfWeek"] != null || taskRow["DaysOfWeek"] != DBNull.Value)
                    {
                        taskRow["DaysOfWeek"] = 0;
                    }
                }

                if (taskRow["ScheduleType"].Equals("602"))
                {
                    // Example: DaysOfWeek 0 or 128 logs a warning with the task code and drops the
                    // task, while 1 and 127 pass. A missing value is dropped too.
                    if (taskRow["DaysOfWeek"] == null || taskRow["DaysOfWeek"] == DBNull.Value || Convert.ToInt32(taskRow["DaysOfWeek"]) > 127 || Convert.ToInt32(taskRow["DaysOfWeek"])<1)
                    {
                        LogAdapter.Log(LogLevel.Warn, _transport.Name, String.Format(ResourcesManager.Instance().GetMember("solriTor", "InvalidValueDaysOfWeek", true), taskRow["code"]));
                        rowsToRemove.Add(taskRow);
                    }
                }
                if (taskRow["ScheduleType"].Equals("604"))
                {
                    DataRowView[] taskScheduleDayRows = taskScheduleDaysView.FindRows(taskRow["task_Id"]);
                    // Each ScheduleDays row of the task is followed to its ScheduleDay rows. Each
                    // day out of range, such as 0 or 32, is logged and queued for removal, while
                    // 15 stays.
                    foreach (var dayRow in taskScheduleDayRows.Select(days => taskScheduleDayView.FindRows(days["ScheduleDays_Id"])).SelectMany(dayView => dayView.Where(day => Convert.ToInt32(day["DayOfMonth"]) > 31 || Convert.ToInt32(day["DayOfMonth"]) < 1)))
                      {
                            LogAdapter.Log(LogLevel.Warn, _transport.Name, String.Format(ResourcesManager.Instance().GetMember("solriTor", "InvalidValueDayOfMonth", true), taskRow["code"]));
                            scheduleDayRowsToRemove.Add(dayRow.Row);
                      }
                    // Skips the step below, so 604 tasks keep their ScheduleDays rows.
                    continue;
                }
                
                DataRowView[] taskScheduleDaysRows = taskScheduleDaysView.FindRows(taskRow["task_Id"]);
                scheduleDaysRowsToRemove.AddRange(taskScheduleDaysRows.Select(day => day.Row));
            }
                // AcceptChanges on the whole DataSet below then commits the edits, such as the
                // DaysOfWeek resets.
                foreach (var row in rowsToRemove)
                    taskTable.Rows.Remove(row);

                foreach (var row in scheduleDaysRowsToRemove)
                    taskScheduleDaysTable.Rows.Remove(row);

                foreach (var row in scheduleDayRowsToRemove)
                    taskScheduleDayTable.Rows.Remove(row);
                
            ((DataSet)obj).AcceptChanges();
            return obj;
        }

        internal override object ProcessingToXml(object obj)
        {
            return obj;
        }
    }
}
