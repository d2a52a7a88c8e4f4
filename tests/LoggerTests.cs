/*
 * Makes a DevTcpServer fail to listen by holding its port with another listener, then looks for
 * the bind error in the newest Commsvr log in the working directory.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CommDevice;
using CommInfo;
using Xunit;

namespace GWRtuTest.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void DeviceErrorIsWrittenToTheCommsvrLog()
        {
            TcpListener taken = new TcpListener(IPAddress.Any, 0);
            taken.Start();
            InfoDevice info = new InfoDevice();
            info._DeviceAddr = ((IPEndPoint)taken.LocalEndpoint).Port.ToString();
            info._DeviceType = 9;
            DevTcpServer server = new DevTcpServer(info);
            server.MaintainDevice();
            taken.Stop();

            string log = Directory.GetFiles(".", "Commsvr*.log").OrderBy(f => File.GetLastWriteTime(f)).Last();
            // The log is opened with ReadWrite sharing so that it can be read while the logger may
            // still hold it open.
            using (StreamReader r = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                Assert.Contains("Bind", r.ReadToEnd());
        }
    }
}
