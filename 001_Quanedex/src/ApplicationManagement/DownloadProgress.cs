/*
 * Reports download progress through a callback about once per second. WrapDownloadStream returns a
 * pass-through stream whose reads and writes add to a shared byte counter. A timer started in the
 * constructor samples that counter and treats the bytes since the last report as the per-second
 * rate. The reporter is called only when the total or the rate has changed. Dispose stops the
 * timer, while the wrapped streams are released through their own Dispose.
 */
using System;
using System.IO;
using System.Threading;

namespace Quanedex.ApplicationManagement
{
    public class DownloadProgress : IDisposable
    {
        public delegate void ProgressReporter(ulong totalDownloaded, ulong bytesPerSecond);

        private readonly ProgressReporter _reporter;
        private readonly Timer _timer;

        private ulong _reportedDownloadedBytes;
        private ulong _reportedBytesPerSecond;
        private ulong _currentDownloadedBytes;
        private ulong _currentBytesPerSecond;
        private bool _disposed;

        public DownloadProgress(ProgressReporter reporter)
        {
            _reporter = reporter;

            var dueTime = TimeSpan.Zero;
            var interval = new TimeSpan(0, 0, 1);
            // A zero due time fires the first callback at once, then every second on a thread-pool
            // thread.
            _timer = new Timer(TimerCallback, null, dueTime, interval);
        }

        public Stream WrapDownloadStream(Stream stream)
        {
            return new DownloadStream(this, stream);
        }

        private void TimerCallback(object state)
        {
            // The counter is read once, so the rate and the reported total come from the same
            // value while reads continue.
            var totalDownloadedBytes = _currentDownloadedBytes;

            // Bytes since the last report: 3000 reported and 5000 now gives a rate of 2000. If
            // nothing arrives afterwards, the rate drops to 0 and differs once, so one final
            // report with rate 0 is sent, then none.
            _currentBytesPerSecond = totalDownloadedBytes - _reportedDownloadedBytes;

            if (totalDownloadedBytes != _reportedDownloadedBytes || _currentBytesPerSecond != _reportedBytesPerSecond)
            {
                _reporter(totalDownloadedBytes, _currentBytesPerSecond);

                _reportedBytesPerSecond = _currentBytesPerSecond;
                _reportedDownloadedBytes = totalDownloadedBytes;
            }
        }

        public void Dispose()
        {
            // A second call returns without touching the timer again.
            if (_disposed) return;

            _timer.Dispose();

            _disposed = true;
        }

        private class DownloadStream : Stream
        {
            private readonly DownloadProgress _progress;
            private readonly Stream _streamImplementation;

            public DownloadStream(DownloadProgress progress, Stream streamImplementation)
            {
                _progress = progress;
                _streamImplementation = streamImplementation;
            }

            public override void Flush()
            {
                _streamImplementation.Flush();
            }

            public override long Seek(long offset, SeekOrigin origin)
            {
                return _streamImplementation.Seek(offset, origin);
            }

            public override void SetLength(long value)
            {
                _streamImplementation.SetLength(value);
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                var bytesRead = _streamImplementation.Read(buffer, offset, count);
                // A zero-length read at end of stream adds nothing.
                if (bytesRead > 0) _progress._currentDownloadedBytes += (ulong)bytesRead;

                return bytesRead;
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                _streamImplementation.Write(buffer, offset, count);
                // Write returns no length, so the requested count is added.
                _progress._currentDownloadedBytes += (ulong)count;
            }

            public override bool CanRead => _streamImplementation.CanRead;

            public override bool CanSeek => _streamImplementation.CanSeek;

            public override bool CanWrite => _streamImplementation.CanWrite;

            public override long Length => _streamImplementation.Length;

            public override long Position
            {
                get => _streamImplementation.Position;
                set => _streamImplementation.Position = value;
            }

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                // Disposing the wrapper also disposes the inner stream.
                if (disposing) _streamImplementation.Dispose();
            }
        }
    }
}
