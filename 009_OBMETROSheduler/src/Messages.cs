/*
 * Defines the request object that the queue buffer sends over MSMQ, along with the
 * thread-coordination state that travels with it. A Message holds the caller's fields, a random
 * session GUID and two auto-reset events. The sender thread stores either Response or
 * MessageException and signals the matching event, and the waiting caller reads that value after
 * the signal. ToString produces the message body as KEY=value lines, and Agent only wraps a name.
 */
using System;
using System.Messaging;
using System.Threading;
namespace OBMETRO.Sheduler
{
    public class Message
    {
        private Agent _sender = null;
        /// <summary>
        /// Each message gets a fresh GUID. The Session setter replaces it and throws
        /// FormatException if the string is not a GUID.
        /// </summary>
        private Guid _guid = Guid.NewGuid();
        /// <summary>
        /// Set by the buffer's dispatcher when it starts the thread that sends this message; Abort
        /// and WaitResponse use it.
        /// </summary>
        internal Thread SenderThread = null;
        /// <summary>
        /// Both events start unsignalled and, being auto-reset, release one waiter per Set.
        /// </summary>
        private AutoResetEvent _responseReceived = new AutoResetEvent(false);
        private AutoResetEvent _exceptionReceived = new AutoResetEvent(false);
        private string _inbox;
        private string _outbox;
        private string _status;
        private TimeSpan _timeout;
        private string _response;
        private Exception _messageException;
        private DateTime _messageSendTime;
        private DateTime _responseReceivedTime;
        private DateTime _messageBufferesTime;
        public Message(Agent Sender, string Inbox, string Outbox, string Status, TimeSpan Timeout)
        {
            _sender = Sender;
            _inbox = Inbox;
            _outbox = Outbox;
            _status = Status;
            _timeout = Timeout;
        }
        public Message(string Sender, string Inbox, string Outbox, string Status, TimeSpan Timeout)
        {
            _sender = new Agent(Sender);
            _inbox = Inbox;
            _outbox = Outbox;
            _status = Status;
            _timeout = Timeout;
        }
        public Agent Sender { get { return _sender; } set { _sender = value; } }
        public string Session { get { return _guid.ToString(); } set { _guid = new Guid(value); } }
        public string Inbox { get { return _inbox; } set { _inbox = value; } }
        public string Outbox { get { return _outbox; } set { _outbox = value; } }
        public AutoResetEvent ResponseReceived { get { return _responseReceived; } }
        public AutoResetEvent ExceptionReceived { get { return _exceptionReceived; } }
        public string Status { get { return _status; } set { _status = value; } }
        public TimeSpan Timeout { get { return _timeout; } set { _timeout = value; } }
        public string Response { get { return _response; } set { _response = value; } }
        public Exception MessageException { get { return _messageException; } set { _messageException = value; } }
        public DateTime MessageSendTime { get { return _messageSendTime; } set { _messageSendTime = value; } }
        public DateTime ResponseReceivedTime { get { return _responseReceivedTime; } set { _responseReceivedTime = value; } }
        public DateTime MessageBufferedTime { get { return _messageBufferesTime; } set { _messageBufferesTime = value; } }
        /// <summary>
        /// Builds the wire body: AGENT, FOLDER_IN, FOLDER_OUT and STATUS appear only when set and
        /// non-empty, while SESSION is always present. For sender A and status OPEN the result is
        /// AGENT=A, SESSION=&lt;guid&gt; and STATUS=OPEN, each ending in CR LF.
        /// </summary>
        public override string ToString()
        {
            string result = "";
            if (_sender != null) result += "AGENT=" + _sender.Name + "\r\n";
            if (_inbox != null && _inbox.Length > 0) result += "FOLDER_IN=" + _inbox + "\r\n";
            if (_outbox != null && _outbox.Length > 0) result += "FOLDER_OUT=" + _outbox + "\r\n";
            result += "SESSION=" + _guid.ToString() + "\r\n";
            if (_status != null && _status.Length > 0) result += "STATUS=" + _status + "\r\n";
            return result;
        }
        /// <summary>
        /// Gives the sender thread up to 500 ms to finish, then aborts it. Any exception from Join
        /// or Abort is swallowed, so the call does not throw.
        /// </summary>
        public void Abort()
        {
            try
            {
                if (SenderThread != null)
                {
                    SenderThread.Join(500);
                    SenderThread.Abort();
                }
            }
            catch { }
        }
    }
    public class Agent
    {
        public string Name;
        public Agent(string name) { Name = name; }
    }
}
