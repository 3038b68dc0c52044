// Stand-in for the card server behind ILCTServerBaseProxy: one open comm port with a number of
// scanners (receiving cards) whose registers are kept in memory.
using System;
using System.Collections.Concurrent;
using System.Threading;
using Nova.IO.Port;
using Nova.Message;
using Nova.Message.Common;

namespace Nova.LCT.Message.Client
{
    public class CardServerStandIn : ILCTServerBaseProxy
    {
        private readonly ConcurrentDictionary<object, byte[]> registers = new ConcurrentDictionary<object, byte[]>();
        private readonly string commPort;
        private readonly int scannerCount;

        public CardServerStandIn(string commPort, int scannerCount)
        {
            this.commPort = commPort;
            this.scannerCount = scannerCount;
        }

        public bool SendRequestWriteData(PackageRequestWriteData request)
        {
            return Answer(request, () => registers[request.Register] = request.Data);
        }

        public bool SendRequestReadData(PackageRequestReadData request)
        {
            return Answer(request, () =>
            {
                request.Data = new byte[request.ReplyLength];
                if (registers.TryGetValue(request.Register, out byte[] stored))
                    Array.Copy(stored, request.Data, Math.Min(stored.Length, request.Data.Length));
            });
        }

        // Another comm port refuses the request; a scanner index with no card gets no reply.
        private bool Answer(PackageRequestBase request, Action work)
        {
            if (request.CommPort != commPort)
                return false;

            bool present = request.Register.Scanner < scannerCount;
            if (present)
                work();
            request.PackResult = PackageResults.Process;
            request.CommResult = present ? CommResults.OK : CommResults.NoReply;
            request.AckCode = 0;
            ThreadPool.QueueUserWorkItem(_ => request.CompleteHandler?.Invoke(this, new RequestResult { Request = request }));
            return true;
        }
    }
}
