/*
 * Tests QBWillow_Connection against the stub, where setting QB_SUPPORTED_VERSIONS makes QuickBooks
 * count as running with that comma-separated version list. xUnit builds a fresh class instance for
 * each test, so the connection, session and message start new. Dispose clears the variable
 * afterwards, so the next test begins with QuickBooks not running. Each test first calls Connect,
 * and the later calls use the session it returns by reference.
 */
using Interop.QBFC13;
using System;
using Xunit;

namespace QBWillow.Tests
{
    // Every test that sets QB_SUPPORTED_VERSIONS stays in this class, so none of them run at once.
    public class QBWillow_ConnectionTests : IDisposable
    {
        private readonly QBWillow_Connection qb_connection = new QBWillow_Connection();
        private QBSessionManager qb_session;
        private string s_Message = "";

        private static void QuickBooksSupports(string versions)
        {
            Environment.SetEnvironmentVariable("QB_SUPPORTED_VERSIONS", versions);
        }

        public void Dispose()
        {
            QuickBooksSupports(null);
        }

        private void Connected(string versions)
        {
            QuickBooksSupports(versions);
            Assert.True(qb_connection.Connect(ref qb_session, ref s_Message));
            Assert.Equal("", s_Message);
        }

        [Fact]
        public void Connect_fails_while_QuickBooks_is_not_running()
        {
            QuickBooksSupports(null);
            Assert.False(qb_connection.Connect(ref qb_session, ref s_Message));
            // The expected text is the fixed prefix joined, with no space, to the message of the
            // stub's BeginSession exception.
            Assert.Equal("Failed to Connect to QuickBooks instance.Could not start QuickBooks.", s_Message);
            // Connect closed the connection it opened, so it opens again.
            qb_session.OpenConnection("", "QBWillow");
        }

        [Fact]
        public void Disconnect_after_Connect_succeeds_and_a_second_Disconnect_fails()
        {
            Connected("13.0");
            Assert.True(qb_connection.Disconnect(ref qb_session, ref s_Message));
            Assert.Equal("", s_Message);
            // The first Disconnect ended the session, so the stub's EndSession throws "No
            // QuickBooks session is open", and that text comes back after the disconnect prefix.
            Assert.False(qb_connection.Disconnect(ref qb_session, ref s_Message));
            Assert.Equal("Failed to Disconnect to QuickBooks instance.No QuickBooks session is open.", s_Message);
        }

        [Fact]
        public void GetQBFCVersion_gives_the_highest_version_the_host_lists()
        {
            string s_Version = "";
            // 13.0 sits in the middle of the list, and compared as text 2.0 would rank above it,
            // so expecting 13.0 shows the pick is made by numeric value.
            Connected("1.0,13.0,2.0");
            Assert.True(qb_connection.GetQBFCVersion(qb_session, ref s_Version, ref s_Message));
            Assert.Equal("13.0", s_Version);
        }

        [Theory]
        [InlineData("1.0,2.0,13.0", "6.0", false)]
        [InlineData("1.0,3.0", "3.0", false)]
        [InlineData("1.0", "1.0", true)]
        public void getLatestMsgSetRequest_builds_the_set_at_the_highest_version_up_to_6_0(string supported, string version, bool warns)
        {
            Connected(supported);
            IMsgSetRequest msgset = qb_connection.getLatestMsgSetRequest(qb_session, ref s_Message);
            Assert.Contains("<?qbxml version=\"" + version + "\"?>", msgset.ToXMLString());
            Assert.Equal(warns, s_Message.Contains("QuickBooks 2002 Release 1"));
        }
    }
}
