/*
 * Sends text commands to a local TCP service on localhost port 4522 and blocks the caller until
 * its reply arrives. Execute, under a lock, connects when needed, frames the command and starts an
 * asynchronous send; the send callback starts a receive, and the receive callback collects the
 * reply into returnedValue, receiving again until the length in the reply's header is reached. The
 * socket, buffer and counters are static fields shared by these callbacks and by the polling loops
 * in Connect and Execute, which wait for flags the callbacks set.
 */
using System;
using System.Windows.Controls;
using System.Net.Sockets;
using System.Net;
using PCSpeedUp.Misc;
using System.Threading;

namespace PCSpeedUp.Misc
{
    public class PCSpeedUpSvcProxy
    {        
        private PCSpeedUpSvcProxy()
        {            
        }

        public static PCSpeedUpSvcProxy Instance
        {
            get
            {
                // The inner test stops two threads that both passed the outer one from each
                // creating an instance.
                if (instance == null)
                {
                    lock (instanceObj)
                    {
                        if (instance == null)
                        {
                            instance = new PCSpeedUpSvcProxy();
                        }
                    }
                }
                return instance;
            }
        }

        #region Vars

        private static PCSpeedUpSvcProxy instance = null;
        /// <summary>
        /// Guards instance creation and also serializes every Execute call, so only one request
        /// uses the shared static state at a time.
        /// </summary>
        private static object instanceObj = new object();

        private static Socket socket = null;

        /// <summary>
        /// Payload of the reply being received, without its 4-byte header; Execute hands it out and
        /// then clears it.
        /// </summary>
        private static byte[] returnedValue = null;
        /// <summary>
        /// Receive buffer of bufferSize bytes, created by the first send completion and reused by
        /// every later receive.
        /// </summary>
        private static byte[] buffer = null;
        /// <summary>
        /// Length from the reply header, counting the 4 header bytes themselves, so a payload of
        /// 100 bytes arrives as totalSize 104.
        /// </summary>
        private static int totalSize = 0;
        /// <summary>
        /// 512 KiB, 524288 bytes, the most a single receive can deliver into buffer.
        /// </summary>
        private const int bufferSize = 1024 * 512;

        /// <summary>
        /// Bytes of the current reply received before the chunk being handled; reset to 0 before
        /// each receive starts.
        /// </summary>
        private static int bufferOffset = 0;
        /// <summary>
        /// Polled by Execute; set by the receive callback on a full reply and by either callback on
        /// error.
        /// </summary>
        private static bool resultReceived = false;
        private static bool connectCompleted = false;
        #endregion

        /// <summary>
        /// Starts an asynchronous connect to port 4522 on localhost and polls for its callback.
        /// Returns true only if the callback stored this connect's socket.
        /// </summary>
        public bool Connect()
        {
            try
            {
                DnsEndPoint hostEntry = new DnsEndPoint("localhost", 4522);
                Socket clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                
                SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
                // The socket travels to the callback in UserToken, which either stores it as the
                // shared socket or closes it.
                socketEventArg.UserToken = clientSocket;
                socketEventArg.RemoteEndPoint = hostEntry;
                socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(OnSocketConnectCompleted);

                // Reset before starting so that a flag left set by an earlier connect does not end
                // this wait at once.
                connectCompleted = false;
                // A false return means the connect completed at once and Completed will not fire.
                if (!clientSocket.ConnectAsync(socketEventArg))
                {
                    OnSocketConnectCompleted(null, socketEventArg);
                }

                // Polls every 10 ms for up to 1000 rounds, about 10 seconds in all.
                for (int i = 0; i < 1000; i++)
                {
                    Thread.Sleep(10);
                    if (connectCompleted)
                    {
                        // A failed connect also sets the flag but closes the socket without
                        // storing it, so the comparison gives false.
                        return socket == clientSocket;
                    }
                } 
                // Timed out: closing the socket ends its pending connect.
                clientSocket.Close();
            }
            catch (Exception ex2)
            {
                Logger.Instance.LogAndReportException(ex2);
            }

            return false;
        }

        /// <summary>
        /// Marks completion on failure as well as on success so that Connect stops polling. The
        /// static socket is assigned only on success, and replaces (and closes) the one before;
        /// a failed socket is closed. Completion is marked last, once the socket is stored.
        /// </summary>
        private void OnSocketConnectCompleted(object sender, SocketAsyncEventArgs e)
        {
            if (e.SocketError == SocketError.Success)
            {                
                if (socket != null)
                {
                    socket.Close();
                }
                socket = (Socket)e.UserToken;                
            }
            else
            {
                ((Socket)e.UserToken).Close();
                Logger.Instance.LogAndReportException(new Exception(e.SocketError.ToString(), e.ConnectByNameError));
            }
            connectCompleted = true;
        }

        private void OnWaitForExecuteComplete(object sender, SocketAsyncEventArgs e)
        {
            try
            {
                if (e.BytesTransferred > 0 && e.BytesTransferred <= bufferSize)
                {
                    int size = bufferOffset + e.BytesTransferred;

                    // buffer it until 4 bytes has been read;
                    if (bufferOffset < 4)
                    {
                        // The header is complete once 4 bytes have arrived; they sit at buffer
                        // index 0, because partial reads append at the running size.
                        if (size >= 4)
                        {
                            totalSize = BitConverter.ToInt32(e.Buffer, 0);
                            // The header value must cover its own 4 bytes and everything received
                            // so far; a value of 2 with 10 bytes held is rejected.
                            if (totalSize < 4 || totalSize < size)
                            {
                                throw new Exception("ERROR: Receive: invalid TotalSize (" + totalSize + ") for received size (" + size + ")");
                            }
                            int tmpSize = totalSize - 4;
                            
                            // Sized for the whole payload: with 600 bytes held and totalSize 1000,
                            // this allocates 996 and copies the 596 bytes after the header.
                            returnedValue = new byte[tmpSize];                            

                            Array.Clear(returnedValue, 0, tmpSize);
                            System.Buffer.BlockCopy(e.Buffer, 4, returnedValue, 0, size - 4);
                        }
                        else
                        {
                            // buffer the data received
                            bufferOffset += e.BytesTransferred;
                            // Points the next receive just past the bytes already held, so with 2
                            // bytes held the next read starts at offset 2.
                            e.SetBuffer(size, bufferSize - size);

                            Logger.Instance.LogMessage("size (" + size + ") < 4", Logger.MessageType.Info);

                            // wait for the remaining data
                            if (!socket.ReceiveAsync(e))
                            {
                                // A false return from ReceiveAsync means the data is already in e
                                // and Completed will not fire, so the handler runs itself.
                                OnWaitForExecuteComplete(sender, e);
                            }
                            return;
                        }
                    }
                    else
                    {
                        if (returnedValue == null || size > totalSize)
                        {
                            throw new Exception("ERROR: Receive: TotalSize (" + totalSize + ") < received size (" + size + ")");
                        }
                        // The payload index is the bytes received so far minus the header. For
                        // example, bufferOffset 516 copies to index 512. The chunk starts at e.Offset,
                        // which a split header has moved past 0.
                        System.Buffer.BlockCopy(e.Buffer, e.Offset, returnedValue, bufferOffset - 4, e.BytesTransferred);
                    }

                    // Continuing the example, after 600 of 1000 bytes bufferOffset becomes 600,
                    // and a next chunk of 400 lands at payload index 596 and makes size equal
                    // totalSize.
                    if (size == totalSize)
                    {
                        resultReceived = true;
                    }
                    else if (size < totalSize)
                    {
                        bufferOffset += e.BytesTransferred;
                        // The chunk is already copied out, so the whole buffer is cleared before
                        // receiving again; e keeps its current offset.
                        Array.Clear(buffer, 0, bufferSize);

                        Logger.Instance.LogMessage("size (" + size + ") < totalsize (" + totalSize + ")", Logger.MessageType.Info);

                        if (!socket.ReceiveAsync(e))
                        {
                            OnWaitForExecuteComplete(sender, e);
                        }
                        return;
                    }
                    else
                    {
                        throw new Exception("ERROR: Receive: TotalSize (" + totalSize + ") < BytesTransferred (" + e.BytesTransferred + ")");
                    }
                }
                else if (e.BytesTransferred > bufferSize)
                {
                    throw new Exception("ERROR: Receive: BytesTransferred >= buffer size: " + e.BytesTransferred + " >= " + bufferSize + ": SocketError = " + e.SocketError + ": LastOperation = " + e.LastOperation);
                }
                else if (e.BytesTransferred <= 0)
                {
                    throw new Exception("ERROR: Receive: BytesTransferred <= 0: " + e.BytesTransferred + ": SocketError = " + e.SocketError + ": LastOperation = " + e.LastOperation);
                }
            }
            catch (Exception ex2)
            {
                Logger.Instance.LogAndReportException(ex2);

                // A reply cut short is no reply: Execute then returns false.
                returnedValue = null;
                resultReceived = true;                
            }
        }

        private void OnSendExecuteComplete(object sender, SocketAsyncEventArgs e)
        {
            try
            {
                // outgoing data
                if (e.BytesTransferred > 0)
                {
                    // Allocated on the first successful send and reused afterwards, so all
                    // receives share one 512 KiB array.
                    if (buffer == null)
                    {
                        buffer = new byte[bufferSize];
                    }
                    Array.Clear(buffer, 0, buffer.Length);

                    totalSize = 0;
                    bufferOffset = 0;

                    SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
                    socketEventArg.SetBuffer(buffer, 0, buffer.Length);
                    socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(OnWaitForExecuteComplete);

                    // wait for a message back
                    if (!socket.ReceiveAsync(socketEventArg))
                    {
                        OnWaitForExecuteComplete(null, socketEventArg);
                    }
                }
                else
                {
                    throw new Exception("ERROR: Send: BytesTransferred <= 0: " + e.BytesTransferred + ": SocketError = " + e.SocketError + ": LastOperation = " + e.LastOperation);
                }
            }
            catch (Exception ex2)
            {
                Logger.Instance.LogAndReportException(ex2);

                // Unblocks the polling loop in Execute, which would otherwise keep waiting.
                resultReceived = true;                
            }
        }

        public void Disconnect()
        {
            // Needs a stored socket: with none, Close is called on null and throws
            // NullReferenceException. Clearing the field makes the next Execute connect again.
            socket.Close();
            socket = null;
        }

        public bool Execute(string command, out byte[] retVal, params object[] args)
        {
            // Same lock as instance creation, held for the whole exchange, so concurrent callers
            // queue here.
            lock (instanceObj)
            {
                try
                {
                    if (socket == null || !socket.Connected)
                    {
                        // Up to three attempts, sleeping 100, 200 and 300 ms after each failure.
                        for (int i = 0; i < 3; i++)
                        {
                            if (Connect())
                            {
                                break;
                            }
                            Thread.Sleep((i + 1) * 100);
                        }
                        if (socket == null || !socket.Connected)
                        {
                            throw new Exception("ERROR: Execute: could not connect to PCSUService");
                        }
                    }

                    // The wire text is the command followed by each argument, each preceded by
                    // ^^^: command Run with arguments 5 and x becomes Run^^^5^^^x. A null argument
                    // makes ToString throw, and the catch turns that into a false return.
                    string argSeparatorStr = "^^^";
                    System.Text.StringBuilder sb = new System.Text.StringBuilder(command);

                    // add function name and other arguments
                    foreach (object arg in args)
                    {
                        sb.Append(string.Format("{0}{1}", argSeparatorStr, arg.ToString()));
                    }

                    // UTF-16 little-endian at two bytes per character: the 11-character example
                    // gives 22 payload bytes and a 26-byte message.
                    int totalBytesToSend = System.Text.Encoding.Unicode.GetByteCount(sb.ToString());
                    int msgSize = 4 + totalBytesToSend;
                    byte[] msgBuffer = new byte[msgSize];
                    // The request header is the payload length in little-endian order and excludes
                    // its own 4 bytes, unlike the reply header: 22 is sent as 22, 0, 0, 0.
                    msgBuffer[0] = (byte)(totalBytesToSend & 0xFF);
                    msgBuffer[1] = (byte)((totalBytesToSend & 0xFF00) >> 8);
                    msgBuffer[2] = (byte)((totalBytesToSend & 0xFF0000) >> 16);
                    msgBuffer[3] = (byte)((totalBytesToSend & 0xFF000000) >> 24);
                    System.Text.Encoding.Unicode.GetBytes(sb.ToString(), 0, sb.Length, msgBuffer, 4);

                    SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
                    socketEventArg.SetBuffer(msgBuffer, 0, msgBuffer.Length);
                    socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(OnSendExecuteComplete);

                    // Cleared before sending, since the callbacks may run and set it before
                    // SendAsync returns.
                    resultReceived = false;
                    if (!socket.SendAsync(socketEventArg))
                    {
                        OnSendExecuteComplete(null, socketEventArg);
                    }

                    // Waits with no time limit; each error caught in the callbacks sets the flag
                    // as well.
                    while (!resultReceived)
                    {
                        Thread.Sleep(10);
                    }

                    retVal = returnedValue;
                    returnedValue = null;
                }
                catch (Exception ex2)
                {
                    Logger.Instance.LogAndReportException(ex2);

                    retVal = null;
                }

                // An empty reply, totalSize 4, gives a zero-length array and still counts as
                // success.
                return retVal != null;
            }
        }
    }
}
