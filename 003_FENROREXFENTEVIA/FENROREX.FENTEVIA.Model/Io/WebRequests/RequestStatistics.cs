using System.Threading;

namespace FENROREX.FENTEVIA.Model.Io.WebRequests
{
    /// <summary>
    /// Bytes of the request and response bodies that went over the network.
    /// </summary>
    public class RequestStatistics
    {
        private long _inBytes;
        private long _outBytes;

        public long InBytes => Interlocked.Read(ref _inBytes);

        public long OutBytes => Interlocked.Read(ref _outBytes);

        internal void Count(long outBytes, long inBytes)
        {
            Interlocked.Add(ref _outBytes, outBytes);
            Interlocked.Add(ref _inBytes, inBytes);
        }
    }
}
