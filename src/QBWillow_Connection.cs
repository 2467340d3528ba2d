/*
 * Opens and closes a QuickBooks session through QBFC and picks the qbXML version to build requests
 * with. Connect must run first, because the version methods send a host query through the session
 * it opens. Disconnect then ends the session and closes the connection, in the reverse order.
 * Connect and Disconnect report failure as a false result plus text in s_Message. The version
 * methods let exceptions from the host query reach the caller.
 */
using Interop.QBFC13;
using System;
using System.Globalization;
using System.Windows.Forms;

namespace QBWillow
{
    class QBWillow_Connection
    {

        /// <summary>
        /// qb_session is replaced with a new manager before anything is tried, so after a failure
        /// the caller still holds that new, unconnected manager.
        /// </summary>
        public bool Connect(ref QBSessionManager qb_session, ref string s_Message)
        {
            bool bSuccess = false;
            bool bConnected = false;

            s_Message = "";

            qb_session = new QBSessionManager();
            try
            {
                qb_session.OpenConnection("", "QBWillow");
                // Set right after OpenConnection succeeds, so the catch block knows whether a
                // connection needs closing.
                bConnected = true;
                qb_session.BeginSession("", ENOpenMode.omDontCare);
                bSuccess = true;
            }
            catch (Exception e)
            {
                s_Message = "Failed to Connect to QuickBooks instance." + e.Message;
                // Only BeginSession can have failed after the connection opened, so no session is open.
                if (bConnected == true)
                {
                    qb_session.CloseConnection();

                }
            }


            return bSuccess;

        }



        public bool Disconnect(ref QBSessionManager qb_session, ref string s_Message)
        {
            bool bSuccess = false;
            s_Message = "";

            try
            {
                // EndSession runs before CloseConnection; if it throws, CloseConnection is skipped
                // and the method returns false.
                qb_session.EndSession();
                qb_session.CloseConnection();
                bSuccess = true;
            }
            catch (Exception e)
            {
                s_Message = "Failed to Disconnect to QuickBooks instance." + e.Message;
            }


            return bSuccess;
        }


        public bool GetQBFCVersion(QBSessionManager qb_session, ref string s_Version, ref string s_Message)
        {
            bool bSuccess = true;

           s_Message = "";

           // Invariant culture keeps the dot separator; for example a highest version of 13 gives
           // "13" and then "13.0", while 2.1 gives "2.1.0".
           s_Version = Convert.ToString(QBFCLatestVersion(qb_session), CultureInfo.InvariantCulture) + ".0";
   
            
            return bSuccess;
        }
        private double QBFCLatestVersion(QBSessionManager qb_session)
        {
            // Built at qbXML 1.0 so the host query can be sent before the supported version is
            // known.
            IMsgSetRequest msgset = qb_session.CreateMsgSetRequest("US", 1, 0);

            msgset.AppendHostQueryRq();


            IMsgSetResponse response = qb_session.DoRequests(msgset);

            // Only the first response is read, and it is cast to the host query result.
            IHostRet ret = (IHostRet)response.ResponseList.GetAt(0).Detail;
            IBSTRList versions = ret.SupportedQBXMLVersionList;

            int i;
            double d;
            double dHighest = 0;



            // A linear scan keeps the largest parsed value; an empty list leaves 0, which the
            // ladder below treats as under 1.1.
            for (i = 0; i <= versions.Count - 1; i++)
            {



                d = Convert.ToDouble(versions.GetAt(i), CultureInfo.InvariantCulture);



                if (d > dHighest)
                {
                    dHighest = d;
                }

            }
            return dHighest;
        }


        public IMsgSetRequest getLatestMsgSetRequest(QBSessionManager qb_session, ref string s_Message)
        {
            //we need to figure out the max qbXML version the qb appplication can support
            double supportedVersion = QBFCLatestVersion(qb_session);
            short qbXMLMajorVer = 0;
            short qbXMLMinorVer = 0;


            // Caps the supported version onto fixed steps: for example 13.0 becomes 6.0, 1.1
            // becomes 1.1, and 0 becomes 1.0. s_Message is only written in the final branch, so
            // other branches leave it as the caller passed it.
            if (supportedVersion >= 6.0)
            {
                //support (QBPOS 6.0)
                qbXMLMajorVer = 6;
                qbXMLMinorVer = 0;

            }
            else
  if (supportedVersion >= 5.0)
            {
                //support (QBPOS 5.0)
                qbXMLMajorVer = 5;
                qbXMLMinorVer = 0;

            }

            else
       if (supportedVersion >= 4.0)
            {
                //support (QBPOS 4.0)
                qbXMLMajorVer = 4;
                qbXMLMinorVer = 0;


            }
            else
    if (supportedVersion >= 3.0)
            {
                //support (QBPOS 3.0)
                qbXMLMajorVer = 3;
                qbXMLMinorVer = 0;

            }
            else
    if (supportedVersion >= 2.0)
            {
                //support (QBPOS 2.0)
                qbXMLMajorVer = 2;
                qbXMLMinorVer = 0;

            }
            else
            if (supportedVersion >= 1.1)
            {
                //support (QBPOS 2002)
                qbXMLMajorVer = 1;
                qbXMLMinorVer = 1;
            }
            else
            {

                s_Message = "It seems that you are running QuickBooks 2002 Release 1. We strongly recommend that you use QuickBooks' online update feature to obtain the latest fixes and enhancements";
                //support qb2002
                qbXMLMajorVer = 1;
                qbXMLMinorVer = 0;
            }



            // The returned request set uses the chosen major and minor version for the "US"
            // locale.
            return qb_session.CreateMsgSetRequest("US", qbXMLMajorVer, qbXMLMinorVer);
        }
    }
}
