// Stand-in for the game server: HTTP (requests, version reply, battle calculation assembly) and TCP (handshake, chat) on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using ClientNet;

/// <summary>
/// Decodes each request as the game encodes it (NetWorkObject.DecodePacket: the game's own
/// PacketCryptoServiceProvider and CLZF2) and answers `result` 0, the request's `protocol` and the
/// fields of replies/&lt;PacketCode name&gt;.json where that file exists, encoded the same way.
/// Usage: GameServer [--port 5080] [--tcp-port 50001] [--replies DIR] [--dll DIR]
/// A --replies folder holds only what differs: each reply takes the default folder's fields, then its own.
/// In reply files "{server}" stands for this server's HTTP address and "{host}" for its host; "{tcp_port}" (quoted) for its TCP port; "{now}" for the current time;
/// keys starting with "//" are comments. A request whose field holds a value also takes the fields of &lt;PacketCode&gt;.&lt;field&gt;-&lt;value&gt;.json.
/// </summary>
static class Program
{
    static int port = 5080, tcpPort = 50001;
    static readonly string defaults = Path.Combine(AppContext.BaseDirectory, "replies");
    static string replies = defaults;
    static string dlls = Path.Combine(AppContext.BaseDirectory, "dll");
    static readonly List<Stream> clients = new List<Stream>();

    static void Main(string[] args)
    {
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            else if (args[i] == "--tcp-port") tcpPort = int.Parse(args[i + 1]);
            else if (args[i] == "--replies") replies = Path.GetFullPath(args[i + 1]);
            else if (args[i] == "--dll") dlls = Path.GetFullPath(args[i + 1]);
        }
        if (!Directory.Exists(replies))
        {
            Console.Error.WriteLine("GameServer: no replies folder " + replies + " (give its path, e.g. stubs/GameServer/replies-new)");
            Environment.ExitCode = 1;
            return;
        }
        TcpListener tcp = new TcpListener(IPAddress.Loopback, tcpPort);
        tcp.Start();
        Task.Run(() => { while (true) { TcpClient c = tcp.AcceptTcpClient(); Task.Run(() => ServeTcp(c)); } });
        HttpListener http = new HttpListener();
        http.Prefixes.Add(ServerURL);
        http.Start();
        Console.WriteLine("GameServer: " + ServerURL + " tcp " + tcpPort + ", replies " + replies);
        while (true)
        {
            HttpListenerContext ctx = http.GetContext();
            Task.Run(() => ServeHttp(ctx));
        }
    }

    static string ServerURL { get { return "http://" + IPAddress.Loopback + ":" + port + "/"; } }

    static string ReadFile(string name, string dir = null)
    {
        string path = Path.Combine(dir ?? replies, name);
        if (dir == null && !File.Exists(path)) path = Path.Combine(defaults, name);
        return File.Exists(path) ? File.ReadAllText(path).Replace("{server}", ServerURL).Replace("{host}", IPAddress.Loopback.ToString()).Replace("\"{tcp_port}\"", tcpPort.ToString()).Replace("{now}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")) : null;
    }

    /// <summary>The reply JSON for a request: result 0, its protocol, then the reply file's fields.</summary>
    static string Reply(JsonObject request, PacketCode code, bool echo)
    {
        JsonObject reply = echo ? (JsonObject)request.DeepClone() : new JsonObject();
        reply["result"] = 0;
        reply["protocol"] = (int)code;
        // A request whose field holds a value (e.g. a paid refresh) also takes the fields of <PacketCode>.<field>-<value>.json.
        List<string> names = new List<string> { code + ".json" };
        foreach (KeyValuePair<string, JsonNode> field in request)
            if (field.Value is JsonValue && field.Key != "protocol")
                names.Add(code + "." + field.Key + "-" + field.Value.ToString() + ".json");
        foreach (string file in names.SelectMany(name => new[] { ReadFile(name, defaults), replies == defaults ? null : ReadFile(name, replies) }))
            if (file != null)
            foreach (KeyValuePair<string, JsonNode> field in JsonNode.Parse(file).AsObject())
                if (!field.Key.StartsWith("//"))
                    reply[field.Key] = field.Value == null ? null : field.Value.DeepClone();
        return reply.ToJsonString();
    }

    static void ServeHttp(HttpListenerContext ctx)
    {
        string path = ctx.Request.Url.AbsolutePath.Trim('/');
        string body = ctx.Request.QueryString["p"] ?? string.Empty;
        byte[] answer = null;
        try
        {
            if (path == "version")
                answer = Encoding.UTF8.GetBytes(ReadFile("version.json") ?? "{}");
            else if (path.StartsWith("dll/") && File.Exists(Path.Combine(dlls, Path.GetFileName(path))))
                answer = File.ReadAllBytes(Path.Combine(dlls, Path.GetFileName(path)));
            else if (path == "dump")
            {
                Console.WriteLine("dump: " + body);
                answer = new byte[0];
            }
            else if (body.Length > 0)
            {
                JsonObject request = JsonNode.Parse(NetWorkObject.DecodePacket(body)).AsObject();
                PacketCode code = (PacketCode)(int)request["protocol"];
                Console.WriteLine("http " + code + " " + request.ToJsonString());
                answer = Encoding.UTF8.GetBytes(NetWorkObject.EncodePacket(Reply(request, code, false)));
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("http " + path + ": " + e.Message);
        }
        ctx.Response.StatusCode = answer == null ? 404 : 200;
        if (answer != null)
            ctx.Response.OutputStream.Write(answer, 0, answer.Length);
        ctx.Response.Close();
    }

    static void Send(Stream s, PROTOCOL protocol, string text, int value = 0)
    {
        byte[] buffer = new byte[16 + (text == null ? 0 : Encoding.UTF8.GetByteCount(text))];
        CPacket msg = new CPacket(buffer);
        msg.set_protocol((short)protocol);
        if (text != null) msg.push(text);
        if (protocol == PROTOCOL.ChangeConnectAck) msg.push(value);
        msg.record_size();
        lock (s) s.Write(msg.buffer, 0, msg.position);
    }

    static void ServeTcp(TcpClient c)
    {
        NetworkStream s = c.GetStream();
        lock (clients) clients.Add(s);
        try
        {
            Send(s, PROTOCOL.BEGIN, null);
            byte[] head = new byte[CPacket.HEADERSIZE];
            while (true)
            {
                s.ReadExactly(head, 0, head.Length);
                byte[] buffer = new byte[BitConverter.ToUInt16(head, 0) + head.Length];
                Buffer.BlockCopy(head, 0, buffer, 0, head.Length);
                s.ReadExactly(buffer, head.Length, buffer.Length - head.Length);
                CPacket msg = new CPacket(buffer);
                if ((PROTOCOL)msg.pop_protocol_id() != PROTOCOL.PacketStringReq)
                    continue;
                JsonObject request = JsonNode.Parse(NetWorkObject.DecodePacket(msg.pop_string())).AsObject();
                PacketCode code = (PacketCode)(int)request["protocol"];
                Console.WriteLine("tcp " + code + " " + request.ToJsonString());
                bool chat = code.ToString().StartsWith("TCP_PROTOCOL_CHAT_");
                string reply = NetWorkObject.EncodePacket(Reply(request, code, chat));
                if (code == PacketCode.TCP_PROTOCOL_ACCOUNT_TOKEN)
                    Send(s, PROTOCOL.ChangeConnectAck, null, 1);
                if (chat)
                    lock (clients) foreach (Stream other in clients) try { Send(other, PROTOCOL.PacketStringAck, reply); } catch (Exception) { }
                else
                    Send(s, PROTOCOL.PacketStringAck, reply);
            }
        }
        catch (Exception) { }
        lock (clients) clients.Remove(s);
        c.Close();
    }
}
