// DiscordClient: a plain stand-in of the Discord desktop client (a host program this machine lacks), so that rich presence has something to talk to.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;

public class DiscordClient : IDisposable
{
    private readonly Socket _listener;
    private readonly string _path;
    private Socket _connection;

    // The activity of the last SET_ACTIVITY, as JSON.
    public string LastActivity { get; private set; }

    private DiscordClient(Socket listener, string path)
    {
        _listener = listener;
        _path = path;
        new Thread(Run) { IsBackground = true }.Start();
    }

    // Listens where DiscordRichPresence looks first; null if a Discord client already answers there.
    public static DiscordClient Start()
    {
        string dir = new[] { "XDG_RUNTIME_DIR", "TMPDIR", "TMP", "TEMP" }.Select(Environment.GetEnvironmentVariable)
            .FirstOrDefault(d => !string.IsNullOrEmpty(d)) ?? "/temp";
        string path = Path.Combine(dir, "discord-ipc-0");
        var endPoint = new UnixDomainSocketEndPoint(path);
        using (var probe = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified))
        {
            try
            {
                probe.Connect(endPoint);
                return null;
            }
            catch (SocketException)
            {
            }
        }
        Directory.CreateDirectory(dir);
        File.Delete(path);
        var listener = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
        listener.Bind(endPoint);
        listener.Listen(1);
        return new DiscordClient(listener, path);
    }

    private void Run()
    {
        try
        {
            while (true)
            {
                using (_connection = _listener.Accept())
                using (var stream = new NetworkStream(_connection))
                {
                    try
                    {
                        Serve(stream);
                    }
                    catch (Exception) // EOF or a broken frame: next connection
                    {
                    }
                }
            }
        }
        catch (Exception) // stopped
        {
        }
    }

    private void Serve(Stream stream)
    {
        var header = new byte[8];
        while (true)
        {
            stream.ReadExactly(header);
            int opcode = BinaryPrimitives.ReadInt32LittleEndian(header);
            var body = new byte[BinaryPrimitives.ReadInt32LittleEndian(header.AsSpan(4))];
            stream.ReadExactly(body);
            if (opcode == 2)
            {
                return;
            }
            if (opcode == 3)
            {
                Send(stream, 4, body);
                continue;
            }
            var message = JsonSerializer.Deserialize<JsonElement>(body);
            // Frames carrying any command other than SET_ACTIVITY get no reply here, while the
            // Discord client answers each command.
            if (opcode == 0)
            {
                var user = new { id = "100000000000000001", username = Environment.UserName, discriminator = "1234" };
                // The READY reply always names a fixed user id and discriminator, unlike the
                // Discord client, which reports the signed-in account.
                Send(stream, 1, new { cmd = "DISPATCH", evt = "READY", data = new { v = 1, config = new { cdn_host = "cdn.discordapp.com" }, user } });
            }
            else if (message.GetProperty("cmd").GetString() == "SET_ACTIVITY")
            {
                JsonElement activity = message.GetProperty("args").GetProperty("activity");
                LastActivity = JsonSerializer.Serialize(activity);
                Console.WriteLine("Discord client: presence " + LastActivity);
                Send(stream, 1, new { cmd = "SET_ACTIVITY", data = activity, nonce = message.GetProperty("nonce").GetString() });
            }
        }
    }

    private static void Send(Stream stream, int opcode, object payload)
    {
        byte[] body = payload as byte[] ?? JsonSerializer.SerializeToUtf8Bytes(payload);
        var frame = new byte[8 + body.Length];
        BinaryPrimitives.WriteInt32LittleEndian(frame, opcode);
        BinaryPrimitives.WriteInt32LittleEndian(frame.AsSpan(4), body.Length);
        body.CopyTo(frame, 8);
        stream.Write(frame);
    }

    public void Dispose()
    {
        _listener.Dispose();
        _connection?.Dispose();
        File.Delete(_path);
    }
}
