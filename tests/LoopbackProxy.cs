using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// An HTTP proxy on the loopback address that answers the game's web addresses from a table, so no
/// request of a test leaves this machine. Every HttpClient (the engine's WWW) goes through it.
/// Unknown addresses answer 404; tunnels (https) are refused, or held unanswered while Hang is set.
/// </summary>
public sealed class LoopbackProxy
{
    public static readonly LoopbackProxy Instance = new LoopbackProxy();

    public readonly ConcurrentDictionary<string, byte[]> Pages = new ConcurrentDictionary<string, byte[]>();
    public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
    public volatile bool Hang;

    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

    LoopbackProxy()
    {
        listener.Start();
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        Task.Run(Serve);
    }

    /// <summary>Forgets the pages and requests of an earlier test.</summary>
    public static LoopbackProxy Fresh()
    {
        Instance.Pages.Clear();
        Instance.Requests.Clear();
        Instance.Hang = false;
        return Instance;
    }

    public void Page(string url, string text) => Pages[url] = Encoding.UTF8.GetBytes(text);

    async Task Serve()
    {
        while (true)
        {
            TcpClient client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => Answer(client));
        }
    }

    async Task Answer(TcpClient client)
    {
        using (client)
        {
            NetworkStream stream = client.GetStream();
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string[] request = ((await reader.ReadLineAsync()) ?? string.Empty).Split(' ');
            while (!string.IsNullOrEmpty(await reader.ReadLineAsync()))
            {
            }
            if (request.Length < 2)
            {
                return;
            }
            Requests.Enqueue(request[0] + " " + request[1]);
            if (Hang && (request[0] == "CONNECT" || !Pages.ContainsKey(request[1])))
            {
                await Task.Delay(TimeSpan.FromSeconds(30));
                return;
            }
            byte[] body;
            string status = request[0] == "CONNECT" ? "403 Forbidden" : Pages.TryGetValue(request[1], out body) ? "200 OK" : "404 Not Found";
            body = status == "200 OK" ? Pages[request[1]] : Array.Empty<byte>();
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
            await stream.WriteAsync(head);
            await stream.WriteAsync(body);
        }
    }
}
