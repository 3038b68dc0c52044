using Nova.IO.Port;
using Nova.Lct.Framework.Common;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.PollingScannerRegister;
using Nova.LCT.Message.Client;
using Nova.Message;
using Nova.Message.Common;
using Xunit;

namespace CommonMarsTransportOperate.Tests
{
    public class GlobalTests
    {
        private readonly CardServerStandIn server = new CardServerStandIn("COM3", 2);
        private readonly ScanBoardPosition position = new ScanBoardPosition { SenderIndex = 1, PortIndex = 2, ScanBdIndex = 1 };

        private bool Write(string port, int addr, byte[] data)
        {
            return Global.CommonSendCommand(server, port, DeviceTypes.ScanBoard, position, addr, "test", data);
        }

        private byte[] Read(string port, int addr, int length)
        {
            return Global.CommonReceiveCommand(server, port, DeviceTypes.ScanBoard, position, addr, "test", length);
        }

        [Fact]
        public void WrittenBytesReadBackAtAnAddressWithTheTopBitSet()
        {
            // Cast unchecked, 0x80020010 becomes a negative int, and the round trip shows that
            // such an address still reaches one register for both write and read.
            int addr = unchecked((int)0x80020010);
            Assert.True(Write("COM3", addr, new byte[] { 7, 8, 9 }));
            Assert.Equal(new byte[] { 7, 8, 9, 0 }, Read("COM3", addr, 4));
        }

        [Fact]
        public void RefusedPortAndMissingCardFailBothHelpers()
        {
            Assert.False(Write("COM9", 0x10, new byte[] { 1 }));
            Assert.Null(Read("COM9", 0x10, 1));
            // Index 2 is past the two scanners, so the port accepts the request but the reply is
            // NoReply, and both helpers must still fail.
            position.ScanBdIndex = 2;
            Assert.False(Write("COM3", 0x10, new byte[] { 1 }));
            Assert.Null(Read("COM3", 0x10, 1));
        }

        [Fact]
        public void NonZeroAckCodeIsNotCompleteOK()
        {
            var pack = new PackageBase { PackResult = PackageResults.Process, CommResult = CommResults.OK, AckCode = 1 };
            Assert.False(Global.IsCompleteOK(pack));
        }

        [Fact]
        public void FreeScannerIsComplete()
        {
            ResultData result = Global.CheckScannerIsFree(server, "COM3", 1, 2, 1, 5000, 10, 3);
            Assert.Equal(ReplyPackageResult.Complete, result.ReplyPackageResult);
            Assert.Equal(string.Empty, result.ResultMsg);
        }

        [Fact]
        public void BusyTimedOutMissingAndRefusedScannersAreReported()
        {
            Write("COM3", PollingScannerRegisterAccessor.BusyRegisterAddr, new byte[] { 1 });
            Assert.Equal(ReplyPackageResult.PollBusy, Global.CheckScannerIsFree(server, "COM3", 1, 2, 1, 5000, 10, 3).ReplyPackageResult);
            Assert.Equal(ReplyPackageResult.PollBusy, Global.CheckScannerIsFree(server, "COM3", 1, 2, 1, 100, 50, 20).ReplyPackageResult);
            // Scanner 2 has no card, so the read completes with Data left null and the accessor
            // returns Uknown.
            Assert.Equal(ReplyPackageResult.Uknown, Global.CheckScannerIsFree(server, "COM3", 1, 2, 2, 5000, 10, 3).ReplyPackageResult);
            // COM9 is refused, so the accessor throws with the port name in its message, and the
            // result is expected to carry that name in ResultMsg.
            ResultData refused = Global.CheckScannerIsFree(server, "COM9", 1, 2, 1, 5000, 10, 3);
            Assert.Equal(ReplyPackageResult.MessageException, refused.ReplyPackageResult);
            Assert.Contains("COM9", refused.ResultMsg);
        }
    }
}
