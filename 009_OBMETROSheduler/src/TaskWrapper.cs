using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.Sheduler
{
    /// <summary>
    /// A task of the schedule with the number the worker gave it when it was started, so the log
    /// lines of one run can be told apart.
    /// </summary>
    public class TaskWrapper
    {
        private readonly Task _task;
        private readonly int _taskNumber;

        public TaskWrapper(Task task, int taskNumber)
        {
            _task = task;
            _taskNumber = taskNumber;
        }

        public Task Task
        {
            get { return _task; }
        }

        public int TaskNumber
        {
            get { return _taskNumber; }
        }
    }
}
