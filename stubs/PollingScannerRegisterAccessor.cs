// Stand-in for the card SDK's scanner polling: it reads a scanner's busy register through the proxy.
using System;
using System.Threading.Tasks;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.Message.Client;
using Nova.Message;
using RSG;

namespace Nova.LCT.GigabitSystem.PollingScannerRegister
{
    public enum CheckResult
    {
        Success,
        Busy,
        Uknown
    }

    public class PollingScannerRegisterAccessor
    {
        // One byte that reads 0 while the scanner is free.
        public const int BusyRegisterAddr = 0x00010000;

        public PollingScannerRegisterAccessor(ILCTServerBaseProxy serverProxy)
        {
        }

        public class PackInfo
        {
            public string Com { get; set; }
            public byte Sender { get; set; }
            public byte Port { get; set; }
            public ushort Scanner { get; set; }
        }

        // Reads the busy register up to count times, interval ms apart, on a background task.
        public IPromise<CheckResult> ExcuteCheck(ILCTServerBaseProxy serverProxy, PackInfo pack, int interval, int count)
        {
            return new Promise<CheckResult>(Task.Run(async () =>
            {
                for (int i = 0; i < count; i++)
                {
                    if (i > 0)
                        await Task.Delay(interval);
                    var reply = new TaskCompletionSource<byte[]>();
                    var request = new PackageRequestReadData(
                        pack.Com, DEFAULT.CPU_SENDER_INDEX_BROADCAST, pack.Sender, (byte)DeviceTypes.ScanBoard, pack.Port,
                        pack.Scanner, (ushort)(BusyRegisterAddr >> 16), (ushort)(BusyRegisterAddr & 0xFFFF), 0,
                        CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, "Polling", 1, null,
                        (sender, result) => reply.SetResult(((PackageRequestReadData)result.Request).Data));
                    if (!serverProxy.SendRequestReadData(request))
                        throw new InvalidOperationException("Comm port " + pack.Com + " refused the polling read");
                    byte[] data = await reply.Task;
                    if (data == null)
                        return CheckResult.Uknown;
                    if (data[0] == 0)
                        return CheckResult.Success;
                }
                return CheckResult.Busy;
            }));
        }
    }
}
