using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using libGalbeNexInfo;
using Microsoft.Win32;
using UpdateServer;
using Xunit;

namespace Tests.libGalbeNexInfo
{
    // CUpdatesXML against the update-service stand-in on 127.0.0.1; the WMI part is a snapshot.
    public class UpdateFeedTests : IDisposable
    {
        const string S_UPDATES = @"HKEY_CURRENT_USER\SOFTWARE\Solvimex\TSU\Updates";
        const string S_WMI = "<SysInfoWMI><Win32_ComputerSystemProduct><Name>Model 1</Name></Win32_ComputerSystemProduct>"
            + "<Win32_ComputerSystem><OEMStringArray><String>PX100</String></OEMStringArray></Win32_ComputerSystem>"
            + "<TAIS><DateBootFirst>2020-01-01</DateBootFirst><CultureInfo>en-US</CultureInfo></TAIS></SysInfoWMI>";
        readonly string m_sDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly Server m_server;
        readonly string m_sFeed = "<rss xmlns:tsu=\"urn:tsu\"><channel><tsu:update_url>http://127.0.0.1/next</tsu:update_url>"
            + "<item>Ünïcode feed</item></channel></rss>";

        public UpdateFeedTests()
        {
            Directory.CreateDirectory(m_sDir);
            File.WriteAllText(Path.Combine(m_sDir, "feed.xml"), m_sFeed);
            Registry.SetValue(S_UPDATES, "sOemPartNumber", "");
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Solvimex\TSU\Updates\TAIS", false);
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int nPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            m_server = new Server(Path.Combine(m_sDir, "feed.xml"), nPort);
            m_server.Start();
        }

        public void Dispose()
        {
            m_server.Stop();
        }

        // The cache file is written with Windows ACLs (WindowsIdentity.User), which Mono lacks:
        // here the verified feed shows through the update URL it carries, taken after the check.
        [Fact]
        public void Feed_IsFetchedAndVerified_AndItsUpdateUrlTaken()
        {
            m_server.Register("TAIS"); // the region of a part number without a region letter

            string sXml = null;
            CUpdatesXML updates = new CUpdatesXML();
            Assert.True(updates.GetUpdatesXML(ref sXml, S_WMI, null));
            Assert.Equal(m_sFeed, sXml);
            Assert.Equal("http://127.0.0.1/next", Registry.GetValue(S_UPDATES + @"\TAIS", "sUpdatesURL", null));
        }

        [Fact]
        public void Feed_SignedByAnotherKey_IsRefused()
        {
            m_server.Register("TAIS");
            Registry.SetValue(S_UPDATES + @"\TAIS\PubKeys", "UpdateServer", new RSACryptoServiceProvider(2048).ToXmlString(false));

            string sXml = null;
            CUpdatesXML updates = new CUpdatesXML();
            Assert.False(updates.GetUpdatesXML(ref sXml, S_WMI, null));
            Assert.True(updates.m_fErrValidation);
            Assert.Equal(m_server.UpdatesUrl, Registry.GetValue(S_UPDATES + @"\TAIS", "sUpdatesURL", null));
        }
    }
}
