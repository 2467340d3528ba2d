/*
 * Connects to QuickBooks and, if that fails, shows the returned message and stops. Otherwise it
 * asks for the supported qbXML version and the newest message set request, and shows both with the
 * message text in one dialog. It then disconnects. One message string is passed by reference
 * through every call.
 */
using Interop.QBFC13;
using System;
using System.Windows.Forms;

namespace QBWillow
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            QBWillow_Connection qb_connection = new QBWillow_Connection();
            QBSessionManager qb_session = null;
            string s_Message = "";
            string s_Version = "";

            if (!qb_connection.Connect(ref qb_session, ref s_Message))
            {
                MessageBox.Show(s_Message, "QBWillow");
                return;
            }

            qb_connection.GetQBFCVersion(qb_session, ref s_Version, ref s_Message);
            IMsgSetRequest msgset = qb_connection.getLatestMsgSetRequest(qb_session, ref s_Message);
            MessageBox.Show("QuickBooks supports qbXML " + s_Version + Environment.NewLine + Environment.NewLine
                + msgset.ToXMLString() + Environment.NewLine + Environment.NewLine + s_Message, "QBWillow");

            qb_connection.Disconnect(ref qb_session, ref s_Message);
        }
    }
}
