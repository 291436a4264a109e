/*
 * Opens a TcpClient on a thread-pool task that, once connected, keeps reading frames on the same
 * task until the link fails or is closed. Each frame is CPacket.HEADERSIZE header bytes, whose
 * first two give the body length, followed by that body. The worker puts packets and NETWORK_EVENT
 * values into one locked queue, and Update drains it on the main thread into the two callbacks, in
 * arrival order. Sending writes straight to the stream from the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;
using ClientNet;
using UnityEngine;

namespace NetWork
{
    /// <summary>
    /// The TCP socket of CNetworkManager. Frames are CPackets (2-byte size that leaves out the size
    /// field, then the protocol id and body). Connects and reads on a worker; status changes and
    /// messages reach the callbacks on the main thread, in Update.
    /// </summary>
    public class ClientNetUnityService : MonoBehaviour
    {
        public delegate void StatusChangedHandler(NETWORK_EVENT status);
        public delegate void MessageHandler(CPacket msg);

        public StatusChangedHandler appcallback_on_status_changed;
        public MessageHandler appcallback_on_message;

        private TcpClient client = null;
        private NetworkStream stream = null;
        /// <summary>
        /// Holds both CPackets and boxed NETWORK_EVENT values; every access locks on the queue
        /// itself.
        /// </summary>
        private readonly Queue<object> received = new Queue<object>();

        /// <summary>Starts connecting; false when a link is already open or being opened.</summary>
        public bool connect(string host, int port)
        {
            // client stays set from here until Drop clears it, so connect returns false both while
            // connecting and while connected.
            if (client != null)
                return false;
            // A port after the last colon overrides the argument: "name:9000" connects to host
            // "name" on port 9000. A suffix that isn't a number leaves the string whole.
            int colon = host.LastIndexOf(':');
            if (colon > 0 && int.TryParse(host.Substring(colon + 1), out int hostPort))
            {
                port = hostPort;
                host = host.Substring(0, colon);
            }
            // The local c lets the task and Drop tell their own client apart from any later one.
            TcpClient c = client = new TcpClient();
            Task.Run(async () =>
            {
                try
                {
                    await c.ConnectAsync(host, port);
                    // stream is set only after the connect succeeds; send before then writes
                    // nothing.
                    stream = c.GetStream();
                }
                catch (Exception)
                {
                    Drop(c, NETWORK_EVENT.connected_fail);
                    return;
                }
                // Queued before the read loop starts, so Update reports connected ahead of any
                // packet.
                Enqueue(NETWORK_EVENT.connected);
                Read(c);
            });
            return true;
        }

        private void Read(TcpClient c)
        {
            try
            {
                NetworkStream s = c.GetStream();
                byte[] head = new byte[CPacket.HEADERSIZE];
                while (true)
                {
                    s.ReadExactly(head, 0, head.Length);
                    // The first two header bytes are read as a UInt16 in machine byte order; a
                    // size of 10 makes a buffer of 10 plus HEADERSIZE bytes, with the header
                    // copied to its front.
                    byte[] buffer = new byte[BitConverter.ToUInt16(head, 0) + CPacket.HEADERSIZE];
                    Buffer.BlockCopy(head, 0, buffer, 0, head.Length);
                    s.ReadExactly(buffer, head.Length, buffer.Length - head.Length);
                    Enqueue(new CPacket(buffer));
                }
            }
            catch (Exception) { }
            // Any exception, including the one raised when disconnect closes the client, ends here
            // with a disconnected event.
            Drop(c, NETWORK_EVENT.disconnected);
        }

        private void Drop(TcpClient c, NETWORK_EVENT ev)
        {
            c.Close();
            lock (received)
            {
                // Fields are cleared only when they still belong to c, so dropping an old client
                // never clears a newer one; the event is queued either way.
                if (client == c) { client = null; stream = null; }
                received.Enqueue(ev);
            }
        }

        private void Enqueue(object o)
        {
            lock (received) received.Enqueue(o);
        }

        public void send(CPacket msg)
        {
            NetworkStream s = stream;
            msg.record_size();
            try
            {
                if (s != null)
                    s.Write(msg.buffer, 0, msg.position);
            }
            catch (Exception e) { Debug.LogError("ClientNetUnityService send: " + e.Message); }
            // The packet is disposed whether or not it was written, so callers must not reuse it
            // after send.
            msg.Dispose();
        }

        public void disconnect()
        {
            TcpClient c = client;
            if (c != null)
                c.Close();
        }

        void Update()
        {
            while (true)
            {
                object o;
                lock (received)
                {
                    // Callbacks run after the lock is released, so they can call send or connect
                    // without blocking the worker.
                    if (received.Count == 0)
                        return;
                    o = received.Dequeue();
                }
                if (o is CPacket)
                {
                    if (appcallback_on_message != null) appcallback_on_message((CPacket)o);
                }
                else if (appcallback_on_status_changed != null)
                    appcallback_on_status_changed((NETWORK_EVENT)o);
            }
        }

        void OnDestroy()
        {
            disconnect();
        }
    }
}
