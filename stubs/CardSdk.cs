// Stand-in for the card SDK (the Nova.* assemblies), written from how src/Global.cs calls it.
using System;
using Nova.IO.Port;
using Nova.Message;
using Nova.Message.Common;

namespace Nova.IO.Port
{
    public enum CommResults
    {
        NoReply,
        OK
    }
}

namespace Nova.Message.Common
{
    public enum PackageResults
    {
        Process
    }
}

namespace Nova.Message
{
    public class PackageBase
    {
        public PackageResults PackResult { get; set; }
        public CommResults CommResult { get; set; }
        public int AckCode { get; set; }
    }

    public class RequestResult
    {
        public PackageBase Request { get; set; }
    }

    // What a write and a read request have in common: where the register is and whom to tell.
    public class PackageRequestBase : PackageBase
    {
        public PackageRequestBase(string commPort, byte cast, byte port, ushort scanner, ushort xAddr, ushort yAddr,
                                  EventHandler<RequestResult> completeHandler)
        {
            CommPort = commPort;
            Register = (cast, port, scanner, xAddr, yAddr);
            CompleteHandler = completeHandler;
        }

        public string CommPort { get; }
        public (byte Cast, byte Port, ushort Scanner, ushort XAddr, ushort YAddr) Register { get; }
        public EventHandler<RequestResult> CompleteHandler { get; }
    }

    public class PackageRequestWriteData : PackageRequestBase
    {
        public PackageRequestWriteData(string commPort, byte sender, byte cast, byte msgType, byte port, ushort scanner,
                                       ushort xAddr, ushort yAddr, byte byteIndex, int timeOut, string strTag, bool repetFlag,
                                       byte[] data, int length, EventHandler<RequestResult> beginHandler,
                                       EventHandler<RequestResult> completeHandler)
            : base(commPort, cast, port, scanner, xAddr, yAddr, completeHandler)
        {
            Data = data[..length];
        }

        public byte[] Data { get; }
    }

    public class PackageRequestReadData : PackageRequestBase
    {
        public PackageRequestReadData(string commPort, byte sender, byte cast, byte msgType, byte port, ushort scanner,
                                      ushort xAddr, ushort yAddr, byte byteIndex, int timeOut, string strTag, int replyLength,
                                      EventHandler<RequestResult> beginHandler, EventHandler<RequestResult> completeHandler)
            : base(commPort, cast, port, scanner, xAddr, yAddr, completeHandler)
        {
            ReplyLength = replyLength;
        }

        public int ReplyLength { get; }
        public byte[] Data { get; set; }
    }
}

namespace Nova.LCT.GigabitSystem.Common
{
    public enum DeviceTypes
    {
        ScanBoard
    }

    public class ScanBoardPosition
    {
        public int SenderIndex { get; set; }
        public int PortIndex { get; set; }
        public int ScanBdIndex { get; set; }
    }

    public static class DEFAULT
    {
        public const byte CPU_SENDER_INDEX_BROADCAST = 0xFF;
    }

    public static class CommandTimeOut
    {
        public const int SENDER_SIMPLYCOMMAND_TIMEOUT = 1000;
    }
}

namespace Nova.LCT.Message.Client
{
    public interface ILCTServerBaseProxy
    {
        bool SendRequestWriteData(PackageRequestWriteData request);
        bool SendRequestReadData(PackageRequestReadData request);
    }
}

namespace Nova.Lct.Framework.Common
{
    public enum ReplyPackageResult
    {
        Complete,
        PollBusy,
        Uknown,
        MessageException
    }

    public class ResultData
    {
        public ReplyPackageResult ReplyPackageResult { get; set; }
        public string ResultMsg { get; set; }
    }
}
