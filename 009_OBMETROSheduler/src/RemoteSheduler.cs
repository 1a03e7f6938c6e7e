using System;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;

namespace OBMETRO.Sheduler
{
    /// <summary>
    /// Takes the tasks that clients hand over through Remoting (the well-known object of the
    /// service's .config) and runs them here, answering when the client run ends.
    /// </summary>
    public class RemoteSheduler : MarshalByRefObject, IRemoteSheduler
    {
        public bool GetRemTask(Task task, long contextNodeId, string settings)
        {
            SheduleWorker.Log(LogLevel.Info, string.Format("Получена удаленная задача: {0}", task.ToString(contextNodeId.ToString(), settings)));
            return SheduleWorker.RunTask(task, contextNodeId.ToString(), true);
        }

        /// <summary>
        /// The object lives as long as the service.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
