/*
 * Launches one scheduled task as an external process and reports its outcome. StartTask checks the
 * action and, for mass-transfer synchronization, the context state, then builds the command line
 * from the task, can wait a random number of seconds, and starts the process. ExecuteTask calls
 * StartTask and then blocks until the process exits. On exit, AppProcess_Exited returns the
 * process to ProcessManager, logs the result and, for synchronization get tasks, hands the group
 * to a waiting entry in SchedulerService.SendQ2.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Diagnostics;
using OBMETRO.SharedInterfaces.Realization;
using System.ServiceModel;
using SchedulerService = SharedInterfaces.Realization.SchedulerService;

namespace OBMETRO.Sheduler
{
    /// <summary>
    /// Derives from MarshalByRefObject, so callers in another application domain work through a
    /// proxy to this instance rather than a copy.
    /// </summary>
    public class CommandLauncher:MarshalByRefObject
    {
        /// <summary>
        /// Copied from the task in StartTask; AppProcess_Exited reads the mode from the task it is
        /// given instead.
        /// </summary>
        private DEMode _det;
        private ObmetroProcess _process;
        private TaskWrapper _taskWraper;
        private string _contextId;
        /// <summary>
        /// Only meaningful after the process has exited: zero counts as success, any other exit
        /// code as failure.
        /// </summary>
        private bool ProcessSucceed
        {
            get { return _process.ExitCode == 0; }
        }

        public CommandLauncher(ObmetroProcess AppProcess, TaskWrapper tsk, string contextId)
        {
            _process = AppProcess;
            _taskWraper = tsk;
            _contextId = contextId;
        }

        public TaskWrapper TaskWrapper
        {
            get { return _taskWraper; }
        }

        private void WriteToEventLog(string message)
        {
            SheduleWorker.WriteToEventLog(message);
        }

        private void WriteToEventLog(string message, EventLogEntryType type)
        {
            SheduleWorker.WriteToEventLog(message, type);
        }

        private void Log(LogLevel Level, string Message)
        {
            SheduleWorker.Log(Level, Message);
        }

        public void Log(LogLevel Level, string Message, Exception Ex)
        {
            SheduleWorker.Log(Level, Message, Ex);
        }

        /// <summary>
        /// Returns false at once if the start fails, without waiting; otherwise it blocks until
        /// exit.
        /// </summary>
        public bool ExecuteTask()
        {
            if (!StartTask())
                return false;
            _process.WaitForExit();
            return ProcessSucceed;
        }
        
        /// <summary>
        /// Returns false without starting anything for an unknown action, a busy mass-transfer
        /// context, a missing context switch or any start exception.
        /// </summary>
        public bool StartTask()
        {
            var action = TaskWrapper.Task.action.ToString(); 
            _det = TaskWrapper.Task.DET;
            // The action is compared in lowercase, so any casing of the four listed names passes;
            // any other action is logged with its name and stops here.
            switch (action.ToLower())
            {
                case "send":
                case "get":
                case "full_send":
                case "make_only":
                    break;
                default:
                    WriteToEventLog(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "IncorrectCommandNameError", true) + action);
                    return false;
            }

            if (_det == DEMode.SynchronizationMT)
            {
                // A context already present in MTRequests refuses the run, and ProcessManager
                // kills the processes of that context and group.
                if (MTRequests.Contains(_contextId))
                {
                    WriteToEventLog(string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "CantRunProcessMtAgentIsWorking", true), _contextId));
                    ProcessManager.Instance.KillByContext(new TaskContext(_contextId,TaskWrapper.Task.groupName));
                    return false;
                }
                if (TaskWrapper.Task.action == ActionType.send)
                {
                    // Stays null unless the exchange type is NetEnv; the exit delegate reads it
                    // only under the same condition.
                    LogDataExchangeAudit audit = null;
                    if (ObmetroHelper.MtExchangeType == ObmetroHelper.MTExchangeType.NetEnv)
                    {
                        audit = MtExhangeUtils.CreateAndSendLogAudit(AuditEventType.Audit_Type_Chicago_to_MT_Auto, _contextId.ToString(), ActionType.send);
                    }
                    // Task data is registered before the start; the Exited delegate below removes
                    // it on a non-zero exit, except for exit code -206, where it is kept.
                    MtDatatKeeper.AddTaskData(TaskWrapper.Task, _contextId);
                    // Attached to Exited, separately from the ProcessExited handlers added later;
                    // the delegate captures _process, audit and the context id.
                    _process.Exited += delegate(object task, EventArgs e)
                                           {
                                               if (_process.ExitCode != 0)
                                               {
                                                   if (_process.ExitCode != -206)
                                                   {//Архив не готов для отправки
                                                       MtDatatKeeper.DelTaskData(TaskWrapper.Task);
                                                   }
                                                   if (ObmetroHelper.MtExchangeType == ObmetroHelper.MTExchangeType.NetEnv)
                                                   {
                                                       MtExhangeUtils.LogFailExchange(audit, _contextId.ToString(), ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorMtSheduleExchangeWithCh", true));
                                                   }
                                               }

                                               else
                                               {
                                                   if (ObmetroHelper.MtExchangeType == ObmetroHelper.MTExchangeType.NetEnv)
                                                   {
                                                       MtExhangeUtils.LogSuccessExchange(audit, _contextId.ToString());
                                                   }
                                               }
                                           };
                }
            }

            try
            {
                // The same string becomes the process arguments and appears in the start log and
                // the final message.
                string args = _taskWraper.Task.ToString(_contextId);

                string testArgs = args.ToLower();

                // Send and get agents need the context, under the switch Task.ToString names for
                // the mode; the check runs on the lowercased argument string, so the key is
                // matched case-insensitively.
                if (testArgs.Contains("-action=send") || testArgs.Contains("-action=get"))
                {
                    string contextKey = _det == DEMode.SynchronizationMT || _det == DEMode.SynchronizationSTDB ? "-contextID" : "-contextNodeId";
                    // A missing context key logs an error and returns false before any environment
                    // variable or handler is attached.
                    if (!testArgs.Contains(contextKey.ToLower()))
                    {
                        SheduleWorker.Log(LogLevel.Error, string.Format(
                            ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ParComStrIsNotValid", true),
                            contextKey));
                        return false;
                    }
                }

                _process.StartInfo.Arguments = args;
                // EnvironmentVariables.Add throws on a duplicate key, so a second StartTask on the
                // same process instance ends in the catch below and returns false.
                _process.StartInfo.EnvironmentVariables.Add("obmetro_Sheduler", "obmetro_Sheduler");
                if (_taskWraper.Task.isRemoute)
                {
                    _process.StartInfo.EnvironmentVariables.Add("isRemoute", "isRemoute");
                }
                // Handlers run in subscription order: AppProcess_Exited first, then the task's own
                // exitHandler when one is set.
                _process.ProcessExited += AppProcess_Exited;
                if (_taskWraper.Task.exitHandler != null)
                {
                    _process.ProcessExited += _taskWraper.Task.exitHandler.Invoke;
                }
                _process.task = _taskWraper.Task;
                // Stays "+0 " when no delay applies; otherwise it holds the current time plus the
                // chosen seconds, and is used only in the start log.
                string time = "+0 ";
                if (SheduleSettings.Instance.DelayedStart > 0)
                {
                    // The delay applies when DelayedStartMode is empty or when one of its entries
                    // occurs in the arguments, ignoring case; otherwise the process starts at
                    // once.
                    if (SheduleSettings.Instance.DelayedStartMode.Any() &&
                        !SheduleSettings.Instance.DelayedStartMode.Any(
                            mode => _process.StartInfo.Arguments.ToLower().Contains(mode.ToLower())))
                    {
                        //do nothing
                    }
                    else
                    {
                        // The seed mixes the current ticks with the task number and keeps the low
                        // 16 bits. The upper bound of Next is exclusive, so DelayedStart = 10
                        // gives a sleep of 1 to 9 seconds on the calling thread.
                        var rand = new Random((int) ((DateTime.Now.Ticks + _taskWraper.TaskNumber) & 0xffff));
                        int time_sec = rand.Next(1, SheduleSettings.Instance.DelayedStart);
                        time = DateTime.Now + " + " + time_sec;
                        Thread.Sleep(time_sec*1000);
                    }
                }
                // An exception from this step or any earlier step in the try block is logged with
                // its message, and StartTask returns false.
                _process.Start();
                WriteToEventLog(string.Format(
                    ResourcesManager.Instance().GetMember("obmetro_Sheduler", "StartOperationToPerform", true),
                    args, _process.Id, _taskWraper.TaskNumber, time));
                return true;
            }
            catch (Exception e)
            {
                WriteToEventLog(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorStartingProcess", true) +
                                Environment.NewLine + e.Message);
                return false;
            }
        }

        private void EmptyHandler(object sender, Task e)
        {
        }
        
        /// <summary>
        /// If ProcessManager accepts the process back, the real exit code is logged as Information
        /// or Error; otherwise a terminated message with code -1 is logged as an error.
        /// </summary>
        private void AppProcess_Exited(object sender,Task e)
        {
            if (ProcessManager.Instance.ReturnAppProcess(_process))
            {
                WriteToEventLog(GetFinalMessage((ObmetroErrorCode) _process.ExitCode, false),
                    ProcessSucceed ? EventLogEntryType.Information : EventLogEntryType.Error);

                if (e.DET == DEMode.Synchronization && e.action == ActionType.get)
                {
                    // The first context node id becomes the SendQ2 key; Convert.ToInt64 throws if
                    // that id is not numeric.
                    long contextNodeId = Convert.ToInt64(e.ContextNodeID.First().ContextNodeID);
                    bool lockTaken = false;
                    try
                    {
                        // lockTaken lets finally release the lock only if it was acquired. The
                        // lock stays held through the wait loop, which checks up to 60 times, one
                        // second apart, for the entry's Group to become empty. If it does, the
                        // entry takes this task's group and its Trigger is set.
                        Monitor.Enter(SchedulerService.SendQ2, ref lockTaken);
                        if (SchedulerService.SendQ2.ContainsKey(contextNodeId))
                        {
                            int i = 0;
                            while (!string.IsNullOrEmpty(SchedulerService.SendQ2[contextNodeId].Group) && i < 60)
                            {
                                i++;
                                Thread.Sleep(1000);
                            }
                            if (string.IsNullOrEmpty(SchedulerService.SendQ2[contextNodeId].Group))
                            {
                                SchedulerService.SendQ2[contextNodeId].Group = e.groupName;
                                SchedulerService.SendQ2[contextNodeId].Trigger.Set();
                            }
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                            Monitor.Exit(SchedulerService.SendQ2);
                    }
                }
            }
            else
            {// Процесса уже нет!
                WriteToEventLog(GetFinalMessage((ObmetroErrorCode)(-1), true),
                   EventLogEntryType.Error);

            }
        }

        /// <summary>
        /// The terminated flag chooses the OperationTerminated template over OperationDone. It is
        /// filled with the task arguments, process id, status text and task number.
        /// </summary>
        private string GetFinalMessage(ObmetroErrorCode status, bool terminated)
        {
            string msg;
            msg = string.Format(
                ResourcesManager.Instance().GetMember("obmetro_Sheduler", terminated ? "OperationTerminated" : "OperationDone", true),
                        _taskWraper.Task.ToString(_contextId), _process.Id,
                        ResourcesManager.Instance().GetMember(status), _taskWraper.TaskNumber);

            return msg;
        }
    }
}
