/*
 * Finds the highest qbXML version a QuickBooks instance supports, opening its own connection and
 * session around a single host query. It closes both again before returning.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Interop.QBFC13;



namespace QBWillow
{
    class QB_Customer
    {
        private double QBFCLatestVersion(QBSessionManager SessionManager)
        {
            IMsgSetRequest msgSetRequest = SessionManager.CreateMsgSetRequest("US", /*QBXML Major*/1, /*QBXML Minor */0);
            msgSetRequest.AppendHostQueryRq();

            // OpenConnection sits outside the try block, so if it throws, the finally block does
            // not run and there is nothing to close.
            SessionManager.OpenConnection("", "IDN InvoiceAdd C# sample");
            // Tracks whether EndSession is needed, since the finally block also runs when
            // BeginSession itself fails.
            bool bSessionBegun = false;
            try
            {
                SessionManager.BeginSession("", ENOpenMode.omDontCare);
                bSessionBegun = true;
                IMsgSetResponse msgSetResponse = SessionManager.DoRequests(msgSetRequest);

                IHostRet hostRet = (IHostRet)msgSetResponse.ResponseList.GetAt(0).Detail;
                IBSTRList supportedVersions = hostRet.SupportedQBXMLVersionList;

                int i;
                double d;
                double dHighest = 0;

                for (i = 0; i <= supportedVersions.Count - 1; i++)
                { 
                    d = Convert.ToDouble(supportedVersions.GetAt(i), CultureInfo.InvariantCulture);

                    if (d > dHighest)
                    {
                        dHighest = d;
                    }
            
                }

                // dHighest is computed before the finally block ends the session and closes the
                // connection.
                return dHighest;
            }
            finally
            {
                // Runs also when anything above throws, so neither the session nor the connection stays open.
                if (bSessionBegun == true)
                {
                    SessionManager.EndSession();
                }
                SessionManager.CloseConnection();
            }
        } 

    }
}
