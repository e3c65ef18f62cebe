// Stands in for ModernHttpClient's NativeMessageHandler: an HttpClientHandler whose requests the device counts for its idle
// wait, whose answers come no sooner than the UI step that sent them has ended, and whose failures come as the Java
// network exceptions the app catches (offline: UnknownHostException).
using System;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using AndroidStandIn;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
        public TimeSpan? Timeout { get; set; }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Device.HttpStarted();
            var ui = Device.Current?.Ui;
            var fromUi = ui != null && ui.IsCurrent;
            try
            {
                if (Device.Current != null && !Device.Current.Connected)
                    throw new Java.Net.UnknownHostException();
                using var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                if (Timeout is TimeSpan limit)
                    timeout.CancelAfter(limit);
                try
                {
                    var response = await base.SendAsync(request, timeout.Token).ConfigureAwait(false);
                    // As on a phone, the answer comes after the UI step that asked for it (which may go on to
                    // subscribe to it).
                    if (fromUi)
                        await ui.Passed().ConfigureAwait(false);
                    return response;
                }
                catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
                {
                    throw new TaskCanceledException("the request timed out", new Java.Net.SocketTimeoutException());
                }
                catch (HttpRequestException e) when (e.InnerException is SocketException socket)
                {
                    if (socket.SocketErrorCode == SocketError.HostNotFound || socket.SocketErrorCode == SocketError.NoData)
                        throw new Java.Net.UnknownHostException();
                    throw new Java.Net.ConnectException();
                }
            }
            finally
            {
                Device.HttpEnded();
            }
        }
    }
}
