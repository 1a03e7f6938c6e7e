/*
 * A WCF client over IWebService that sends commands for a node to the remote service. Each
 * operation wraps the node id, plus a group for the replication calls, in a parameter object and
 * hands it to Channel. The constructors take either a named endpoint configuration or an explicit
 * binding and address.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Net;
using OBMETRO.Sheduler;
using System.Net.Sockets;

public class ShedulerClient : ClientBase<IWebService>
{
    public ShedulerClient()
    {
    }
    public ShedulerClient(string configurationName)
        : base(configurationName)
    {
    }

    public ShedulerClient(EndpointAddress address, Binding binding) 
        : base(binding, address)
    {
    }

    public void dexGetReplic(Int64 nodeId, string group)
    {
        var replicDexParams = new dexReplicParams();
        replicDexParams.Group = group;
        replicDexParams.NodeID = nodeId;
        Channel.dexGetReplic(replicDexParams);
    }
    public void dexSendReplic(Int64 nodeId, string group)
    {
        var replicDexParams = new dexReplicParams();
        replicDexParams.Group = group;
        replicDexParams.NodeID = nodeId;
        Channel.dexSendReplic(replicDexParams);
    }

    public void dexPing(Int64 nodeId)
    {
        var pingDexParams = new dexPingParams();
        // Uses the first IPv4 address of the local host, or null if it has none.
        var internalIP = Dns.GetHostEntry(Dns.GetHostName()).AddressList.Where(addr => addr.AddressFamily == AddressFamily.InterNetwork).Select(addr => addr.ToString()).FirstOrDefault();

        pingDexParams.IPinternal = internalIP;
        pingDexParams.NodeID = nodeId;
        Channel.dexPing(pingDexParams);
    }
}
