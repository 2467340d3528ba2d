// Stand-in for Intuit's QBFC 13 interop (Interop.QBFC13) and the QuickBooks Desktop it talks to,
// holding only the members QBWillow calls. QuickBooks counts as running while the environment
// variable QB_SUPPORTED_VERSIONS is set; its comma-separated value lists the qbXML versions it supports.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Interop.QBFC13
{
    public enum ENOpenMode { omDontCare }

    public interface IBSTRList
    {
        int Count { get; }
        string GetAt(int index);
    }

    public interface IHostRet
    {
        IBSTRList SupportedQBXMLVersionList { get; }
    }

    public interface IResponse
    {
        object Detail { get; }
    }

    public interface IResponseList
    {
        IResponse GetAt(int index);
    }

    public interface IMsgSetResponse
    {
        IResponseList ResponseList { get; }
    }

    public interface IMsgSetRequest
    {
        void AppendHostQueryRq();
        string ToXMLString();
    }

    public class QBSessionManager
    {
        private bool bConnected;
        private bool bInSession;

        /// <summary>
        /// The application ID and name are ignored in this stub; real QBFC uses the name to
        /// identify the application to QuickBooks when access is authorized.
        /// </summary>
        public void OpenConnection(string appID, string appName)
        {
            if (bConnected)
                throw new COMException("A connection is already open.");
            bConnected = true;
        }

        /// <summary>
        /// The file name and open mode are ignored in this stub, unlike QBFC, which opens the named
        /// company file, or the file already open in QuickBooks when the name is empty.
        /// </summary>
        public void BeginSession(string qbFile, ENOpenMode openMode)
        {
            if (!bConnected)
                throw new COMException("OpenConnection must be called before BeginSession.");
            if (Environment.GetEnvironmentVariable("QB_SUPPORTED_VERSIONS") == null)
                throw new COMException("Could not start QuickBooks.");
            bInSession = true;
        }

        public void EndSession()
        {
            RequireSession();
            bInSession = false;
        }

        public void CloseConnection()
        {
            bConnected = false;
        }

        /// <summary>
        /// The country argument is ignored in this stub; QBFC uses it to build the request for that
        /// country's QuickBooks edition.
        /// </summary>
        public IMsgSetRequest CreateMsgSetRequest(string country, short major, short minor)
        {
            return new MsgSetRequest(major + "." + minor);
        }

        public IMsgSetResponse DoRequests(IMsgSetRequest request)
        {
            RequireSession();
            // A host query is the only request a set can hold.
            return new MsgSetResponse(((MsgSetRequest)request).Requests.Select(rq => new HostRet()));
        }

        private void RequireSession()
        {
            if (!bInSession)
                throw new COMException("No QuickBooks session is open.");
        }
    }

    class MsgSetRequest : IMsgSetRequest
    {
        public readonly List<string> Requests = new List<string>();
        private readonly string version;

        public MsgSetRequest(string version)
        {
            this.version = version;
        }

        public void AppendHostQueryRq()
        {
            Requests.Add("HostQueryRq");
        }

        public string ToXMLString()
        {
            return "<?xml version=\"1.0\"?>\n<?qbxml version=\"" + version + "\"?>\n<QBXML><QBXMLMsgsRq>"
                + string.Concat(Requests.Select(rq => "<" + rq + " />")) + "</QBXMLMsgsRq></QBXML>";
        }
    }

    class MsgSetResponse : IMsgSetResponse, IResponseList
    {
        private readonly List<IResponse> responses;

        public MsgSetResponse(IEnumerable<IResponse> responses)
        {
            this.responses = responses.ToList();
        }

        public IResponseList ResponseList { get { return this; } }

        public IResponse GetAt(int index)
        {
            return responses[index];
        }
    }

    class HostRet : IResponse, IHostRet, IBSTRList
    {
        private readonly string[] versions = Environment.GetEnvironmentVariable("QB_SUPPORTED_VERSIONS")
            .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        public object Detail { get { return this; } }
        public IBSTRList SupportedQBXMLVersionList { get { return this; } }
        public int Count { get { return versions.Length; } }

        public string GetAt(int index)
        {
            return versions[index];
        }
    }
}
