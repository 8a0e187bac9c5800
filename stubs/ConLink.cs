// Stand-in for the ConLink device library, which no registry here serves. Its FINS connections
// keep an in-memory address space like the HslCommunication stand-in (HslCommunication.cs);
// no protocol is spoken.
namespace ConLink
{
    public class OperateResult
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; } = "";
    }

    public class OperateResult<T> : OperateResult
    {
        public OperateResult() { }
        public OperateResult(T content) { IsSuccess = true; Content = content; }
        public OperateResult(string failure) { IsSuccess = false; Message = failure; }

        /// <summary>Null when the read failed.</summary>
        public T Content { get; set; }

        public string ToMessageShowString() => (IsSuccess ? "Success" : "Failed") + (string.IsNullOrEmpty(Message) ? "" : ": " + Message);
    }
}

namespace ConLink.Core
{
    public enum DataFormat { ABCD, BADC, CDAB, DCBA }

    /// <summary>The byte order of a ConLink connection, in ConLink's own DataFormat.</summary>
    public class ReverseWordTransform
    {
        private readonly HslCommunication.Core.ByteTransform order;
        internal ReverseWordTransform(HslCommunication.Core.ByteTransform order) { this.order = order; }
        public DataFormat DataFormat
        {
            get => (DataFormat)(int)order.DataFormat;
            set => order.DataFormat = (HslCommunication.Core.DataFormat)(int)value;
        }
    }
}

namespace ConLink.Core.IMessage
{
    public class FinsMessage { }
}

namespace ConLink.Core.Net
{
    public class NetworkDoubleBase<TNetMessage, TTransform> : HslCommunication.Core.InMemoryDevice
    {
        public NetworkDoubleBase() : base(true, HslCommunication.Core.DataFormat.CDAB)
        {
            ByteTransform = new ReverseWordTransform(base.ByteTransform);
        }
        public new ReverseWordTransform ByteTransform { get; }
    }
}

namespace ConLink.Profinet.Omron
{
    public class OmronFinsNet : Core.Net.NetworkDoubleBase<Core.IMessage.FinsMessage, Core.ReverseWordTransform>
    {
        public OmronFinsNet() { Port = 9600; }
        public byte SA1 { get; set; }
        public byte DA2 { get; set; }
        /// <summary>Connects from the given local port.</summary>
        public HslCommunication.OperateResult ConnectServer(int localPort) => ConnectServer();
    }

    /// <summary>Derives from HslCommunication's, since the driver casts one to the other.</summary>
    public class OmronFinsUdp : HslCommunication.Profinet.Omron.OmronFinsUdp
    {
        public OmronFinsUdp()
        {
            ByteTransform = new Core.ReverseWordTransform(base.ByteTransform);
        }
        public new Core.ReverseWordTransform ByteTransform { get; }
    }
}
