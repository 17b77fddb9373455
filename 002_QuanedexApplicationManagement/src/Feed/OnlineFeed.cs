/*
 * Loads the feed, channel and version documents and data blobs over HTTP relative to a base
 * address. Each load goes through GetStreamAsync and then a deserializer that takes the key
 * provider. The constructor sets up the HttpClient with the system proxy configuration and a
 * timeout from global configuration. GetStreamAsync turns transport failures, 404 responses and
 * other unsuccessful status codes into ApplicationManagementException with distinct error codes,
 * while the caller's cancellation passes through unchanged. Dispose releases the HttpClient, after
 * which no load can run.
 */
using System;
using System.Threading;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Quanedex.ApplicationManagement.Platform;
using System.IO;
using Quanedex.ApplicationManagement.Feed.V1;
using Quanedex.Net;

namespace Quanedex.ApplicationManagement.Feed
{
    public class OnlineFeed : IFeedInterface, IDisposable
    {
        private readonly KeyProviderCollection _keyProvider;
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Used when HttpTimeoutMs is unset or not an integer.
        /// </summary>
        private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(15);

        /// <summary>
        /// These WebException statuses get the connection-failure message instead of the
        /// exception's own text. Both cases still use ErrorCode.NetworkError.
        /// </summary>
        private static readonly WebExceptionStatus[] ConnectionFailureStatus =
        {
            WebExceptionStatus.NameResolutionFailure,
            WebExceptionStatus.ConnectFailure,
        };

        /// <summary>
        /// Example: an HttpTimeoutMs value of "30000" sets a 30 second timeout, while an empty or
        /// non-numeric value such as "30s" keeps the 15 second default. The handler is given a
        /// proxy even when none is configured, and UseProxy false keeps it unused.
        /// </summary>
        public OnlineFeed(KeyProviderCollection keyProvider, Uri baseAddress)
        {
            _keyProvider = keyProvider;
            PlatformDependent platform = PlatformDependent.Get();

            HttpProxyConfiguration httpProxy = HttpProxyConfiguration.CreateProvider().GetProxyConfiguration();
            if (httpProxy.IsProxyConfigured)
            {
                Logger.Log($"Benutze Proxy {httpProxy}");
            }

            _httpClient = new HttpClient(new HttpClientHandler
            {
                Proxy = httpProxy.CreateWebProxy(),
                UseProxy = httpProxy.IsProxyConfigured,
            })
            {
                BaseAddress = baseAddress
            };

            string httpTimeoutValue = platform.GetGlobalConfigurationValue("HttpTimeoutMs");
            if (!string.IsNullOrEmpty(httpTimeoutValue) && int.TryParse(httpTimeoutValue, out int httpTimeoutMs))
            {
                _httpClient.Timeout = TimeSpan.FromMilliseconds(httpTimeoutMs);
            }
            else
            {
                _httpClient.Timeout = DefaultTimeout;
            }
        }

        /// <summary>
        /// This source always reports itself as available and online, and never overrides the
        /// channel.
        /// </summary>
        public bool Available => true;
        public bool Online => true;

        public string OverrideChannel => null;

        /// <summary>
        /// The using declaration disposes the response stream once deserialization returns. A 404
        /// for the feed document maps to ErrorCode.FeedEmpty.
        /// </summary>
        public async Task<FeedType> LoadFeedAsync(CancellationToken ct = default)
        {
            using Stream stream = await GetStreamAsync(FeedNames.Feed, ErrorCode.FeedEmpty, ct);
            return FeedSerializer.DeserializeFeedType(stream, _keyProvider);
        }

        public async Task<ChannelContentType> LoadChannelAsync(string channelName, CancellationToken ct = default)
        {
            using Stream stream = await GetStreamAsync(FeedNames.GetChannelName(channelName), ErrorCode.FeedChannelNotFound, ct);
            return FeedSerializer.DeserializeChannelContentType(stream, _keyProvider);
        }

        public async Task<VersionContentType> LoadVersionAsync(string version, CancellationToken ct = default)
        {
            using Stream stream = await GetStreamAsync(FeedNames.GetVersionName(version), ErrorCode.FeedVersionNotFound, ct);
            return FeedSerializer.DeserializeVersionContentType(stream, _keyProvider);
        }

        /// <summary>
        /// Unlike the loaders, this method does not dispose the source stream. It is handed to
        /// BlobStream.OpenRead, and the resulting stream goes to the caller, who must dispose it.
        /// </summary>
        public async Task<Stream> OpenDataBlobStreamAsync(string contentHash, CancellationToken ct = default)
        {
            Stream source = await GetStreamAsync(FeedNames.GetBlobName(contentHash), ErrorCode.FeedBlobNotFound, ct);
            return BlobStream.OpenRead(source);
        }

        public void Dispose()
        {
            _httpClient.Dispose();
        }

        /// <summary>
        /// notFoundErrorCode lets each caller report a 404 with its own code; for example,
        /// LoadVersionAsync gets FeedVersionNotFound. Every other unsuccessful status becomes
        /// FeedUnavailable.
        /// </summary>
        private async Task<Stream> GetStreamAsync(string requestUri, ErrorCode notFoundErrorCode, CancellationToken ct)
        {
            HttpResponseMessage httpResponse;
            try
            {
                // GetAsync is called without a completion option, so the whole body is read before
                // it returns and the timeout covers the download too.
                httpResponse = await _httpClient.GetAsync(requestUri, ct);
            }
            // The caller's cancellation stays a cancellation, not a timeout.
            catch (Exception ex) when (!ct.IsCancellationRequested)
            {
                string msg = ex.Message;
                Exception innerException = ex.InnerException ?? ex;

                // HttpClient reports its own timeout as TaskCanceledException. Since the filter
                // has already excluded the caller's cancellation, such an exception here is
                // treated as a timeout.
                if (ex is TaskCanceledException || ex is TimeoutException)
                {
                    msg = "Der Server hat nicht rechtzeitig geantwortet.";
                    if (ex is TaskCanceledException)
                    {
                        // Just to clear up nonsense that is shown on the error page.
                        innerException = null;
                    }
                }
                else
                {
                    if (ExceptionUtils.TryUnwrap(ex, out WebException webException) &&
                    Array.IndexOf(ConnectionFailureStatus, webException.Status) != -1)
                    {
                        msg = "Konnte keine Verbindung herstellen.";
                    }
                }
                throw new ApplicationManagementException(ErrorCode.NetworkError, msg, innerException);
            }

            // 404 is tested before EnsureSuccessStatusCode so that it keeps the caller's code
            // instead of becoming FeedUnavailable.
            if (httpResponse.StatusCode == HttpStatusCode.NotFound)
            {
                throw new ApplicationManagementException(notFoundErrorCode, $"HTTP-Statuscode {httpResponse.StatusCode} erhalten", null);
            }
            try
            {
                httpResponse.EnsureSuccessStatusCode();
            }
            catch (HttpRequestException ex)
            {
                throw new ApplicationManagementException(ErrorCode.FeedUnavailable, ex.Message, ex);
            }

            HttpContent content = httpResponse.Content;

            // A response without content yields Stream.Null rather than null, so callers get a
            // stream they can read in both branches.
            return content == null ? Stream.Null : await content.ReadAsStreamAsync().ConfigureAwait(continueOnCapturedContext: false);
        }
    }
}
