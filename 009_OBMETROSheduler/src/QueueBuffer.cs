/*
 * Serialises requests to an MSMQ queue and matches each one with a reply. Create hands out one
 * shared buffer per path, and Add admits a message into an in-memory FIFO. A dispatcher thread
 * pops the message when no send is in flight and starts a sender thread, which posts it with a
 * temporary private reply queue, waits for the answer and signals the message's events. Callers
 * block in WaitResponse on those events. The static _syncRoot guards every buffer's queue and
 * current message, and the average round-trip time, updated after each reply, drives admission in
 * Add.
 */
using System;
using System.Collections;
using System.Messaging;
using System.Threading;
using System.Collections.Generic;
using OBMETRO.SharedInterfaces.Realization;
namespace OBMETRO.Sheduler
{
    public class QueueBuffer : IDisposable
    {
        public string mqdebug = "";

        /// <summary>
        /// Maps each path string to its buffer. Keys are compared exactly, so paths differing only
        /// in case get separate buffers.
        /// </summary>
        private volatile static Hashtable _instances = new Hashtable();
        /// <summary>
        /// Static, so this one lock serialises queue and current-message access across all buffers,
        /// not only within one.
        /// </summary>
        private static object _syncRoot = new object();

        private Queue<Message> _messages = new Queue<Message>();
        private string _queuePath;
        /// <summary>
        /// Count of replies folded into _averageTimeout. Both change only under the static
        /// _syncStatus lock in the sender's finally block.
        /// </summary>
        private uint _sendCount = 0;
        private TimeSpan _averageTimeout = TimeSpan.Zero;
        private static object _syncStatus = new object();
        /// <summary>
        /// Signalled by the sender thread when it finishes, so the dispatcher can consider the next
        /// queued message.
        /// </summary>
        private AutoResetEvent _senderDone = new AutoResetEvent(false);
        private Thread _dispatcherThread;
        private AutoResetEvent _dispatcherStop = new AutoResetEvent(false);
        /// <summary>
        /// Signalled by Dispose to make a waiting sender thread give up on its reply.
        /// </summary>
        private AutoResetEvent _senderStop = new AutoResetEvent(false);
        private AutoResetEvent _messageAdd = new AutoResetEvent(false);
        private bool _disposing = false;
        /// <summary>
        /// The message the sender thread is working on, or null when no send is in progress.
        /// WaitResponse compares against it to tell a queued message from one in flight.
        /// </summary>
        private Message _message = null;
        public string QueuePath { get { return _queuePath; } }
        /// <summary>
        /// Returns the existing buffer for Path, or creates one after CheckQueue confirms the queue
        /// exists, and returns null when it does not. Doing this under _syncRoot keeps two callers
        /// from starting two dispatchers for one path.
        /// </summary>
        public static QueueBuffer Create(string Path)
        {
            lock (_syncRoot)
            {
                QueueBuffer queueBuffer = null;
                foreach (string instancePath in _instances.Keys)
                {
                    if (instancePath == Path)
                    {
                        queueBuffer = (QueueBuffer)_instances[instancePath];
                        break;
                    }
                }
                if (queueBuffer == null)
                {
                    if (CheckQueue(Path))
                    {
                        queueBuffer = new QueueBuffer(Path);
                        _instances.Add(Path, queueBuffer);
                    }
                    else
                    {
                        return null;
                    }
                }
                return queueBuffer;
            }
        }
        /// <summary>
        /// Swaps in an empty table under the lock and disposes the old buffers outside it, because
        /// Dispose joins dispatcher threads that themselves take _syncRoot.
        /// </summary>
        public static void Free()
        {
            Hashtable instances;
            lock (_syncRoot)
            {
                instances = _instances;
                _instances = new Hashtable();
            }
            foreach (QueueBuffer queueBuffer in instances.Values)
            {
                queueBuffer.Dispose();
            }
        }
        /// <summary>
        /// The dispatcher thread starts right away, so the buffer is live as soon as Create returns
        /// it.
        /// </summary>
        private QueueBuffer(string Path)
        {
            _queuePath = Path;
            _dispatcherThread = new Thread(DispatcherTreadProc);
            _dispatcherThread.Name = "MessageQueue Dispatcher";
            _dispatcherThread.Start();
            Thread.Sleep(10);
        }
        /// <summary>
        /// Stops the dispatcher loop, signals a running sender to abandon its wait, then blocks
        /// until the dispatcher exits. Messages still queued are left unsent.
        /// </summary>
        public void Dispose()
        {
            _disposing = true;
            _dispatcherStop.Set();
            _senderStop.Set();
            _dispatcherThread.Join();
            Thread.Sleep(5);
            GC.SuppressFinalize(this);
        }
        public bool Add(Message Msg)
        {
            lock (_syncStatus)
            {
                // Admission check: the estimated wait (average round-trip time times the queued
                // count) must be below the message's timeout. With a 2 s average and 3 queued, the
                // estimate is 6 s, so a 5 s message is refused and a 10 s one accepted. Before any
                // reply the average is zero, so any positive timeout passes.
                if (new TimeSpan(_averageTimeout.Ticks * _messages.Count) < Msg.Timeout)
                {
                    lock (_syncRoot)
                    {
                        _messages.Enqueue(Msg);
                        Msg.MessageBufferedTime = DateTime.Now;
                        // Wakes the dispatcher, which starts a send only if nothing is in flight.
                        _messageAdd.Set();
                        Thread.Sleep(0);
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Removes the first matching message if it is still queued and returns whether it was
        /// found. Items ahead of it are moved behind the rest: removing C from A, B, C, D leaves D,
        /// A, B.
        /// </summary>
        public bool Remove(Message Msg)
        {
            lock (_syncRoot)
            {
                bool found = false;
                if (_messages.Contains(Msg))
                {
                    Queue<Message> temporary = new Queue<Message>();
                    while (_messages.Count > 0)
                    {
                        Message message = _messages.Dequeue();
                        if (message != Msg)
                        {
                            temporary.Enqueue(message);
                        }
                        else
                        {
                            found = true;
                            break;
                        }
                    }
                    while (temporary.Count > 0)
                    {
                        _messages.Enqueue(temporary.Dequeue());
                    }
                }
                return found;
            }
        }
        /// <summary>
        /// Posts the message body once, labelled ACKNOWLEDGE with no reply queue, in its own
        /// single-message transaction, and waits for no answer. Send failures propagate to the
        /// caller, and the queue object is disposed either way.
        /// </summary>
        public void SendMessage(Message Message)
        {
            MessageQueue queue = null;
            try
            {
                queue = new MessageQueue("FormatName:DIRECT=OS:" + _queuePath);
                System.Messaging.Message objCMessage = new System.Messaging.Message(Message.ToString());
                objCMessage.Label = "ACKNOWLEDGE";
                objCMessage.Formatter = new ActiveXMessageFormatter();
                queue.Send(objCMessage, MessageQueueTransactionType.Single);
                SheduleWorker.Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember(@"brasaLix", "QueueRequestSent", true), string.Empty, _queuePath, objCMessage.Label));
            }
            finally
            {
                try { if (queue != null) queue.Dispose(); }
                catch { }
            }
        }
        /// <summary>
        /// Blocks until the sender signals a reply or an error for this message, or its timeout
        /// passes. An error rethrows the exception the sender stored. A reply returns Response,
        /// which is null when the reply body was empty. A timeout returns null.
        /// </summary>
        public string WaitResponse(Message Message)
        {
            DateTime start = DateTime.Now;
            DateTime finish = start + Message.Timeout;
            string result = null;
            // The index order matters: 0 is the error event and 1 the reply event, matching the
            // branches below.
            WaitHandle[] handles = new WaitHandle[] { Message.ExceptionReceived, Message.ResponseReceived };
            while (start < finish)
            {
                int signalled = WaitHandle.WaitAny(handles, finish - start, false);
                if (signalled == 0)
                {
                    Exception e = Message.MessageException;
                    throw e;
                }
                else if (signalled == 1)
                {
                    result = Message.Response;
                    break;
                }
                else if (signalled == WaitHandle.WaitTimeout)
                {
                    // On timeout, a message still waiting in the buffer is dropped so it is never
                    // sent. A message already in flight is waited out instead: the sender thread
                    // is joined and the loop re-checks the events, which the sender signals in its
                    // finally block.
                    bool inTransaction = false;
                    lock (_syncRoot)
                    {
                        if (Message != _message)
                        {
                            lock (_syncRoot)
                            {
                                // Rebuilds the queue without this message or any null entries,
                                // preserving the order of the rest.
                                Queue<Message> dispatched = new Queue<Message>();
                                if (_messages.Contains(Message))
                                {
                                    while (_messages.Count > 0)
                                    {
                                        Message mess = _messages.Dequeue();
                                        if ((mess != null) && (mess != Message))
                                        {
                                            dispatched.Enqueue(mess);
                                        }
                                    }
                                    _messages = dispatched;
                                }
                            }
                        }
                        else
                        {
                            inTransaction = true;
                        }
                    }
                    if ((inTransaction) && (Message.SenderThread != null))
                    {
                        Message.SenderThread.Join();
                        continue;
                    }
                }
                // Pulls the deadline back by the time spent since start. After a full 30 s timeout
                // the deadline moves back to start, so the loop ends and null is returned.
                finish -= (DateTime.Now - start);
            }
            return result;
        }

        /// <summary>
        /// Dispatcher loop, with WaitAny indices 0 = message added, 1 = stop, 2 = sender slot free,
        /// 3 = sender finished. A new message or a finished sender only sets senderReleased. A
        /// later pass through WaitAny then sees index 2, dequeues the next message and starts its
        /// sender.
        /// </summary>
        private void DispatcherTreadProc()
        {
            AutoResetEvent senderReleased = new AutoResetEvent(false);
            WaitHandle[] handles = null;
            lock (_syncRoot)
            {
                handles = new WaitHandle[] { _messageAdd, _dispatcherStop, senderReleased, _senderDone };
            }
            while (!_disposing)
            {
                int handle = WaitHandle.WaitAny(handles);
                // Slot free: takes the next message, if any, and gives it its own sender thread;
                // setting _message marks it as in flight.
                if (handle == 2)
                {
                    lock (_syncRoot)
                    {
                        _message = (_messages.Count > 0) ? _messages.Dequeue() : null;
                        if (_message != null)
                        {
                            _message.SenderThread = new Thread(SenderThreadProc);
                            _message.SenderThread.Name = "MessageQueue Sender";
                            _message.SenderThread.Start();
                            Thread.Sleep(0);
                        }
                    }
                }
                else if (handle == 0)
                {
                    lock (_syncRoot)
                    {
                        // A new message triggers dispatch only when nothing is in flight;
                        // otherwise it waits for the current sender to finish.
                        if (_message == null)
                        {
                            senderReleased.Set();
                        }
                    }
                }
                else if (handle == 3)
                {
                    lock (_syncRoot)
                    {
                        // After a send completes, dispatch continues only if messages remain.
                        if (_messages.Count > 0)
                        {
                            senderReleased.Set();
                        }
                    }
                }
                else
                {
                    // Stop event: ends the loop.
                    _disposing = true;
                }
            }
        }


        /// <summary>
        /// Looks the queue name up among the private or public queues of the path's machine. The
        /// private list is chosen when private$ appears after the first character of the path.
        /// Returns false when no name matches; lookup errors propagate to the caller.
        /// </summary>
        private static bool CheckQueue(string Path)
        {
            bool ok = false;
            MessageQueue[] queues = null;
            try
            {
                MessageQueue queue = new MessageQueue(Path);
                if (Path.ToLower().IndexOf("private$") > 0)
                {
                    queues = MessageQueue.GetPrivateQueuesByMachine(queue.MachineName);
                }
                else
                {
                    queues = MessageQueue.GetPublicQueuesByMachine(queue.MachineName);
                }
                if (queues != null && queues.Length > 0)
                {
                    for (int i = 0; i < queues.Length; i++)
                    {
                        if (queues[i].QueueName == queue.QueueName)
                        {
                            ok = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return ok;
        }

        private void SenderThreadProc()
        {
            MessageQueue outbox = null;
            MessageQueue inbox = null;
            // Each send gets its own uniquely named local private queue for the reply, which the
            // finally block deletes again.
            string inboxId = @".\private$\" + Guid.NewGuid().ToString();
            try
            {
                string type = String.Empty;
                // Statuses TRANSACTION_END and TRANSACTION_FAILED, in any letter case, are
                // labelled ACKNOWLEDGE; all others are labelled DIRECT. A null Status throws here,
                // and that exception is reported as the message's exception.
                if (_message.Status.Equals(@"TRANSACTION_END", StringComparison.OrdinalIgnoreCase) ||
                    _message.Status.Equals(@"TRANSACTION_FAILED", StringComparison.OrdinalIgnoreCase))
                {
                    type = "ACKNOWLEDGE";
                }
                else
                {
                    type = "DIRECT";
                }
                outbox = new MessageQueue(string.Format("FormatName:{0}=OS:{1}", "DIRECT", _queuePath));
              
                
                // Created as a transactional queue, matching the single-transaction Receive below.
                inbox = MessageQueue.Create(inboxId, true);
                inbox.Formatter = new ActiveXMessageFormatter();
                
                System.Messaging.Message objCMessage = new System.Messaging.Message(_message.ToString());
                objCMessage.ResponseQueue = inbox;
                // The label tells the receiver where to reply, in the form type=OS:machine\queue
                // name.
                objCMessage.Label = string.Format("{0}=OS:{1}\\{2}", type, Environment.MachineName, inbox.QueueName);

                // The message expires after Timeout, both in transit and while sitting in the
                // target queue.
                objCMessage.TimeToBeReceived = _message.Timeout;
                objCMessage.TimeToReachQueue = _message.Timeout;

                objCMessage.Formatter = new ActiveXMessageFormatter();
                _message.MessageSendTime = DateTime.Now;

                outbox.Send(objCMessage, MessageQueueTransactionType.Single);
                SheduleWorker.Log(LogLevel.Info, String.Format(ResourcesManager.Instance().GetMember(@"brasaLix", "QueueRequestSent", true), string.Empty, _queuePath, objCMessage.Label));
                AutoResetEvent responseReceived = new AutoResetEvent(false);
                WaitHandle[] handles = new WaitHandle[] { _senderStop, responseReceived };
                bool disposing = false;
                // The flag keeps a peek that completes after a stop request from signalling.
                inbox.PeekCompleted += (sender, args) => { if (!disposing) responseReceived.Set(); };
                // The remaining budget is the timeout minus the time already spent in the buffer,
                // floored at zero. For example, a 30 s message that waited 12 s peeks for 18 s.
                TimeSpan timeout = _message.Timeout - (_message.MessageSendTime - _message.MessageBufferedTime);
                if (timeout < TimeSpan.Zero)
                    timeout = TimeSpan.Zero;
                IAsyncResult result = inbox.BeginPeek(timeout);
                int handle = WaitHandle.WaitAny(handles);
                // Stop requested by Dispose: the reply is abandoned, but finally still deletes the
                // reply queue and signals the caller.
                if (handle == 0)
                {
                    disposing = true;
                    inbox.Dispose();
                    return;
                }
                else if (handle == 1)
                {
                    // EndPeek throws MessageQueueException if the peek timed out, and that
                    // exception becomes the message's exception.
                    inbox.EndPeek(result);
                    // Receives the reply in its own transaction, strips CR LF pairs and trims the
                    // text. An empty body leaves Response null.
                    System.Messaging.Message objRMessage = inbox.Receive(_message.Timeout, MessageQueueTransactionType.Single);
                    objRMessage.Formatter = new ActiveXMessageFormatter();
                    if (objRMessage.BodyStream.Length > 0)
                    {
                        _message.Response = ((string)objRMessage.Body).Replace("\r\n", "").Trim();
                    }
                }
                else if (handle == WaitHandle.WaitTimeout) //TIMEOUT
                {
                    inbox.EndPeek(result);
                    System.Messaging.Message objRMessage = inbox.Receive(new TimeSpan(0, 0, 10), MessageQueueTransactionType.Single);
                    objRMessage.Formatter = new ActiveXMessageFormatter();
                    if (objRMessage.BodyStream.Length > 0)
                    {
                        _message.Response = ((string)objRMessage.Body).Replace("\r\n", "").Trim();
                    }
                }
            }
            catch (MessageQueueException ex)
            {
                _message.MessageException = ex;
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                _message.MessageException = ex;
            }
            finally
            {
                // Cleanup errors are swallowed so they cannot stop the signalling below.
                if (MessageQueue.Exists(inboxId))
                {
                    try
                    {
                        if (inbox != null) inbox.Dispose();
                        if (MessageQueue.Exists(inboxId))
                        {
                            
                            MessageQueue.Delete(inboxId);
                        }
                    }
                    catch { }
                }
                try { if (outbox != null) outbox.Dispose(); }
                catch { }
                if (_message.MessageException == null)
                {
                    if (_message.Response != null)
                    {
                        lock (_syncStatus)
                        {
                            TimeSpan spent = DateTime.Now - _message.MessageSendTime;
                            // Running mean of round-trip time over replies that had a body. With a
                            // 2 s average over 3 replies and 6 s spent, the new average is (6 + 6)
                            // / 4 = 3 s. The counter is incremented inside the divisor.
                            _averageTimeout = new TimeSpan(((_averageTimeout.Ticks * _sendCount) + spent.Ticks) / (_sendCount = _sendCount + 1));
                        }
                    }
                    // Signalled even when there is no Response, so WaitResponse returns null
                    // rather than waiting out its timeout.
                    _message.ResponseReceived.Set();
                }
                else
                {
                    _message.ExceptionReceived.Set();
                }
                // Clearing _message and signalling _senderDone together under the lock lets the
                // dispatcher move on to the next queued message.
                lock (_syncRoot)
                {
                    _message = null;
                    _senderDone.Set();
                }
            }
        }
    }
}
