using System;
using System.Collections.Generic;
using System.Linq;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.Sheduler
{
    /// <summary>
    /// The client processes the scheduler has started, each with the context (route or node and
    /// group) of its task. A process leaves the list when its exit is reported or when it is
    /// killed, so an exit after a kill is reported as a termination.
    /// </summary>
    public class ProcessManager
    {
        private static readonly ProcessManager _instance = new ProcessManager();
        private readonly Dictionary<ObmetroProcess, TaskContext> _processes = new Dictionary<ObmetroProcess, TaskContext>();

        public static ProcessManager Instance
        {
            get { return _instance; }
        }

        public int Count
        {
            get { lock (_processes) return _processes.Count; }
        }

        public void Add(ObmetroProcess process, TaskContext context)
        {
            lock (_processes)
                _processes[process] = context;
        }

        /// <summary>
        /// Takes the process off the list; false when it was no longer there (killed).
        /// </summary>
        public bool ReturnAppProcess(ObmetroProcess process)
        {
            lock (_processes)
                return _processes.Remove(process);
        }

        public bool ContainsProcess(TaskContext context)
        {
            lock (_processes)
                return _processes.Values.Any(c => c == context);
        }

        /// <summary>
        /// Kills the running processes of the context; false when one of them could not be killed.
        /// </summary>
        public bool KillByContext(TaskContext context)
        {
            return Kill(p => _processes[p] == context);
        }

        /// <summary>
        /// Kills the processes running longer than the given number of hours.
        /// </summary>
        public bool KillExpired(int hours)
        {
            return Kill(p => p.Started && !p.HasExited && DateTime.Now - p.StartTime > TimeSpan.FromHours(hours));
        }

        public bool KillAll()
        {
            return Kill(p => true);
        }

        private bool Kill(Func<ObmetroProcess, bool> match)
        {
            List<ObmetroProcess> victims;
            lock (_processes)
            {
                victims = _processes.Keys.Where(match).ToList();
                foreach (ObmetroProcess process in victims)
                    _processes.Remove(process);
            }
            bool killed = true;
            foreach (ObmetroProcess process in victims)
            {
                try
                {
                    // A process not started yet has nothing to kill.
                    if (process.Started && !process.HasExited)
                        process.Kill();
                }
                catch (Exception ex)
                {
                    SheduleWorker.Log(LogLevel.Error, ex.Message, ex);
                    killed = false;
                }
            }
            return killed;
        }
    }
}
