// Stand-in for the OPC UA client libraries (Opc.Ua, Opc.Ua.Client) and OpcUaHelper, which no
// registry here serves in a form this build takes. The OPC UA server is a host and is not
// rebuilt: the client keeps the node values written through it in memory and reads them back;
// a node never written reads with a bad status and no value.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Opc.Ua
{
    public class NodeId
    {
        public NodeId(string identifier) { Identifier = identifier ?? ""; }
        public string Identifier { get; }
        public static explicit operator NodeId(string text) => new NodeId(text);
        public override string ToString() => Identifier;
    }

    public struct StatusCode
    {
        public const uint Good = 0;
        public const uint BadNodeIdUnknown = 0x80340000;
        public StatusCode(uint code) { Code = code; }
        public uint Code { get; }
        public static bool IsGood(StatusCode code) => (code.Code & 0xC0000000) == 0;
    }

    public struct Variant
    {
        public Variant(object value) { Value = value; }
        public object Value { get; }
    }

    /// <summary>The result of a node read.</summary>
    public class DataValue
    {
        public DataValue(object value, StatusCode status) { WrappedValue = new Variant(value); StatusCode = status; }
        public Variant WrappedValue { get; }
        public object Value => WrappedValue.Value;
        public StatusCode StatusCode { get; }
    }

    public class UserIdentity
    {
        public UserIdentity(string userName, string password) { DisplayName = userName; }
        public string DisplayName { get; }
    }
}

namespace Opc.Ua.Client
{
    public class Session
    {
        /// <summary>The stand-in server holds no methods, so every call is refused.</summary>
        public IList<object> Call(NodeId objectId, NodeId methodId, params object[] args)
        {
            throw new InvalidOperationException("BadMethodInvalid: " + methodId);
        }
    }
}

namespace OpcUaHelper
{
    using Opc.Ua;
    using Opc.Ua.Client;

    public class OpcUaClient
    {
        private readonly ConcurrentDictionary<string, object> nodes = new ConcurrentDictionary<string, object>();

        public UserIdentity UserIdentity { get; set; }
        public Session Session { get; private set; }
        public bool Connected => Session != null;

        public Task ConnectServer(string serverUrl)
        {
            if (string.IsNullOrWhiteSpace(serverUrl)) throw new ArgumentException("no server url");
            Session = new Session();
            return Task.CompletedTask;
        }

        public void Disconnect() => Session = null;

        public DataValue ReadNode(NodeId nodeId)
        {
            if (Session == null) throw new InvalidOperationException("not connected");
            return nodes.TryGetValue(nodeId.Identifier, out object value)
                ? new DataValue(value, new StatusCode(StatusCode.Good))
                : new DataValue(null, new StatusCode(StatusCode.BadNodeIdUnknown));
        }

        public bool WriteNode<T>(string tag, T value)
        {
            if (Session == null) throw new InvalidOperationException("not connected");
            nodes[tag] = value;
            return true;
        }
    }
}

namespace OpcUaHelper.Forms
{
    /// <summary>A plain window that shows the server url it was given; it browses nothing.</summary>
    public class FormBrowseServer : Form
    {
        public FormBrowseServer(string url)
        {
            Text = "OPC UA";
            ClientSize = new System.Drawing.Size(480, 120);
            Controls.Add(new TextBox { Dock = DockStyle.Top, ReadOnly = true, Text = url ?? "" });
        }
    }
}
