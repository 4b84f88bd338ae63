// Stand-in for the app's blob storage server: on 127.0.0.1 at the port given, GET /blob/{partitionKey}/{rowKey}
// answers the string kept in the file {folder}/{partitionKey}/{rowKey}, or 404 where there is none.
// Run: dotnet run --project stubs/BlobStore -- <folder> <port>
using System.Net;

namespace BlobStore;

public sealed class BlobServer : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly string _folder;

    public BlobServer(string folder, int port)
    {
        _folder = folder;
        _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        _listener.Start();
        _ = Serve();
    }

    private async Task Serve()
    {
        while (true)
        {
            HttpListenerContext c;
            try { c = await _listener.GetContextAsync(); }
            catch (Exception) { return; }
            string[] parts = c.Request.Url!.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            string file = parts.Length == 3 && parts[0] == "blob" ? Path.Combine(_folder, parts[1], parts[2]) : "";
            if (File.Exists(file)) await c.Response.OutputStream.WriteAsync(await File.ReadAllBytesAsync(file));
            else c.Response.StatusCode = 404;
            c.Response.Close();
        }
    }

    public void Dispose() { _listener.Close(); }

    public static void Main(string[] args)
    {
        using var server = new BlobServer(args[0], int.Parse(args[1]));
        Console.WriteLine($"Serving the blobs of {args[0]} on http://127.0.0.1:{args[1]}/blob/");
        Thread.Sleep(Timeout.Infinite);
    }
}
