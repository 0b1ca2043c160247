/*
 * Tests the Connector against a fake proxy. The static constructor points the default web proxy at
 * a loopback listener that answers each request with 200 or 503, following the shared answering
 * flag, once the open gate allows. The first test flips that flag around single checks, and the
 * second runs the periodic check through outages and reads back its log.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace InternetConnection
{
    public class ConnectorTests
    {
        static bool answering;
        /// <summary>
        /// Starts set; Reset holds every pending reply until Set, leaving a check waiting on its
        /// response.
        /// </summary>
        static ManualResetEventSlim open = new(true);

        static ConnectorTests()
        {
            // Port 0 lets the system pick a free port, which is read back for the proxy address.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            new Thread(() =>
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() =>
                    {
                        using (client)
                        {
                            var stream = client.GetStream();
                            stream.Read(new byte[4096]);
                            open.Wait();
                            stream.Write(answering ? "HTTP/1.1 200 OK\r\nContent-Length: 0\r\n\r\n"u8 : "HTTP/1.1 503 Busy\r\nContent-Length: 0\r\n\r\n"u8);
                        }
                    }).Start();
                }
            }) { IsBackground = true }.Start();
        }

        [Fact]
        public void CheckIsTrueOnlyWhileThePageOpens()
        {
            answering = true;
            Assert.True(new Connector().CheckIfInternetConnected());
            answering = false;
            Assert.False(new Connector().CheckIfInternetConnected());
        }

        [Fact]
        public void EachOutageIsLoggedAfterASeparatorAndNumberingGoesOn()
        {
            var path = @"c:\InternetCheck\InternetConnectionLog.txt";
            // Blank lines are dropped so indices count only separators and entries.
            string[] Log() => File.ReadAllLines(path).Where(line => line != "").ToArray();
            File.Delete(path);
            answering = false;
            new Connector().StartInternetCheck();
            Thread.Sleep(3500);
            answering = true;
            Thread.Sleep(1500);
            var before = Log();
            Thread.Sleep(3000);
            Assert.Equal(before.Length, Log().Length);
            answering = false;
            Thread.Sleep(2500);
            open.Reset();
            Thread.Sleep(100);
            var held = Log();
            Thread.Sleep(6000);
            open.Set();
            Thread.Sleep(1000);
            var log = Log();
            // More than two lines before recovery means a separator plus at least two entries.
            Assert.True(before.Length > 2 && log.Length > before.Length + 1);
            Assert.Contains(DateTime.Now.ToString(" HH:"), log[^1]);
            var number = 0;
            for (var i = 0; i < log.Length; i++)
                Assert.Matches(new[] { 0, before.Length, held.Length }.Contains(i) ? "^=+$" : $@"^{++number}\.  \d\d/\d\d/\d{{4}} \d\d:\d\d:\d\d:\d{{3}}   Internet Not Connected$", log[i]);
        }
    }
}
