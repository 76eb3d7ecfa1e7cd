/*
 * Sends bodyless GET and HEAD requests either through a framework handler, when a proxy applies,
 * or straight to resolved addresses, where IPv6 starts first and IPv4 joins after a short delay or
 * an early IPv6 failure. On the direct route, the loop in SendAsync picks the route, looks up
 * addresses, races them, stores cookies and follows redirects itself up to a fixed limit. Every
 * direct hop rebuilds the request with the logical Host header and cookies from one shared
 * container. Each attempt gets its own handler and invoker, which stay registered until the
 * returned response content is disposed or this transport is disposed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Explicit bodyless GET/HEAD transport used by downloads.
    /// It owns DNS results directly, connects to resolved addresses while keeping
    /// the logical Host header, starts the IPv6 family first, applies a fixed 250 ms
    /// fallback delay, and keeps cookies plus manual redirect validation in a
    /// handler-owned state independent from operating-system DNS order.
    /// </summary>
    internal sealed class DualStackHttpMessageHandler : HttpMessageHandler
    {
        /// <summary>
        /// Measured from the start of RaceAsync, so time spent starting the IPv6 attempt counts
        /// against it: if that took 10 ms, IPv4 waits at most 240 ms more.
        /// </summary>
        internal const int FallbackDelayMilliseconds = 250;
        /// <summary>
        /// Shared budget for both routes: SendAsync counts its own hops against it, and the
        /// framework route receives whatever remains.
        /// </summary>
        private const int MaximumRedirects = 50;
        /// <summary>
        /// One container for every hop and both routes, so cookies set by a redirect response are
        /// sent on the following hop.
        /// </summary>
        private readonly CookieContainer _cookies = new CookieContainer();
        /// <summary>
        /// Guards _active and _disposed together, so no invoker can be registered after Dispose has
        /// taken its snapshot.
        /// </summary>
        private readonly object _gate = new object();
        /// <summary>
        /// Invokers whose responses are still owned by a caller; each is disposed exactly once, by
        /// Release or by Dispose, whichever removes it from the set first.
        /// </summary>
        private readonly HashSet<HttpMessageInvoker> _active = new HashSet<HttpMessageInvoker>();
        private readonly Func<string, Task<IPAddress[]>> _resolve;
        private readonly Func<IWebProxy?> _getProxy;
        private readonly Func<HttpClientHandler> _createHandler;
        private readonly Action<string> _log;
        private bool _disposed;

        /// <summary>
        /// Default wiring: system DNS lookup, the process-wide default proxy, a plain
        /// HttpClientHandler per attempt, and Serilog logging.
        /// </summary>
        internal DualStackHttpMessageHandler()
            : this(
                Dns.GetHostAddressesAsync,
                () => WebRequest.DefaultWebProxy,
                () => new HttpClientHandler(),
                message => Serilog.Log.Information("[DualStackDownload] {Message}", message))
        {
        }

        /// <summary>
        /// Every outside dependency is injected, so resolution, proxy choice and handler creation
        /// can be substituted without touching the race logic.
        /// </summary>
        internal DualStackHttpMessageHandler(
            Func<string, Task<IPAddress[]>> resolve,
            Func<IWebProxy?> getProxy,
            Func<HttpClientHandler> createHandler,
            Action<string> log)
        {
            _resolve = resolve;
            _getProxy = getProxy;
            _createHandler = createHandler;
            _log = log;
        }

        protected override async Task<HttpResponseMessage> SendAsync(
            HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            // Requests are cloned for every hop and every address, which only works without a
            // body, so anything else is refused up front.
            if ((request.Method != HttpMethod.Get && request.Method != HttpMethod.Head)
                || request.Content != null)
            {
                throw new NotSupportedException(
                    "Dual-stack download transport supports bodyless GET and HEAD only.");
            }

            var uri = request.RequestUri;
            var redirects = 0;
            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // The proxy decision runs on the thread pool and is raced against cancellation, so
                // a slow proxy lookup cannot hold the caller past a cancel.
                var route = await AwaitWithCancellation(Task.Run(() => ResolveRoute(uri)), cancellationToken)
                    .ConfigureAwait(false);
                // Once a proxy applies, the framework handler takes over all remaining redirects,
                // so the loop ends here even on a later hop.
                if (!route.Direct)
                {
                    _log($"host={uri.IdnHost} route=framework-proxy");
                    return await SendViaFrameworkAsync(
                        request,
                        uri,
                        route.Proxy,
                        redirects,
                        cancellationToken).ConfigureAwait(false);
                }

                _log($"host={uri.IdnHost} route=direct");
                IPAddress[] addresses;
                try
                {
                    // An IP literal in the URI skips DNS and becomes the only candidate; a host
                    // name is resolved through the injected resolver using its IDN form.
                    addresses = IPAddress.TryParse(uri.DnsSafeHost, out var literal)
                        ? new[] { literal }
                        : await AwaitWithCancellation(_resolve(uri.IdnHost), cancellationToken).ConfigureAwait(false);
                }
                catch (SocketException ex)
                {
                    // Turns a DNS failure into the same exception type that candidate failures
                    // produce, so callers handle one kind of error.
                    throw new HttpRequestException("Failed to resolve download host.", ex);
                }

                // Duplicate addresses from the resolver are removed so the same endpoint is not
                // tried twice within a family.
                var response = await RaceAsync(
                    request,
                    uri,
                    addresses.Distinct().ToArray(),
                    redirects,
                    cancellationToken).ConfigureAwait(false);

                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // Cookies are stored against the hop's own URI before the redirect check, so a
                    // redirect's Set-Cookie reaches the next request built by CloneRequest.
                    StoreCookies(uri, response);
                    if (!TryGetRedirect(uri, response, out var location))
                    {
                        return response;
                    }

                    // With a limit of 50, the 51st redirect response fails here; redirects counts
                    // hops already followed, starting at 0.
                    if (redirects == MaximumRedirects)
                    {
                        throw new HttpRequestException("Maximum download redirections exceeded.");
                    }

                    uri = location;
                }
                catch
                {
                    response.Dispose();
                    throw;
                }

                // A redirect response is disposed before the next hop, which releases its invoker
                // through OwnedContent.
                response.Dispose();
                redirects++;
            }
        }

        /// <summary>
        /// Direct means no proxy is configured, the URI is bypassed, or the proxy hands back the
        /// URI itself.
        /// </summary>
        private ProxyRoute ResolveRoute(Uri uri)
        {
            IWebProxy? proxy = null;
            try
            {
                proxy = _getProxy();
                if (proxy == null || proxy.IsBypassed(uri))
                {
                    return new ProxyRoute { Direct = true, Proxy = proxy };
                }

                var selected = proxy.GetProxy(uri);
                return new ProxyRoute { Direct = selected != null && selected == uri, Proxy = proxy };
            }
            catch (Exception ex)
            {
                _log($"host={uri.IdnHost} proxy-decision-failed={ex.GetType().Name}");
                // Direct stays false here, so a failed decision falls back to the framework route
                // with whatever proxy was obtained, possibly none.
                return new ProxyRoute { Proxy = proxy };
            }
        }

        private async Task<HttpResponseMessage> SendViaFrameworkAsync(
            HttpRequestMessage original,
            Uri uri,
            IWebProxy? proxy,
            int redirects,
            CancellationToken token)
        {
            var handler = _createHandler();
            // The shared container lets the framework store and send cookies across its own
            // automatic redirects.
            handler.CookieContainer = _cookies;
            if (proxy != null)
            {
                handler.Proxy = proxy;
            }

            // With 3 hops already followed, the framework may follow 47 more; at 50 automatic
            // redirects are turned off entirely.
            handler.AllowAutoRedirect = redirects < MaximumRedirects;
            if (handler.AllowAutoRedirect)
            {
                handler.MaxAutomaticRedirections = MaximumRedirects - redirects;
            }

            var request = CloneRequest(original, uri, uri, redirects);
            // Clearing the copied Host lets the handler derive Host from the request URI instead
            // of the value set by CloneRequest.
            request.Headers.Host = null!;
            // The shared container supplies cookies for each hop, so the copied Cookie header is dropped.
            request.Headers.Remove("Cookie");
            var response = await SendOwnedAsync(handler, request, token).ConfigureAwait(false);
            // Only reachable with automatic redirects off, where a redirect response would
            // otherwise be returned as if final.
            if (redirects == MaximumRedirects && TryGetRedirect(uri, response, out _))
            {
                response.Dispose();
                throw new HttpRequestException("Maximum download redirections exceeded.");
            }

            return response;
        }

        private async Task<HttpResponseMessage> RaceAsync(
            HttpRequestMessage original,
            Uri uri,
            IPAddress[] addresses,
            int redirects,
            CancellationToken token)
        {
            // Only the two IP families take part; addresses of any other family are ignored, and
            // an empty list ends in the aggregate failure below.
            var ipv6 = addresses.Where(a => a.AddressFamily == AddressFamily.InterNetworkV6).ToArray();
            var ipv4 = addresses.Where(a => a.AddressFamily == AddressFamily.InterNetwork).ToArray();
            var clock = Stopwatch.StartNew();
            // Set by the IPv6 family on its first failed or unusable candidate, letting IPv4 start
            // before the delay runs out.
            var earlyFailure = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var order = new ConcurrentQueue<Exception>();
            var racers = new List<Task<FamilyResult>>();
            Task<FamilyResult>? primary = null;
            Task<FamilyResult>? secondary = null;
            Task<FamilyResult>? winner = null;
            // Separate linked sources let the losing family be canceled without touching the
            // winner or the caller's token.
            using var primaryCts = CancellationTokenSource.CreateLinkedTokenSource(token);
            using var secondaryCts = CancellationTokenSource.CreateLinkedTokenSource(token);

            try
            {
                if (ipv6.Length > 0)
                {
                    primary = RunFamilyAsync(
                        original,
                        uri,
                        ipv6,
                        redirects,
                        clock,
                        earlyFailure,
                        order,
                        primaryCts.Token);
                    racers.Add(primary);
                }

                if (ipv4.Length > 0)
                {
                    if (primary != null)
                    {
                        var remaining = (int)Math.Max(0, FallbackDelayMilliseconds - clock.ElapsedMilliseconds);
                        // Waits for whichever comes first: the IPv6 family finishing, an IPv6
                        // candidate failing, or the rest of the delay.
                        await Task.WhenAny(primary, earlyFailure.Task, Task.Delay(remaining, token))
                            .ConfigureAwait(false);
                        token.ThrowIfCancellationRequested();
                    }

                    // IPv4 is skipped only when IPv6 has already finished with a usable response;
                    // otherwise both families now run in parallel.
                    if (primary == null
                        || primary.Status != TaskStatus.RanToCompletion
                        || !primary.Result.Usable)
                    {
                        secondary = RunFamilyAsync(
                            original,
                            uri,
                            ipv4,
                            redirects,
                            clock,
                            null,
                            order,
                            secondaryCts.Token);
                        racers.Add(secondary);
                    }
                }

                var pending = new List<Task<FamilyResult>>(racers);
                Task<FamilyResult>? fallback = null;
                while (pending.Count > 0)
                {
                    var completed = await Task.WhenAny(pending).ConfigureAwait(false);
                    // When several tasks have finished, the usable one with the earliest
                    // completion timestamp wins, not merely the one WhenAny happened to report.
                    completed = pending.Where(t => t.Status == TaskStatus.RanToCompletion && t.Result.Usable)
                        .OrderBy(t => t.Result.CompletedAt)
                        .FirstOrDefault() ?? completed;
                    pending.Remove(completed);
                    // Awaiting can rethrow a cancellation or a non-HTTP failure from the family,
                    // which leaves through the finally block below.
                    var result = await completed.ConfigureAwait(false);
                    token.ThrowIfCancellationRequested();
                    if (result.Usable)
                    {
                        winner = completed;
                        _log($"host={uri.IdnHost} winner={(winner == primary ? "IPv6" : "IPv4")} elapsed-ms={clock.ElapsedMilliseconds}");
                        return result.Response!;
                    }

                    // Keeps the earliest response that was neither successful nor a followable
                    // redirect, such as a 404, to return if no family succeeds.
                    if (result.Response != null
                        && (fallback == null || result.CompletedAt < fallback.Result.CompletedAt))
                    {
                        fallback = completed;
                    }
                }

                token.ThrowIfCancellationRequested();
                // A real HTTP answer is preferred over connection errors: a 404 from IPv6 plus a
                // refused IPv4 connection yields the 404.
                if (fallback != null)
                {
                    winner = fallback;
                    return fallback.Result.Response!;
                }

                // Candidate errors are reported in the order the families recorded them.
                throw new HttpRequestException(
                    "All download address candidates failed.",
                    new AggregateException(order));
            }
            finally
            {
                // Every family except the winner is canceled, including on exceptions, when winner
                // is still null.
                if (winner != primary || primary == null)
                {
                    primaryCts.Cancel();
                }

                if (winner != secondary || secondary == null)
                {
                    secondaryCts.Cancel();
                }

                // Losers are awaited so their tasks end before this method returns, and any
                // response they got is disposed instead of left open.
                foreach (var loser in racers)
                {
                    if (loser == winner)
                    {
                        continue;
                    }

                    try
                    {
                        (await loser.ConfigureAwait(false)).Response?.Dispose();
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        _log($"host={uri.IdnHost} loser-ended={ex.GetType().Name}");
                    }
                }
            }
        }

        /// <summary>
        /// Tries the family's addresses one after another; the first address that returns any HTTP
        /// response ends the family, whatever its status.
        /// </summary>
        private async Task<FamilyResult> RunFamilyAsync(
            HttpRequestMessage original,
            Uri uri,
            IPAddress[] addresses,
            int redirects,
            Stopwatch clock,
            TaskCompletionSource<bool>? earlyFailure,
            ConcurrentQueue<Exception> errorSink,
            CancellationToken token)
        {
            var result = new FamilyResult();
            foreach (var address in addresses)
            {
                token.ThrowIfCancellationRequested();
                var handler = _createHandler();
                // Proxy, redirects and cookies are all handled by this class, so the per-attempt
                // handler does none of them.
                handler.UseProxy = false;
                handler.AllowAutoRedirect = false;
                handler.UseCookies = false;
                // The connection targets the IP address, while CloneRequest keeps the logical
                // authority in the Host header.
                var endpoint = new UriBuilder(uri) { Host = address.ToString() }.Uri;

                _log($"host={uri.IdnHost} candidate={address.AddressFamily} start-ms={clock.ElapsedMilliseconds}");
                try
                {
                    var response = await SendOwnedAsync(
                        handler,
                        CloneRequest(original, endpoint, uri, redirects),
                        token).ConfigureAwait(false);
                    result.Response = response;
                    result.CompletedAt = Stopwatch.GetTimestamp();
                    // Usable means 2xx or a redirect TryGetRedirect can follow; a 500 still ends
                    // this family without trying its next address.
                    result.Usable = response.IsSuccessStatusCode || TryGetRedirect(uri, response, out _);
                    if (!result.Usable)
                    {
                        earlyFailure?.TrySetResult(true);
                    }

                    _log($"host={uri.IdnHost} candidate={address.AddressFamily} status={(int)response.StatusCode}");
                    return result;
                }
                catch (HttpRequestException ex)
                {
                    // A failure caused by cancellation surfaces as cancellation rather than being
                    // recorded as a candidate error.
                    token.ThrowIfCancellationRequested();
                    errorSink.Enqueue(ex);
                    earlyFailure?.TrySetResult(true);
                    _log($"host={uri.IdnHost} candidate={address.AddressFamily} failure={FailureKind(ex)}");
                }
            }

            // Reached only when every address failed; Response stays null and CompletedAt stays 0.
            return result;
        }

        /// <summary>
        /// Builds a fresh request per attempt because a sent request cannot be reused; endpoint is
        /// where to connect and logicalUri is what Host and cookies refer to.
        /// </summary>
        private HttpRequestMessage CloneRequest(
            HttpRequestMessage original,
            Uri endpoint,
            Uri logicalUri,
            int redirects)
        {
            var clone = new HttpRequestMessage(original.Method, endpoint)
            {
                Version = original.Version
            };
            foreach (var header in original.Headers)
            {
                // Authorization is copied only on the first hop, so credentials are not sent to a
                // redirect target.
                if (!header.Key.Equals("Host", StringComparison.OrdinalIgnoreCase)
                    && !header.Key.Equals("Cookie", StringComparison.OrdinalIgnoreCase)
                    && (redirects == 0 || !header.Key.Equals("Authorization", StringComparison.OrdinalIgnoreCase)))
                {
                    clone.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            // Authority includes a non-default port, e.g. host:8443, which the server sees as the
            // requested host.
            clone.Headers.Host = logicalUri.Authority;
            var cookies = _cookies.GetCookieHeader(logicalUri);
            if (cookies.Length > 0)
            {
                clone.Headers.TryAddWithoutValidation("Cookie", cookies);
            }

            return clone;
        }

        private void StoreCookies(Uri uri, HttpResponseMessage response)
        {
            if (!response.Headers.TryGetValues("Set-Cookie", out var values))
            {
                return;
            }

            foreach (var value in values)
            {
                try { _cookies.SetCookies(uri, value); }
                catch (CookieException) { /* invalid response cookies are ignored */ }
            }
        }

        /// <summary>
        /// Only 300, 301, 302, 303 and 307 count, and only with a Location that resolves, relative
        /// to the current URI, to http or https; the same method is reused on the next hop.
        /// </summary>
        private static bool TryGetRedirect(Uri uri, HttpResponseMessage response, out Uri location)
        {
            location = null!;
            var status = (int)response.StatusCode;
            if (status != 300 && status != 301 && status != 302 && status != 303 && status != 307)
            {
                return false;
            }

            var target = response.Headers.Location;
            return target != null
                && Uri.TryCreate(uri, target, out location!)
                && (location.Scheme == Uri.UriSchemeHttp || location.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Ties the lifetime of the handler, invoker and request to the response content, so the
        /// connection stays open while the caller reads the body.
        /// </summary>
        private async Task<HttpResponseMessage> SendOwnedAsync(
            HttpClientHandler handler,
            HttpRequestMessage request,
            CancellationToken token)
        {
            var invoker = new HttpMessageInvoker(handler);
            var registered = false;
            HttpResponseMessage? response = null;
            try
            {
                lock (_gate)
                {
                    if (_disposed)
                    {
                        // Checked under the lock, so no invoker is registered after Dispose has
                        // cleared the set.
                        throw new ObjectDisposedException(nameof(DualStackHttpMessageHandler));
                    }

                    _active.Add(invoker);
                    registered = true;
                }

                response = await invoker.SendAsync(request, token).ConfigureAwait(false);
                // Missing content is replaced with an empty body so every response carries an
                // OwnedContent that can release resources.
                response.Content = new OwnedContent(
                    response.Content ?? new ByteArrayContent(Array.Empty<byte>()),
                    () =>
                    {
                        Release(invoker);
                        request.Dispose();
                    });
                return response;
            }
            catch
            {
                // A registered invoker goes through Release so it is not disposed a second time if
                // Dispose already took it.
                if (registered)
                {
                    Release(invoker);
                }
                else
                {
                    invoker.Dispose();
                }
                response?.Dispose();
                request.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Disposes only if the invoker was still in the set, so a concurrent Dispose and a content
        /// release never both dispose it.
        /// </summary>
        private void Release(HttpMessageInvoker invoker)
        {
            bool remove;
            lock (_gate)
            {
                remove = _active.Remove(invoker);
            }

            if (remove)
            {
                invoker.Dispose();
            }
        }

        /// <summary>
        /// Disposes outstanding invokers outside the lock; their responses become unusable, and
        /// later sends fail with ObjectDisposedException.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                HttpMessageInvoker[] active;
                lock (_gate)
                {
                    _disposed = true;
                    active = _active.ToArray();
                    _active.Clear();
                }

                foreach (var invoker in active)
                {
                    invoker.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Stops waiting on cancellation even when the task cannot itself be canceled, such as a
        /// DNS lookup; the task keeps running in the background.
        /// </summary>
        private static async Task<T> AwaitWithCancellation<T>(Task<T> task, CancellationToken token)
        {
            var canceled = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            using var registration = token.Register(() => canceled.TrySetResult(true));
            var completed = await Task.WhenAny(task, canceled.Task).ConfigureAwait(false);
            if (completed != task || token.IsCancellationRequested)
            {
                // The abandoned task's fault is read when it ends, so it is not left as an
                // unobserved exception.
                _ = task.ContinueWith(
                    t => _ = t.Exception,
                    CancellationToken.None,
                    TaskContinuationOptions.ExecuteSynchronously
                        | TaskContinuationOptions.NotOnRanToCompletion
                        | TaskContinuationOptions.NotOnCanceled,
                    TaskScheduler.Default);
                token.ThrowIfCancellationRequested();
            }

            token.ThrowIfCancellationRequested();
            return await task.ConfigureAwait(false);
        }

        /// <summary>
        /// Reports the innermost socket error code or web status, e.g. ConnectionRefused, falling
        /// back to the outer exception type name.
        /// </summary>
        private static string FailureKind(Exception ex)
        {
            for (Exception? current = ex; current != null; current = current.InnerException)
            {
                if (current is SocketException socket)
                {
                    return socket.SocketErrorCode.ToString();
                }

                if (current is WebException web)
                {
                    return web.Status.ToString();
                }
            }

            return ex.GetType().Name;
        }

        private sealed class ProxyRoute
        {
            /// <summary>
            /// Defaults to false, so a route built without setting it goes through the framework.
            /// </summary>
            internal bool Direct;
            internal IWebProxy? Proxy;
        }

        private sealed class FamilyResult
        {
            internal HttpResponseMessage? Response;
            internal bool Usable;
            /// <summary>
            /// Stopwatch timestamp ticks, comparable only with other values from the same race.
            /// </summary>
            internal long CompletedAt;
        }

        /// <summary>
        /// Wraps the real content so disposing the response also releases the invoker and request
        /// that produced it.
        /// </summary>
        private sealed class OwnedContent : HttpContent
        {
            private readonly HttpContent _inner;
            private Action? _release;

            internal OwnedContent(HttpContent inner, Action release)
            {
                _inner = inner;
                _release = release;
                // Content headers are copied so callers see the inner content's type and length on
                // the wrapper.
                foreach (var header in inner.Headers)
                {
                    Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            protected override Task SerializeToStreamAsync(Stream stream, TransportContext? context)
                => _inner.CopyToAsync(stream);

            protected override Task<Stream> CreateContentReadStreamAsync() => _inner.ReadAsStreamAsync();

            protected override bool TryComputeLength(out long length)
            {
                // Length is known only when the inner content declared Content-Length; otherwise
                // the wrapper reports it as unknown.
                length = _inner.Headers.ContentLength.GetValueOrDefault();
                return _inner.Headers.ContentLength.HasValue;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // The exchange makes the release run at most once, even if Dispose is called
                    // repeatedly or from several threads.
                    var release = Interlocked.Exchange(ref _release, null);
                    if (release != null)
                    {
                        // The inner content is disposed even when releasing the invoker throws.
                        try { release(); }
                        finally { _inner.Dispose(); }
                    }
                }

                base.Dispose(disposing);
            }
        }
    }
}
