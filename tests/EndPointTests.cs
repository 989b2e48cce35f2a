/*
 * Checks how RestEndPointNames builds service addresses from a protocol, host and path, and that
 * the network diagnostics report a connection and an IPv4 local address. The constructor writes
 * private static fields, so WithAddresses reads three of them by reflection before a test body and
 * writes them back afterwards. That way one test's constructor calls cannot change what another
 * test sees. The service-path test does not construct anything and expects the addresses the
 * program starts with.
 */
using System;
using System.Net;
using System.Reflection;
using TELRERIX.Data;
using TELRERIX.Diagnostics;
using Xunit;

namespace TELRERIX.Tests
{
    public class EndPointTests
    {
        // The constructor changes the addresses for the whole program, so each test puts them back
        static void WithAddresses(Action test)
        {
            // The names must match the private fields exactly; a missing one makes Static return
            // null, and GetValue then throws before the test body runs.
            FieldInfo[] fields = { Static("m_protocol"), Static("m_host"), Static("m_serviceUri") };
            object[] saved = Array.ConvertAll(fields, f => f.GetValue(null));
            // The finally block restores the fields even when an assertion inside the test fails.
            try { test(); }
            finally { for (int i = 0; i < fields.Length; i++) fields[i].SetValue(null, saved[i]); }
        }

        static FieldInfo Static(string name)
        {
            // Only non-public static fields are found; a public or instance field of the same name
            // gives null.
            return typeof(RestEndPointNames).GetField(name, BindingFlags.Static | BindingFlags.NonPublic);
        }

        [Fact]
        public void ProtocolHostAndPathFollowTheirRules()
        {
            WithAddresses(() =>
            {
                new RestEndPointNames("HTTP", "Parts.Example", "api/V2");
                // The host is lowercased; the path keeps its case, as the default path has it
                Assert.Equal("http://parts.example/api/V2/v1/user/auth", RestEndPointNames.GetEndPointUri(RestEndPointServices.V1_UserAuthentication));
                // An unknown protocol and empty arguments keep what is there
                new RestEndPointNames("ftp", "", "");
                Assert.Equal("http://parts.example/api/V2/", RestEndPointNames.GetEndPointBaseUri());
                new RestEndPointNames("https", "h", "/partsportal/PHP/");
                Assert.Equal("https://h/partsportal/PHP/", RestEndPointNames.GetEndPointBaseUri());
                // The request file is placed under the host's cadlibrarian folder, not under the
                // configured path.
                Assert.Equal("https://h/cadlibrarian/Acme_Service.xml", RestEndPointNames.GetServiceRequestFileName("Acme_Service.xml"));
            });
        }

        [Fact]
        public void EveryServiceHasAPathWithoutStraySlashes()
        {
            foreach (RestEndPointServices service in Enum.GetValues(typeof(RestEndPointServices)))
            {
                string uri = RestEndPointNames.GetEndPointUri(service);
                Assert.StartsWith("https://www.partsportal.example/partsportal/PHP/", uri);
                Assert.False(uri.EndsWith("/") || uri.Substring(8).Contains("//"), service + ": " + uri);
            }
        }

        [Fact]
        public void NetworkDiagnosticsSeeThisMachine()
        {
            // Passes only on a machine with a working network and an IPv4 address.
            Assert.True(Network.IsConnected());
            Assert.Equal(System.Net.Sockets.AddressFamily.InterNetwork, IPAddress.Parse(Network.GetLocalIPAddress()).AddressFamily);
        }
    }
}
