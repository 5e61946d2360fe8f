using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

using BB2Replayer.Utils;
using BB2Replayer.UI;

namespace BB2Replayer.Storage
{
    public partial class Connection
    {
        private bool heavyDebugLog = false;

        private static Logger logger;

        public List<KeyValuePair<int, string>> AvailableLeagues { get; private set; } = new List<KeyValuePair<int, string>>();

        private BB2Replayer.Database.DatabaseManager db;
        private Settings settings;

        private TcpClient tcpClient;
        private int timeoutMilliSeconds = 300 * 1000; // 5 minutes
        private int receiveBufferSize = 2048;

        public Connection(Logger _logger, BB2Replayer.Database.DatabaseManager _db, Settings _settings)
        {
            logger = _logger;
            db = _db;
            settings = _settings;
        }

        /// <summary>
        /// Synchronize all data with server.
        /// </summary>
        public void Synchronize(Action callback = null)
        {
            // The whole exchange runs on a new thread and follows a fixed message order that must
            // match the server's. Any step that throws skips all later steps; the error is shown
            // and the disconnect still runs.
            Thread thread = new Thread(delegate(object state)
            {
                // List my files
                try
                {
                    logger.SetStatusBusy("Synchronizing with server...", true, true);
                    // Connect also completes the Hello and ClientVersion handshake, so every later
                    // step assumes an accepted session.
                    Connect(settings.GetServerIP(), settings.GetPort());

                    logger.SetStatusBusy("Synchronizing with server... sending list of files");
                    SendMyFiles();

                    logger.SetStatusBusy("Synchronizing with server... receiving list from server");
                    // The server answers MyFiles with WantFiles. Every requested file is uploaded
                    // here before the league exchange begins.
                    ReceiveWantFiles();

                    logger.SetStatusBusy("Synchronizing with server... exchanging league information");
                    SendMyLeagueNames();
                    ReceiveMyLeagueNames();

                    // Request leagues from server that we subscribe to
                    logger.SetStatusBusy("Synchronizing with server... requesting files");
                    // Subscriptions are taken from the current settings. The server answers with
                    // MyFiles, and ReceiveMyFiles replies with WantFiles only if something is
                    // missing locally.
                    RequestFiles();

                    // Receive file transfer from server
                    List<string> serverWantFiles = ReceiveMyFiles();

                    // It's possible that the server has not all of our requested leagues
                    // In that case, it sends an empty myFiles, expecting a WantFiles from us
                    // Whatever the case, if the server replies with some requested leagues,
                    // download these, otherwise we're done.
                    if (serverWantFiles.Count > 0)
                    {
                        // Receive the actual files in a loop
                        ReceiveReplayFiles(serverWantFiles);
                    }

                    // List my reports
                    logger.SetStatusBusy("Synchronizing with server... sending report list");
                    SendMyReports();
                    
                    logger.SetStatusBusy("Synchronizing with server... waiting for server response to report list");
                    ReceiveWantReports();

                    logger.SetStatusBusy("Synchronizing with server... sending goodbye message");
                    SendGoodbye();
                }
                catch (Exception e)
                {
                    UiUtils.ErrorMessage(logger, "Unable to synchronize with server " + settings.GetServerIP() + ":" + settings.GetPort() + ":\n" + e.Message);
                }

                // Runs whether or not the synchronization succeeded, so the socket is closed after
                // a failure too.
                try
                {
                    Disconnect();
                }
                catch (Exception e)
                {
                    logger.Error("Could not disconnect from server: " + e.Message);
                }

                // Called on the worker thread, not the caller's thread, and also after a failed
                // synchronization.
                if(callback != null) callback();

                logger.SetStatusReady("");
            });            
            thread.Start();
        }

        /// <summary>
        /// Send MyFiles message.
        /// </summary>
        private void SendMyFiles()
        {
            if(heavyDebugLog) logger.Bold("Sending MyFiles msg");

            Message msg = new Message();
            // Only files linked to a match are advertised. ReceiveWantFiles rejects any requested
            // file without a match.
            List<string> fileMd5s = db.GetMd5OfFilesWithMatch();
            msg.CreateMyFiles(fileMd5s);

            if(heavyDebugLog) logger.Log("List made, sending message");

            SendMessage(msg);
        }

        /// <summary>
        /// Send RequestLeagues message.
        /// </summary>
        private void SendRequestLeagues()
        {
            if(heavyDebugLog) logger.Bold("Sending RequestLeagues msg");

            Message msg = new Message();
            msg.CreateRequestLeagues();
            SendMessage(msg);
        }

        /// <summary>
        /// Send MyLeagueNames message. Files are not part of the search because they can be duplicate, (Play-Offs exists in most leagues for example, so an EU league will never be unique)
        /// </summary>
        private void SendMyLeagueNames()
        {
            if (heavyDebugLog) logger.Bold("Sending my league names");

            Message msg = new Message();
            List<KeyValuePair<int, string>> leagueNames = db.GetLeagueNames();
            msg.CreateMyLeagueNames(leagueNames);
            SendMessage(msg);
        }

        /// <summary>
        /// Send MyReports message.
        /// </summary>
        private void SendMyReports()
        {
            if (heavyDebugLog) logger.Bold("Sending SendMyReports msg");

            Message msg = new Message();
            List<string> md5s = db.GetMd5OfReports();
            msg.CreateMyReports(md5s);
            SendMessage(msg);
        }

        /// <summary>
        /// Send Goodbye message.
        /// </summary>
        private void SendGoodbye()
        {
            if (heavyDebugLog) logger.Bold("Sending Goodbye msg");

            Message msg = new Message();
            msg.CreateGoodbye();
            SendMessage(msg);
        }

        /// <summary>
        /// Send RequestLeagueFiles message. Uses the list of requested leagues as stored in database.
        /// </summary>
        private void RequestFiles()
        {
            if(heavyDebugLog) logger.Bold("Sending RequestFiles msg");

            Message msg = new Message();
            msg.CreateRequestLeagueFiles(settings.Current.LeagueSubscriptions);
            SendMessage(msg);
        }

        /// <summary>
        /// Awaits MyLeagues message from server and prints the leagues to log.
        /// </summary>
        private void ReceiveMyLeagues()
        {
            logger.Error("MyLeagues message is deprecated");
        }

        /// <summary>
        /// Awaits MyLeagueNames message from server and puts available league names into list for UI.
        /// </summary>
        private void ReceiveMyLeagueNames()
        {
            if (heavyDebugLog) logger.Bold("Awaiting MyLeagueNames message");

            // Payload layout: uint32 entry count, then per entry a uint32 leagueId, a uint32
            // nameLength and nameLength name bytes. For one entry with id 5 and name "Abc" the
            // payload is 4 + 4 + 4 + 3 = 15 bytes.
            Message msg = ReceiveMessageType(MsgType.MyLeagueNames);

            // Message only contains list of uint32 leagueId, uint32 nameLength, char[nameLength]
            if (msg.GetPayloadSize() < Marshal.SizeOf(typeof(uint)))
            {
                throw new Exception("Malformed message, payload too small");
            }

            // Cleared before parsing, so if a later entry throws, the list keeps only the entries
            // read before it.
            AvailableLeagues.Clear();

            byte[] payloadBuff = msg.GetPayloadBuffer();

            // Safety check
            if (payloadBuff.Length != msg.GetPayloadSize())
            {
                throw new Exception("Malformed message, payload.length " + payloadBuff.Length + " does not match header payload size " + msg.GetPayloadSize());
            }

            int payloadReadIndex = 0;

            // Get total entries
            uint numEntries = BitConverter.ToUInt32(payloadBuff, payloadReadIndex);
            payloadReadIndex += Marshal.SizeOf(typeof(uint));

            logger.Log("Getting " + numEntries + " league names");

            // Get to work
            for (int i = 0; i < numEntries; ++i)
            {
                // Get string
                if (payloadBuff.Length - payloadReadIndex < 2 * Marshal.SizeOf(typeof(uint)))
                {
                    throw new Exception("Malformed message, league name entry " + i + " exceeds payload size " + payloadBuff.Length);
                }
                uint leagueId = BitConverter.ToUInt32(payloadBuff, payloadReadIndex);
                payloadReadIndex += Marshal.SizeOf(typeof(uint));
                uint nameSz = BitConverter.ToUInt32(payloadBuff, payloadReadIndex);
                payloadReadIndex += Marshal.SizeOf(typeof(uint));
                // Compared as uint so a huge nameSz cannot wrap negative as an int. After this
                // check nameSz fits the remaining bytes, so the int casts below cannot overflow.
                if (nameSz > (uint)(payloadBuff.Length - payloadReadIndex))
                {
                    throw new Exception("Malformed message, league name length " + nameSz + " exceeds remaining payload size " + (payloadBuff.Length - payloadReadIndex));
                }
                byte[] nameBytes = new byte[nameSz];
                Buffer.BlockCopy(payloadBuff, payloadReadIndex, nameBytes, 0, (int)nameSz);
                string leagueName = FileUtils.GetCStringFromBytes(nameBytes);
                payloadReadIndex += (int)nameSz;

                // Ignored leagues are parsed but never shown. Ids above int.MaxValue become
                // negative through the cast.
                if (!FileUtils.IgnoredLeagues.Contains((int)leagueId))
                {
                    AvailableLeagues.Add(new KeyValuePair<int, string>((int)leagueId, leagueName));
                }
            }
        }

        /// <summary>
        /// Awaits MyFiles message from server and prints the file identifier to log.
        /// This is the server responding to our RequestLeagueFiles to ask for the available files.
        /// It will also send a WantFiles message if files are missing.
        /// </summary>
        private List<string> ReceiveMyFiles()
        {
            if(heavyDebugLog) logger.Bold("Awaiting MyFiles message");

            // Payload is a flat run of MD5_BYTE_SIZE-byte digests with no count field. An empty
            // payload is valid.
            Message msg = ReceiveMessageType(MsgType.MyFiles);

            // Payload must be multiple of MD5_BYTE_SIZE
            if (msg.GetPayloadSize() % Message.MD5_BYTE_SIZE != 0)
            {
                throw new Exception("Malformed message, payload not divisible by MD5 byte size " + Message.MD5_BYTE_SIZE);
            }

            List<string> requestFilesList = new List<string>();

            // List may be empty if server does not have the leagues we requested
            if(msg.GetPayloadSize() > 0)
            {
                byte[] payloadBuff = msg.GetPayloadBuffer();

                // Safety check
                if (payloadBuff.Length != msg.GetPayloadSize())
                {
                    throw new Exception("Malformed message, payload.length " + payloadBuff.Length + " does not match header payload size " + msg.GetPayloadSize());
                }

                if(heavyDebugLog) logger.Bold("Got MyFiles message of " + (payloadBuff.Length / Message.MD5_BYTE_SIZE) + " files.");

                for (int i = 0; i < payloadBuff.Length; i += Message.MD5_BYTE_SIZE)
                {
                    byte[] md5Buff = new byte[Message.MD5_BYTE_SIZE];
                    Buffer.BlockCopy(payloadBuff, i, md5Buff, 0, Message.MD5_BYTE_SIZE);

                    string md5 = FileUtils.GetStringFromByteArray(md5Buff);

                    // Only digests unknown to the local database are requested. Files already
                    // present are never downloaded again.
                    BB2Replayer.Database.FileEntry existing = db.GetFileEntry(md5);
                    if (existing == null)
                    {
                        logger.Log("- We're missing file " + i / Message.MD5_BYTE_SIZE + ": " + md5 + ", requesting from server.");
                        requestFilesList.Add(md5);
                    }
                }
            }
            else
            {
                logger.Log("MyFiles is empty, I guess the server doesn't have any of those leagues available");
            }

            // WantFiles is sent only when at least one file is missing. The returned list, in
            // server order, tells the caller which transfers to expect.
            if (requestFilesList.Count > 0)
            {
                logger.Bold("Sending WantFiles msg asking for " + requestFilesList.Count + " files from server");
                Message responseMsg = new Message();
                responseMsg.CreateWantFiles(requestFilesList);
                SendMessage(responseMsg);
            }

            return requestFilesList;
        }

        /// <summary>
        /// Awaits WantFiles message from server and prints the file identifier to log.
        /// This is the server responding to our MyFiles to ask for files we can serve.
        /// </summary>
        private void ReceiveWantFiles()
        {
            if(heavyDebugLog) logger.Bold("Awaiting WantFiles message");

            // Every digest the server asks for must exist locally and be linked to a match.
            // Otherwise the whole synchronization aborts.
            Message msg = ReceiveMessageType(MsgType.WantFiles);

            // Payload must be multiple of MD5_BYTE_SIZE
            if(msg.GetPayloadSize() % Message.MD5_BYTE_SIZE != 0)
            {
                throw new Exception("Malformed message, payload not divisible by MD5 byte size " + Message.MD5_BYTE_SIZE);
            }

            // List may be empty if we don't have any of those leagues available
            if (msg.GetPayloadSize() > 0)
            {
                byte[] payloadBuff = msg.GetPayloadBuffer();

                // Safety check
                if (payloadBuff.Length != msg.GetPayloadSize())
                {
                    throw new Exception("Malformed message, payload.length " + payloadBuff.Length + " does not match header payload size " + msg.GetPayloadSize());
                }

                for (int i = 0; i < payloadBuff.Length; i += Message.MD5_BYTE_SIZE)
                {
                    byte[] md5Buff = new byte[Message.MD5_BYTE_SIZE];
                    Buffer.BlockCopy(payloadBuff, i, md5Buff, 0, Message.MD5_BYTE_SIZE);

                    string md5 = FileUtils.GetStringFromByteArray(md5Buff);                    

                    if(heavyDebugLog) logger.Log("WantFiles " + i / Message.MD5_BYTE_SIZE + ": " + md5);

                    // Look up this file entry in DB
                    BB2Replayer.Database.FileEntry existing = db.GetFileEntry(md5);
                    if(existing == null)
                    {
                        throw new Exception("Cannot find requested file entry in local database: " + md5);
                    }

                    if(existing.GetMatch() == null)
                    {
                        throw new Exception("Server asked for file that is not linked to match: " + md5);
                    }

                    logger.Log(" - Uploading " + existing.GetMatch().Name);
                    // The path is DataDir\RelPath\FileName, and the whole file is held in memory
                    // for the send.
                    byte[] fileContents = System.IO.File.ReadAllBytes(settings.Current.DataDir + "\\" + existing.RelPath + "\\" + existing.FileName);

                    Message sendFileMsg = new Message();
                    sendFileMsg.CreateSendFile(existing.Md5, existing.GetMatch().LeagueId, existing.GetMatch().CompetitionId, existing.GetMatch().RoundId, existing.FileName, fileContents);
                    // One SendFile per requested digest, sent back to back without waiting for any
                    // per-file reply.
                    SendMessage(sendFileMsg);
                }
            }
            else
            {
                if(heavyDebugLog) logger.Log("Server does not request any files from us");
            }

            // No response necessary, server will reply with FileData messages
        }

        /// <summary>
        /// Awaits WantReports message from server and prints the file identifier to log.
        /// This is the server responding to our WantReport to ask for files we can serve.
        /// </summary>
        private void ReceiveWantReports()
        {
            if(heavyDebugLog) logger.Bold("Awaiting WantReports message");

            Message msg = ReceiveMessageType(MsgType.WantReports);

            // Payload must be multiple of MD5_BYTE_SIZE
            if(msg.GetPayloadSize() % Message.MD5_BYTE_SIZE != 0)
            {
                throw new Exception("Malformed message, payload not divisible by MD5 byte size " + Message.MD5_BYTE_SIZE);
            }

            // List may be empty if we don't have any of those leagues available
            if (msg.GetPayloadSize() > 0)
            {
                byte[] payloadBuff = msg.GetPayloadBuffer();

                // Safety check
                if (payloadBuff.Length != msg.GetPayloadSize())
                {
                    throw new Exception("Malformed message, payload.length " + payloadBuff.Length + " does not match header payload size " + msg.GetPayloadSize());
                }

                for (int i = 0; i < payloadBuff.Length; i += Message.MD5_BYTE_SIZE)
                {
                    byte[] md5Buff = new byte[Message.MD5_BYTE_SIZE];
                    Buffer.BlockCopy(payloadBuff, i, md5Buff, 0, Message.MD5_BYTE_SIZE);

                    string md5 = FileUtils.GetStringFromByteArray(md5Buff);                    

                    if(heavyDebugLog) logger.Log("Server WantReports " + i / Message.MD5_BYTE_SIZE + ": " + md5 + ", uploading...");

                    // Look up this file entry in DB
                    BB2Replayer.Database.Report existing = db.GetReportEntry(md5);
                    // A requested report missing from the local database aborts the
                    // synchronization.
                    if(existing == null)
                    {
                        throw new Exception("Cannot find requested report entry in local database: " + md5);
                    }

                    Message sendReportMsg = new Message();
                    sendReportMsg.CreateSendReport(existing);
                    SendMessage(sendReportMsg);
                }
            }
            else
            {
                if(heavyDebugLog) logger.Log("Server does not request any reports from us");
            }

            // No response necessary, server will reply with FileData messages
        }

        /// <summary>
        /// Receives a message and if it's not the expected message, errors out
        /// </summary>
        /// <param name="type">Type of message to expect</param>
        /// <returns></returns>
        private Message ReceiveMessageType(MsgType type)
        {
            // Any other type, including ReplyFail, is treated as a protocol error.
            Message msg = ReceiveMessage();

            if (type != msg.GetMsgType())
                throw new Exception("Got unexpected message type from server: " + msg.GetMsgType() + ", expected + " + type);

            return msg;
        }

        /// <summary>
        /// Connect to a server and initiate communication with a Hello message.
        /// </summary>
        /// <param name="server">FQDN, IP or other TcpClient hostname.</param>
        /// <param name="port">Port number.</param>
        private void Connect(string server, int port)
        {
            logger.Header("Attempting to connect to " + server + ":" + port);
            // Reads and writes block for at most timeoutMilliSeconds (300 s) each. The receive
            // buffer is 2048 bytes.
            tcpClient = new TcpClient()
            {
                ReceiveBufferSize = receiveBufferSize,
                ReceiveTimeout = timeoutMilliSeconds,
                SendTimeout = timeoutMilliSeconds
            };

            // Leave 90 seconds for the socket to close properly, otherwise .Close() will hang
            LingerOption lingerOption = new LingerOption(enable: true, seconds: 90);
            // With linger enabled, Close can block for up to 90 s while unsent data drains.
            tcpClient.LingerState = lingerOption;

            if(heavyDebugLog) logger.Log("LingerState enabled is " + tcpClient.LingerState.Enabled + ", linger time is " + tcpClient.LingerState.LingerTime + " seconds.");

            //AutoResetEvent or ManualResetEvent
            TimeoutObject = new ManualResetEvent(false);
            TimeoutObject.Reset();

            // Cleared before BeginConnect so results from a previous attempt cannot be mistaken
            // for this one.
            socketexception = null;
            IsConnectionSuccessful = false;

            tcpClient.BeginConnect(server, port, new AsyncCallback(CallBackMethod), tcpClient);

            // Waits up to 300 s for CallBackMethod to signal. A false return means the callback
            // has not run yet.
            if(TimeoutObject.WaitOne(timeoutMilliSeconds, false))
            {
                if (!IsConnectionSuccessful)
                {
                    throw socketexception;
                }
            }
            else
            {
                logger.Error("Connection to " + server + ":" + port + " timed out");
                // Closing here makes a late callback find no socket, so it skips EndConnect and
                // leaves the flags false.
                tcpClient.Close();
                throw new TimeoutException("Connection to " + server + ":" + port + " timed out");
            }

            logger.Log("Connected to " + server + ":" + port);

            if(heavyDebugLog) logger.Bold("Sending Hello message");

            Message helloMsg = new Message();
            helloMsg.CreateHello();
            SendMessage(helloMsg);

            // The server must reply ReplyOk, with an optional text shown to the user. ReplyFail
            // throws its text, or a generic message when the payload is empty.
            Message reply = ReceiveMessage();
            if (MsgType.ReplyOk == reply.GetMsgType())
            {
                if(heavyDebugLog) logger.Log("Got reply OK");
                if (reply.GetPayloadSize() > 0)
                {
                    string replyMsg = FileUtils.GetCStringFromBytes(reply.GetPayloadBuffer());
                    logger.Log("Server replied with message: " + replyMsg);
                    UiUtils.InfoMessage(logger, "Message from server", "Server replied with message:" + System.Environment.NewLine + System.Environment.NewLine + replyMsg);
                }
            }
            else if (MsgType.ReplyFail == reply.GetMsgType())
            {
                if (reply.GetPayloadSize() > 0)
                {
                    string replyFail = FileUtils.GetCStringFromBytes(reply.GetPayloadBuffer());
                    logger.Error("Server replied with Failure: " + replyFail);
                    throw new Exception(replyFail);
                }
                else
                {
                    throw new Exception("Server replied with failure, but did not specify error message");
                }
            }
            else
            {
                throw new Exception("Unexpected server message: " + reply.GetMsgType());
            }

            // Hello OK now send Client version
            if(heavyDebugLog) logger.Log("Sending ClientVersion message");

            Message clientVerMsg = new Message();
            clientVerMsg.CreateClientVersion();
            // Sent only after Hello is accepted. The reply follows the same ReplyOk/ReplyFail
            // rules as Hello.
            SendMessage(clientVerMsg);

            reply = ReceiveMessage();
            if (MsgType.ReplyOk == reply.GetMsgType())
            {
                if(heavyDebugLog) logger.Log("Got reply OK");
                if (reply.GetPayloadSize() > 0)
                {
                    string replyMsg = FileUtils.GetCStringFromBytes(reply.GetPayloadBuffer());
                    logger.Log("Server replied with message: " + replyMsg);
                    UiUtils.InfoMessage(logger, "Message from server", "Server replied with message:" + System.Environment.NewLine + System.Environment.NewLine + replyMsg);
                }
            }
            else if (MsgType.ReplyFail == reply.GetMsgType())
            {
                if (reply.GetPayloadSize() > 0)
                {
                    string replyFail = FileUtils.GetCStringFromBytes(reply.GetPayloadBuffer());
                    logger.Error("Server replied with Failure: " + replyFail);
                    throw new Exception(replyFail);
                }
                else
                {
                    throw new Exception("Server replied with failure, but did not specify error message");
                }
            }
            else
            {
                throw new Exception("Unexpected server message: " + reply.GetMsgType());
            }
        }

        /// <summary>
        /// Tries to read a message from the server.
        /// </summary>
        /// <returns></returns>
        private Message ReceiveMessage()
        {
            try
            {
                Message msg = new Message();
                int bytesToRead = msg.GetHeaderSize();
                int totalBytesRead = 0;
                NetworkStream clientStream = tcpClient.GetStream();

                // Read header
                byte[] headerBuff = new byte[bytesToRead];
                // Read may return fewer bytes than requested, so the fixed-size header is read in
                // a loop until complete.
                while (totalBytesRead < bytesToRead)
                {
                    int bytesRead = clientStream.Read(headerBuff, totalBytesRead, bytesToRead - totalBytesRead);
                    // A zero-byte read means the server closed the connection mid-message.
                    if (bytesRead <= 0) throw new Exception("Connection closed by server");
                    totalBytesRead += bytesRead;
                }
                msg.SetHeader(headerBuff);
                if(heavyDebugLog) logger.Log("..received header");

                // Read payload
                bytesToRead = msg.GetPayloadSize();
                totalBytesRead = 0;
                if (bytesToRead > 0)
                {
                    byte[] payloadBuff = msg.AllocateNewPayloadBuffer(bytesToRead);
                    while (totalBytesRead < bytesToRead)
                    {
                        int bytesRead = clientStream.Read(payloadBuff, totalBytesRead, bytesToRead - totalBytesRead);
                        if (bytesRead <= 0) throw new Exception("Connection closed by server");
                        totalBytesRead += bytesRead;
                    }
                }

                // 1048576 bytes is 1 MB here. A 3145728-byte payload is logged as "3.0 MB".
                if (totalBytesRead > 1048576) // Always log if payload greather than 1 MB
                {
                    logger.Log(string.Format("..received payload of {0} bytes ({1:0.0} MB)", totalBytesRead, totalBytesRead / 1048576.0));
                }
                else if(heavyDebugLog) logger.Log(string.Format("..received payload of {0} bytes ({1:0.0} MB)", totalBytesRead, totalBytesRead / 1048576.0));
                
                return msg;
            }
            catch(Exception e)
            {
                // Rewrapped with only the inner message, so timeouts and socket errors reach
                // callers as plain Exceptions.
                throw new Exception("Could not get reply from server: " + e.Message);
            }
        }

        /// <summary>
        /// Send a message object as a sequence of bytes.
        /// The raw message is: 16 bytes MD5 Msg ID 0xBB2SYNC, followed by 4 bytes (MsgType), followed by 4 byte size (PayloadLength, and payload data if size > 0)
        /// </summary>
        /// <param name="msg">Message to send</param>
        private void SendMessage(Message msg)
        {
            try
            {
                NetworkStream clientStream = tcpClient.GetStream();

                byte[] bytes = msg.GetMessageBuffer();

                // The complete message goes out in one write and is flushed before the method
                // returns.
                clientStream.Write(bytes, 0, bytes.Length);
                clientStream.Flush();
            }
            catch (Exception e)
            {
                logger.Error("Could not send message to server: " + e.Message);
                throw new Exception("Could not send message to server: " + e.Message);
            }
        }

        /// <summary>
        /// Close the stream after all messages have been sent
        /// </summary>
        private void Disconnect()
        {
            try
            {
                logger.Log("Closing connection");
                // May block for up to the 90 s linger time set in Connect.
                tcpClient.Close();
            }
            catch(Exception e)
            {
                throw new Exception("Could not close connection properly: " + e.Message);
            }
        }

        // Static is required for thread callback to enable access to these variables
        private static bool IsConnectionSuccessful = false;
        private static Exception socketexception;

        // Global objects
        private static ManualResetEvent TimeoutObject;

        /// <summary>
        /// Callback method for tcpclient BeginConnect. Will set value of connection successful. Calls TimeoutObject.Set() to unblock
        /// </summary>
        /// <param name="asyncresult"></param>
        static void CallBackMethod(IAsyncResult asyncresult)
        {
            try
            {
                IsConnectionSuccessful = false;
                TcpClient tcpclient = asyncresult.AsyncState as TcpClient;

                // Client is null once the TcpClient has been closed, as after a timeout.
                // EndConnect is then skipped and the result stays false.
                if (tcpclient.Client != null)
                {
                    tcpclient.EndConnect(asyncresult);
                    IsConnectionSuccessful = true;
                }
            }
            catch (Exception ex)
            {
                IsConnectionSuccessful = false;
                // Connection failed: ex
                socketexception = ex;
            }
            finally
            {
                // Let waiting thread know that we're done
                TimeoutObject.Set();
            }
        }

        /// <summary>
        /// Encode C# string into bytes.
        /// Utf-16:
        /// https://msdn.microsoft.com/en-us/library/system.buffer.blockcopy(v=vs.110).aspx
        /// </summary>
        /// <param name="str">Input string.</param>
        /// <returns>Stream of bytes.</returns>
        private static byte[] GetBytes(string str)
        {
            // Two bytes per char, UTF-16 in machine byte order, with no terminator. "AB" becomes 4
            // bytes.
            byte[] bytes = new byte[str.Length * sizeof(char)];
            Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);

            return bytes;
        }

        /// <summary>
        /// Decode bytes to C# strings.
        /// Utf-16:
        /// https://msdn.microsoft.com/en-us/library/ms228550.aspx
        /// https://msdn.microsoft.com/en-us/library/system.buffer.blockcopy(v=vs.110).aspx
        /// </summary>
        /// <param name="bytes">Input stream of bytes.</param>
        /// <returns>String.</returns>
        private static string GetString(byte[] bytes)
        {
            // Expects an even byte count. Each pair of bytes becomes one char.
            char[] chars = new char[bytes.Length / sizeof(char)];
            Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);

            return new string(chars);
        }
    }
}
