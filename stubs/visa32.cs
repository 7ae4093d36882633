// Replacement for the VISA library (visa32), socket resources only. It is not the vendor's
// library: it holds just the calls VisaInstrument makes, and it really talks to instruments over
// TCP ("TCPIP[board]::host::port::SOCKET"). The resources that viFindRsrc lists come from the
// setting VISA_RESOURCES (an environment variable, names separated by ';').
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace KeySightAdapter.VisaWrapper
{
    public static class visa32
    {
        public const int VI_SUCCESS = 0;
        public const int VI_SUCCESS_TERM_CHAR = 1073676293;
        public const int VI_SUCCESS_MAX_CNT = 1073676294;
        /// <summary>
        /// The error codes here are small negative numbers, while the VISA library's are large
        /// 32-bit values that read as negative ints. A caller that only tests for a negative status
        /// sees the same outcome, but one that compares against the library's own numbers does not.
        /// </summary>
        public const int VI_ERROR_INV_OBJECT = -1;
        public const int VI_ERROR_RSRC_NFOUND = -2;
        public const int VI_ERROR_INV_RSRC_NAME = -3;
        public const int VI_ERROR_CONN_LOST = -4;
        public const int VI_ERROR_TMO = -5;
        public const int VI_ERROR_NSUP_ATTR = -6;
        public const int VI_ERROR_IO = -7;

        public const int VI_NO_LOCK = 0;
        public const int VI_TMO_IMMEDIATE = 0;
        /// <summary>
        /// Attribute ids are small numbers here, unlike the library's. Only the timeout and the
        /// termination-character flag can be set, and only the resource class can be read; every
        /// other attribute gives VI_ERROR_NSUP_ATTR.
        /// </summary>
        public const int VI_ATTR_TMO_VALUE = 1;
        public const int VI_ATTR_TERMCHAR_EN = 2;
        public const int VI_ATTR_RSRC_CLASS = 3;
        public const short VI_READ_BUF = 1;
        public const short VI_WRITE_BUF = 2;
        public const int VI_FIND_BUFLEN = 256;

        const int DefaultTimeout = 2000;
        const int ConnectTimeout = 2000;
        const byte TermChar = (byte)'\n';

        class Session
        {
            public int ResourceManager;
            public Socket Socket;
            public List<byte> Pending = new List<byte>();
            public int Timeout = DefaultTimeout;
            public bool TermCharEnabled;
        }

        static readonly object handleLock = new object();
        static int lastHandle;
        static readonly HashSet<int> resourceManagers = new HashSet<int>();
        static readonly Dictionary<int, Session> sessions = new Dictionary<int, Session>();
        static readonly Dictionary<int, Queue<string>> findLists = new Dictionary<int, Queue<string>>();

        public static int viOpenDefaultRM(out int sesn)
        {
            lock (handleLock)
            {
                sesn = ++lastHandle;
                resourceManagers.Add(sesn);
            }
            return VI_SUCCESS;
        }

        /// <summary>
        /// accessMode and openTimeout are ignored here: no lock is ever taken and the connect waits
        /// its fixed two seconds. The VISA library honours exclusive and shared locks requested
        /// through accessMode.
        /// </summary>
        public static int viOpen(int sesn, string rsrcName, int accessMode, int openTimeout, out int vi)
        {
            vi = 0;
            lock (handleLock)
            {
                if (!resourceManagers.Contains(sesn))
                    return VI_ERROR_INV_OBJECT;
            }
            Match match = Regex.Match(rsrcName ?? "", @"^TCPIP\d*::([^:]+)::(\d+)::SOCKET$", RegexOptions.IgnoreCase);
            if (!match.Success)
                return VI_ERROR_INV_RSRC_NAME;
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                IAsyncResult connecting = socket.BeginConnect(match.Groups[1].Value, int.Parse(match.Groups[2].Value), null, null);
                if (!connecting.AsyncWaitHandle.WaitOne(ConnectTimeout))
                    throw new SocketException((int)SocketError.TimedOut);
                socket.EndConnect(connecting);
                socket.NoDelay = true;
            }
            catch (Exception)
            {
                socket.Close();
                return VI_ERROR_RSRC_NFOUND;
            }
            lock (handleLock)
            {
                vi = ++lastHandle;
                sessions.Add(vi, new Session { ResourceManager = sesn, Socket = socket });
            }
            return VI_SUCCESS;
        }

        /// <summary>
        /// Closes a session, a find list or a resource manager; a resource manager takes its
        /// sessions and find lists with it.
        /// </summary>
        public static int viClose(int vi)
        {
            var closing = new List<Session>();
            lock (handleLock)
            {
                if (sessions.TryGetValue(vi, out Session session))
                {
                    sessions.Remove(vi);
                    closing.Add(session);
                }
                else if (findLists.Remove(vi))
                {
                }
                else if (resourceManagers.Remove(vi))
                {
                    foreach (var pair in sessions.Where(o => o.Value.ResourceManager == vi).ToList())
                    {
                        sessions.Remove(pair.Key);
                        closing.Add(pair.Value);
                    }
                }
                else
                {
                    return VI_ERROR_INV_OBJECT;
                }
            }
            closing.ForEach(o => o.Socket.Close());
            return VI_SUCCESS;
        }

        public static int viWrite(int vi, byte[] buf, int count, out int retCount)
        {
            retCount = 0;
            Session session = Find(vi);
            if (session == null)
                return VI_ERROR_INV_OBJECT;
            try
            {
                retCount = session.Socket.Send(buf, 0, count, SocketFlags.None);
                return VI_SUCCESS;
            }
            catch (Exception)
            {
                return VI_ERROR_IO;
            }
        }

        /// <summary>
        /// Reads until the termination character (when enabled), until buf is full, or until the
        /// timeout; on a timeout or a lost connection the bytes got so far are still handed back.
        /// </summary>
        public static int viRead(int vi, byte[] buf, int count, out int retCount)
        {
            retCount = 0;
            Session session = Find(vi);
            if (session == null)
                return VI_ERROR_INV_OBJECT;
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(session.Timeout);
            var chunk = new byte[4096];
            int status;
            while (true)
            {
                int end = session.TermCharEnabled ? session.Pending.IndexOf(TermChar) : -1;
                if (end >= 0 && end < count)
                {
                    retCount = end + 1;
                    status = VI_SUCCESS_TERM_CHAR;
                    break;
                }
                if (session.Pending.Count >= count)
                {
                    retCount = count;
                    status = VI_SUCCESS_MAX_CNT;
                    break;
                }
                int wait = session.Timeout < 0 ? -1 : (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                if (session.Timeout >= 0 && wait <= 0)
                {
                    status = VI_ERROR_TMO;
                    break;
                }
                try
                {
                    if (!session.Socket.Poll(wait < 0 ? -1 : wait * 1000, SelectMode.SelectRead))
                        continue;
                    int got = session.Socket.Receive(chunk);
                    if (got == 0)
                    {
                        status = VI_ERROR_CONN_LOST;
                        break;
                    }
                    session.Pending.AddRange(chunk.Take(got));
                }
                catch (Exception)
                {
                    status = VI_ERROR_CONN_LOST;
                    break;
                }
            }
            if (status < 0)
                retCount = Math.Min(count, session.Pending.Count);
            session.Pending.CopyTo(0, buf, 0, retCount);
            session.Pending.RemoveRange(0, retCount);
            return status;
        }

        public static int viFlush(int vi, short mask)
        {
            Session session = Find(vi);
            if (session == null)
                return VI_ERROR_INV_OBJECT;
            if ((mask & VI_READ_BUF) != 0)
            {
                session.Pending.Clear();
                try
                {
                    var drain = new byte[4096];
                    while (session.Socket.Available > 0)
                        session.Socket.Receive(drain);
                }
                catch (Exception)
                {
                    return VI_ERROR_IO;
                }
            }
            return VI_SUCCESS;
        }

        /// <summary>
        /// Matches the configured names against a VISA expression ('?' is any one character, '*'
        /// repeats what stands before it), gives the count and the first name, and keeps the rest
        /// for viFindNext. desc stands for the caller's fixed buffer: as with a marshaled buffer,
        /// no more of a name than its capacity reaches the caller.
        /// </summary>
        public static int viFindRsrc(int sesn, string expr, out int vi, out int retCount, StringBuilder desc)
        {
            vi = 0;
            retCount = 0;
            lock (handleLock)
            {
                if (!resourceManagers.Contains(sesn))
                    return VI_ERROR_INV_OBJECT;
            }
            string pattern = "^" + string.Concat(expr.Select(c => c == '?' ? "." : c == '*' ? "*" : Regex.Escape(c.ToString()))) + "$";
            string setting = Environment.GetEnvironmentVariable("VISA_RESOURCES") ?? "";
            var found = new Queue<string>(setting.Split(';').Select(o => o.Trim())
                .Where(o => o.Length > 0 && Regex.IsMatch(o, pattern, RegexOptions.IgnoreCase)));
            retCount = found.Count;
            if (retCount == 0)
                return VI_ERROR_RSRC_NFOUND;
            Give(found.Dequeue(), desc);
            lock (handleLock)
            {
                vi = ++lastHandle;
                findLists.Add(vi, found);
            }
            return VI_SUCCESS;
        }

        public static int viFindNext(int vi, StringBuilder desc)
        {
            lock (handleLock)
            {
                if (!findLists.TryGetValue(vi, out Queue<string> found))
                    return VI_ERROR_INV_OBJECT;
                if (found.Count == 0)
                    return VI_ERROR_RSRC_NFOUND;
                Give(found.Dequeue(), desc);
            }
            return VI_SUCCESS;
        }

        public static int viSetAttribute(int vi, int attrName, int attrValue)
        {
            Session session = Find(vi);
            if (session == null)
                return VI_ERROR_INV_OBJECT;
            if (attrName == VI_ATTR_TMO_VALUE)
                session.Timeout = attrValue;
            else if (attrName == VI_ATTR_TERMCHAR_EN)
                session.TermCharEnabled = attrValue != 0;
            else
                return VI_ERROR_NSUP_ATTR;
            return VI_SUCCESS;
        }

        public static int viGetAttribute(int vi, int attrName, StringBuilder attrValue)
        {
            Session session = Find(vi);
            if (session == null)
                return VI_ERROR_INV_OBJECT;
            if (attrName != VI_ATTR_RSRC_CLASS)
                return VI_ERROR_NSUP_ATTR;
            attrValue.Clear().Append("SOCKET");
            return VI_SUCCESS;
        }

        static void Give(string name, StringBuilder desc)
        {
            desc.Clear().Append(name, 0, Math.Min(name.Length, desc.Capacity));
        }

        static Session Find(int vi)
        {
            lock (handleLock)
            {
                sessions.TryGetValue(vi, out Session session);
                return session;
            }
        }
    }
}
