using System.ServiceModel;
using System.ServiceModel.Channels;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.Sheduler
{
    /// <summary>
    /// The WCF service of the scheduler: the online exchange of the mobile terminals (MT3) and the
    /// replica requests of the distributors. Each call gets its own instance, so calls run side by
    /// side.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class WebService : IWebService
    {
        public void dexOnline(OnlineDExParams request)
        {
            MT3.diffExchange(request.LoginID, request.FolderIn, request.FolderOut, request.Status, request.ClientVersion);
        }

        public void dexAfterUpload(AfterUploadParams request)
        {
            MT3.serviceUpload(request.LoginID, request.FolderIn);
        }

        public void dexBeforeDownload(BeforeDownloadParams request)
        {
            MT3.fullDownload(request.LoginID, request.FolderIn, request.FolderOut, request.ClientVersion);
        }

        public void dexAfterDownload(AfterDownloadParams request)
        {
            MT3.dexAfterDownload(request);
        }

        /// <summary>
        /// The distributor asks for its replica of the group: the send task for the node runs.
        /// </summary>
        public void dexGetReplic(dexReplicParams request)
        {
            RunReplicTask(request, ActionType.send);
        }

        /// <summary>
        /// The distributor has sent its replica of the group: the receive task for the node runs;
        /// its end hands the group to a sender of the node waiting in the shuttle queue.
        /// </summary>
        public void dexSendReplic(dexReplicParams request)
        {
            RunReplicTask(request, ActionType.get);
        }

        public void dexPing(dexPingParams request)
        {
            var endpoint = (RemoteEndpointMessageProperty)OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name];
            SheduleWorker.Log(LogLevel.Debug, string.Format("Ping {0} {1} {2}", request.NodeID, endpoint.Address, request.IPinternal));
            if (SheduleWorker.MsSqlDb != null)
                SheduleWorker.MsSqlDb.StorePing(endpoint.Address, request.NodeID, request.IPinternal);
        }

        private static void RunReplicTask(dexReplicParams request, ActionType action)
        {
            Task task = Task.Once("Synchronization", request.Group, request.NodeID.ToString(), null, action);
            if (!SheduleWorker.RunTask(task, request.NodeID.ToString(), true))
                throw new FaultException(string.Format("{0}: {1}", task.ToString(request.NodeID.ToString()), ResourcesManager.Instance().GetMember(ObmetroErrorCode.RemoteTaskError)));
        }
    }
}
