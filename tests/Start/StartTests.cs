/*
 * Holds three test classes for start-up plumbing. The first builds device broadcast structures in
 * unmanaged memory and checks how DeviceNotification classifies them. The second feeds duplicate
 * power events into SystemPowerGuard and checks that they are folded into one suspend and one
 * resume per sleep. The third routes downloads through DualStackHttpMessageHandler to a small
 * loopback proxy that records each request. It checks where a cookie is sent before and after a
 * redirect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace DisplayWidgetCenter.Tests.Start
{
    public class DeviceNotificationTests
    {
        // A DEV_BROADCAST_DEVICEINTERFACE as Windows hands it to WM_DEVICECHANGE (or a header of another type).
        private static IntPtr Broadcast(Guid classGuid, string path, int deviceType = 5)
        {
            byte[] name = Encoding.Unicode.GetBytes(path + "\0");
            IntPtr p = Marshal.AllocHGlobal(28 + name.Length);
            Marshal.WriteInt32(p, 0, 28 + name.Length);
            Marshal.WriteInt32(p, 4, deviceType);
            Marshal.WriteInt32(p, 8, 0);
            // ToByteArray gives the GUID's in-memory byte order, which is how the GUID field is
            // laid out in the structure.
            Marshal.Copy(classGuid.ToByteArray(), 0, IntPtr.Add(p, 12), 16);
            Marshal.Copy(name, 0, IntPtr.Add(p, 28), name.Length);
            return p;
        }

        // WndProc's branches: a real monitor re-enumerates, a virtual monitor is told apart,
        // USB and the MCA02 dial (HID 0B05/1CE0) go their own ways, and other broadcasts match nothing.
        [Fact]
        public void BroadcastsAreSortedAsWndProcBranchesExpect()
        {
            var monitor = Broadcast(DeviceNotification.GUID_DEVINTERFACE_MONITOR, @"\\?\DISPLAY#AUS27A1#5&2f1a3b&0&UID4352#{e6f07b5f-ee97-4a90-b076-33f57bf4eaa7}");
            var virtualMonitor = Broadcast(DeviceNotification.GUID_DEVINTERFACE_MONITOR, @"\\?\DISPLAY#Default_Monitor#1&8713bca&0&UID0#{e6f07b5f-ee97-4a90-b076-33f57bf4eaa7}");
            var dial = Broadcast(DeviceNotification.GUID_DEVINTERFACE_HID, @"\\?\HID#VID_0B05&PID_1CE0&MI_00#7&1&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}");
            var usb = Broadcast(DeviceNotification.GUID_DEVINTERFACE_USB_DEVICE, @"\\?\USB#VID_0B05&PID_1AC8#123#{a5dcbf10-6530-11d2-901f-00c04fb951ed}");
            // Carries the monitor class GUID but a different device type and an empty name.
            // IsMonitor must still be false, so the type field is taken into account and not only
            // the GUID.
            var volume = Broadcast(DeviceNotification.GUID_DEVINTERFACE_MONITOR, "", deviceType: 2);
            try
            {
                Assert.True(DeviceNotification.IsMonitor(monitor));
                Assert.False(DeviceNotification.IsVirtualMonitor(monitor));
                Assert.True(DeviceNotification.IsVirtualMonitor(virtualMonitor));
                Assert.StartsWith(@"\\?\DISPLAY#AUS27A1#", DeviceNotification.GetDeviceName(monitor));

                Assert.False(DeviceNotification.IsMonitor(dial));
                Assert.False(DeviceNotification.IsUsb(dial));
                // A VID/PID match needs both ids to match, so the same vendor with another product
                // id fails.
                Assert.True(DeviceNotification.IsHidDeviceWithVidPid(dial, "0B05", "1CE0"));
                Assert.False(DeviceNotification.IsHidDeviceWithVidPid(dial, "0B05", "1AC8"));
                Assert.True(DeviceNotification.IsUsb(usb));
                // The USB device has the same vendor and its own product id, but it is not a HID
                // broadcast, so it does not match.
                Assert.False(DeviceNotification.IsHidDeviceWithVidPid(usb, "0B05", "1AC8"));

                Assert.False(DeviceNotification.IsMonitor(volume));
                Assert.Equal("", DeviceNotification.GetDeviceName(volume));
            }
            finally
            {
                // Runs even when an assertion throws, so all five blocks are always freed.
                foreach (var p in new[] { monitor, virtualMonitor, dial, usb, volume })
                    Marshal.FreeHGlobal(p);
            }
        }
    }

    public class SystemPowerGuardTests
    {
        // Both WM_POWERBROADCAST and the power callback forward each event, and a wake brings two
        // resume events: the handlers still run once per sleep, and the resume grace counts down.
        [Fact]
        public void OneSleepGivesOneSuspendAndOneResumeThenTheGrace()
        {
            // SystemPowerGuard is static and shared, so the handlers are counted through its
            // events and removed again in finally.
            int suspended = 0, resumed = 0;
            Action onSuspend = () => suspended++, onResume = () => resumed++;
            SystemPowerGuard.Suspended += onSuspend;
            SystemPowerGuard.Resumed += onResume;
            try
            {
                SystemPowerGuard.OnPowerBroadcast(PowerNotificationHelper.PBT_APMSUSPEND);
                // The second suspend repeats the first and must not raise Suspended again.
                SystemPowerGuard.OnPowerBroadcast(PowerNotificationHelper.PBT_APMSUSPEND);
                Assert.True(SystemPowerGuard.IsSuspended);
                Assert.Equal(1, suspended);

                // Three resume notifications for one wake still raise Resumed only once.
                SystemPowerGuard.OnPowerBroadcast(PowerNotificationHelper.PBT_APMRESUMEAUTOMATIC);
                SystemPowerGuard.OnPowerBroadcast(PowerNotificationHelper.PBT_APMRESUMESUSPEND);
                SystemPowerGuard.OnPowerBroadcast(PowerNotificationHelper.PBT_APMRESUMEAUTOMATIC);
                Assert.False(SystemPowerGuard.IsSuspended);
                Assert.Equal(1, resumed);

                // MainWindow.ReEnumDeviceList waits Math.Max(3000, what is left of 8000): right after
                // a resume that is most of the grace; a grace of 0 is already over.
                int remaining = SystemPowerGuard.ResumeGraceRemainingMs(8000);
                // The range allows for time spent since the resume; 500 ms after it, 7500 would be
                // left.
                Assert.InRange(remaining, 6000, 8000);
                Assert.Equal(0, SystemPowerGuard.ResumeGraceRemainingMs(0));

                // The next sleep is a new one.
                SystemPowerGuard.OnPowerBroadcast(PowerNotificationHelper.PBT_APMSUSPEND);
                SystemPowerGuard.OnPowerBroadcast(PowerNotificationHelper.PBT_APMRESUMEAUTOMATIC);
                Assert.Equal(2, suspended);
                Assert.Equal(2, resumed);
            }
            finally
            {
                SystemPowerGuard.Suspended -= onSuspend;
                SystemPowerGuard.Resumed -= onResume;
            }
        }
    }

    public class DownloadTransportTests
    {
        // The update downloads go through DualStackHttpMessageHandler; behind a proxy it hands
        // them to the framework handler, which follows redirects itself. A cookie that a.test set
        // goes to a.test once, and not on to the CDN host it redirects to.
        [Fact]
        public async Task BehindAProxy_ACookieGoesOnceToItsHostAndNotAcrossARedirect()
        {
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint for
            // the proxy address.
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            var requests = new List<string>();
            Task serve = Task.Run(async () =>
            {
                // Serves exactly three connections, one request each. Every reply sends
                // Connection: close, so each request arrives on a new connection.
                for (int i = 0; i < 3; i++)
                    using (TcpClient client = await proxy.AcceptTcpClientAsync())
                    using (NetworkStream stream = client.GetStream())
                    {
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        var head = new StringBuilder();
                        // Reads header lines up to the blank line that ends the head. Lines are
                        // rebuilt with \n endings, which the asserts below match against.
                        for (string line; !string.IsNullOrEmpty(line = reader.ReadLine());)
                            head.Append(line).Append('\n');
                        requests.Add(head.ToString());
                        // Replies in order: the first request gets the cookie, the second a 302
                        // redirect to b.test, and the third (the redirected request) a plain 200.
                        string reply = i == 0 ? "200 OK\r\nSet-Cookie: sid=1; Path=/"
                                     : i == 1 ? "302 Found\r\nLocation: http://b.test/file"
                                     : "200 OK";
                        byte[] bytes = Encoding.ASCII.GetBytes("HTTP/1.1 " + reply + "\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                        await stream.WriteAsync(bytes, 0, bytes.Length);
                    }
            });
            // The handler gets a lookup that returns no addresses, a proxy at the listener's port,
            // a factory for a fresh HttpClientHandler, and a sink that ignores its messages.
            var handler = new DualStackHttpMessageHandler(
                host => Task.FromResult(new IPAddress[0]),
                () => new WebProxy("http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port),
                () => new HttpClientHandler(),
                message => { });
            try
            {
                // The 10 s timeout makes a stalled proxy fail the test instead of hanging it.
                using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) })
                {
                    (await client.GetAsync("http://a.test/first")).Dispose();
                    (await client.GetAsync("http://a.test/file")).Dispose();
                }
                // Awaiting the server ensures all three requests are recorded before the asserts
                // run, and surfaces any error from the server.
                await serve;
            }
            finally
            {
                proxy.Stop();
            }

            // Through a proxy the request line carries the absolute URL, which is how the recorded
            // requests tell hosts apart.
            Assert.StartsWith("GET http://a.test/file", requests[1]);
            // The exact match with \n means the cookie was sent once, not repeated, as in "sid=1;
            // sid=1".
            Assert.Contains("Cookie: sid=1\n", requests[1]);
            Assert.StartsWith("GET http://b.test/file", requests[2]);
            // The request that followed the redirect to b.test carries no Cookie header at all.
            Assert.DoesNotContain("Cookie", requests[2]);
        }
    }
}
