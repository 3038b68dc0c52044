/*
 * Turns callback-based register requests to a scan board into blocking calls. Each method builds a
 * request, hands it to the server proxy, and then waits on an AutoResetEvent. The completion
 * callback sets that event, or the method sets it itself when the proxy refuses the send. Writes
 * and reads split the 32-bit address the same way and send from the broadcast CPU sender index.
 * The free check wraps a promise-based polling accessor in a timed wait and maps the outcome onto
 * a ResultData.
 */
using Nova.LCT.Message.Client;
using Nova.LCT.GigabitSystem.Common;
using Nova.Message;
using Nova.Message.Common;
using Nova.IO.Port;
using System.Threading;
using RSG;
using System;
using Nova.LCT.GigabitSystem.PollingScannerRegister;
using Nova.Lct.Framework.Common;


namespace CommonMarsTransportOperate
{
    public class Global
    {
        /// <summary>
        /// Success needs all three conditions, so a transport that reports OK still counts as
        /// failure when AckCode is nonzero.
        /// </summary>
        public static bool IsCompleteOK(PackageBase pack)
        {
            return pack.PackResult == PackageResults.Process
                && pack.CommResult == CommResults.OK
                && pack.AckCode == 0;
        }

        public static bool CommonSendCommand(
            ILCTServerBaseProxy serverProxy,
            string commPort,
            DeviceTypes deviceTypes,
            ScanBoardPosition scanBoardPosition,
            int addr,
            string strTag,
            byte[] data)
        {
            bool bRes = false;

            using AutoResetEvent locker = new AutoResetEvent(false);

            // The high 16 bits become xAddr and the low 16 bits become yAddr; for example,
            // 0x00020010 gives xAddr 2 and yAddr 0x10.
            ushort xAddr = (ushort)((addr & 0xFFFF0000) >> 16);
            ushort yAddr = (ushort)(addr & 0xFFFF);

            // create 短包请求数据包
            PackageRequestWriteData requestData = new PackageRequestWriteData(
                commPort,
                (byte)Nova.LCT.GigabitSystem.Common.DEFAULT.CPU_SENDER_INDEX_BROADCAST,//sender
                (byte)scanBoardPosition.SenderIndex,//cast
                (byte)deviceTypes, //msgType
                (byte)scanBoardPosition.PortIndex,  //port
                (ushort)scanBoardPosition.ScanBdIndex,  //scanner
                xAddr,  //xaddr
                yAddr,  //yaddr
                0,  //byteIndex
                CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT,   //TimeOut
                strTag,     //strTag
                false,  //repetFlag
                data,  //data
                data.Length,
                null,   //beginHandler
                (sender, readResult) =>
                {
                    // bRes is captured by this closure and written on the callback's thread, then
                    // read by the caller after WaitOne returns.
                    bRes = IsCompleteOK(readResult.Request);
                    locker.Set();
                }//completeHandler
                );

            // 发送短包写请求
            if (!serverProxy.SendRequestWriteData(requestData))
            {
                // A refused send signals the event here, so the wait below returns with false
                // instead of depending on the callback.
                bRes = false;
                locker.Set();
            }

            // This wait has no time limit; the request timeout is passed to the package, not to
            // this wait.
            locker.WaitOne();
            return bRes;
        }

        public static byte[] CommonReceiveCommand(
            ILCTServerBaseProxy serverProxy,
            string commPort,
            DeviceTypes deviceTypes,
            ScanBoardPosition scanBoardPosition,
            int addr,
            string strTag,
            int replayDataLen)
        {
            using AutoResetEvent locker = new AutoResetEvent(false);

            // Gives the same split as the masked form in CommonSendCommand, because the ushort
            // cast keeps only bits 16 to 31 after the shift.
            ushort xAddr = (ushort)(addr >> 16);
            ushort yAddr = (ushort)(addr & 0xFFFF);
            // This stays null when the proxy refuses the request, so callers get null rather than
            // an empty array.
            byte[] values = null;

            // create Request Data
            PackageRequestReadData requestData = new PackageRequestReadData(
                commPort,
                (byte)Nova.LCT.GigabitSystem.Common.DEFAULT.CPU_SENDER_INDEX_BROADCAST,//sender
                (byte)scanBoardPosition.SenderIndex,//cast
                (byte)deviceTypes, //msgType
                (byte)scanBoardPosition.PortIndex,  //port
                (ushort)scanBoardPosition.ScanBdIndex,  //scanner
                xAddr,  //xaddr
                yAddr,  //yaddr
                0,   //byteIndex
                CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT,   //TimeOut
                strTag, //strTag
                replayDataLen, //data
                null,   //beginHandler
                (sender, readResult) =>
                {
                    // The bytes that were read come back on the completed request object itself,
                    // through its Data property.
                    PackageRequestReadData package = readResult.Request as PackageRequestReadData;
                    values = package.Data;
                    locker.Set();
                }
                //completeHandler
                );

            // send Request Data
            if (!serverProxy.SendRequestReadData(requestData))
            {
                locker.Set();
            }

            locker.WaitOne();
            return values;
        }

        /// <summary>
        /// timeout bounds only the local wait for the promise, while Internal and excutCount are
        /// passed through unchanged to ExcuteCheck.
        /// </summary>
        public static ResultData CheckScannerIsFree(ILCTServerBaseProxy serverProxy,string selectedPortName, byte senderIndex,
                                                    byte portIndex, int connectIndex, int timeout, int Internal, int excutCount)
        {
            var pollAutoResetEvent = new AutoResetEvent(false);
            var pollResult = CheckResult.Success;
            var exMessage = String.Empty;
            // The same proxy goes both to the accessor's constructor and to ExcuteCheck.
            var accessor = new PollingScannerRegisterAccessor(serverProxy);
            var pack = new PollingScannerRegisterAccessor.PackInfo
            {
                Com = selectedPortName,
                Sender = senderIndex,
                Port = portIndex,
                Scanner = (ushort)connectIndex
            };
            accessor
                .ExcuteCheck(serverProxy, pack, Internal, excutCount)

                .Then(result =>
                {
                    pollResult = result;
                    pollAutoResetEvent.Set();
                })
                .Catch(ex =>
                {
                    exMessage = ex.Message;
                    pollAutoResetEvent.Set();
                });

            // The result is Complete only when the promise settles within the timeout, reports
            // Success and leaves no exception message.
            if (pollAutoResetEvent.WaitOne(timeout, false) && pollResult == CheckResult.Success && string.IsNullOrEmpty(exMessage))
            {
                return new ResultData { ReplyPackageResult = ReplyPackageResult.Complete, ResultMsg = string.Empty };
            }

            // With no exception, an Uknown result maps to Uknown and every other case maps to
            // PollBusy. A timeout also ends up here: pollResult still holds its initial Success,
            // so a timeout with no exception reports PollBusy.
            if (string.IsNullOrEmpty(exMessage))
            {
                if (pollResult == CheckResult.Uknown)
                    return new ResultData { ReplyPackageResult = ReplyPackageResult.Uknown, ResultMsg = ReplyPackageResult.Uknown.ToString() };
                return new ResultData { ReplyPackageResult = ReplyPackageResult.PollBusy, ResultMsg = ReplyPackageResult.PollBusy.ToString() };
            }
            // A non-empty exception message is returned as the result text with MessageException.
            return new ResultData { ReplyPackageResult = ReplyPackageResult.MessageException, ResultMsg = exMessage };
        }
    }
}
