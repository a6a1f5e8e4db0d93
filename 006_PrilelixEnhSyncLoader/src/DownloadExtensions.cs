/*
 * Streams an HTTP response body into a destination stream and reports the cumulative byte count,
 * using a buffered copy loop that observes a cancellation token.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace PrilelixEnhSyncLoader
{
    static class DownloadExtensions
    {
        public struct Status
        {
            public long? m_ContentLength;
            public long m_BytesReceived;
        }

        /// <summary>
        /// ResponseHeadersRead makes GetAsync return once the headers arrive, so the body is read
        /// as it streams. The Content-Length header may be absent, which leaves m_ContentLength
        /// null.
        /// </summary>
        public static async Task DownloadAsync(this HttpClient client, string requestUri, Stream destination, IProgress<Status> progress = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            long? contentLength;

            using (HttpResponseMessage response = await client.GetAsync(requestUri, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
            {
                response.EnsureSuccessStatusCode();
                contentLength = response.Content.Headers.ContentLength;

                using (Stream download = await response.Content.ReadAsStreamAsync())
                {
                    // Without progress, the body is copied with no cancellation token.
                    if (progress == null)
                    {
                        await download.CopyToAsync(destination);
                        return;
                    }

                    Progress<long> progressReport = new Progress<long>(totalBytes => progress.Report(new Status() { m_ContentLength = contentLength, m_BytesReceived = totalBytes }));
                    await CopyToAsync(download, destination, 81920, progressReport, cancellationToken);

                    // When the length is known, one last report at exactly that length follows the
                    // copy.
                    if (contentLength.HasValue)
                    {
                        progress.Report(new Status() { m_ContentLength = contentLength, m_BytesReceived = contentLength.Value });
                    }
                }
            }
        }

        /// <summary>
        /// Reports the running total after each write; for example, chunks of 81920 and then 1000
        /// bytes report 81920 and then 82920. A bufferSize of 0 passes the checks but reads
        /// nothing, so nothing is copied.
        /// </summary>
        public static async Task CopyToAsync(this Stream source, Stream destination, int bufferSize, IProgress<long> progress = null, CancellationToken cancellationToken = default)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (!source.CanRead)
            {
                throw new ArgumentException("Has to be readable", nameof(source));
            }
            if (destination == null)
            {
                throw new ArgumentNullException(nameof(destination));
            }
            if (!destination.CanWrite)
            {
                throw new ArgumentException("Has to be writable", nameof(destination));
            }
            if (bufferSize < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(bufferSize));
            }

            byte[] buffer = new byte[bufferSize];
            long totalBytesRead = 0;
            int bytesRead;

            // ConfigureAwait(false) keeps the continuations off the caller's context, and the
            // token is passed to every read and write.
            while ((bytesRead = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) != 0)
            {
                await destination.WriteAsync(buffer, 0, bytesRead, cancellationToken).ConfigureAwait(false);
                totalBytesRead += bytesRead;
                progress?.Report(totalBytesRead);
            }
        }
    }
}
