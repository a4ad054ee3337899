// Stands in for the game's level server: a small static file server on the loopback address serving stubs/levels/ by host and path.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

public class LevelServer
{
    private readonly HttpListener listener = new HttpListener();
    private string root;

    /// <summary>
    /// Serves the files under folder at address (e.g. "http://127.0.0.1:8765"): a GET of
    /// /music-levels.example/api/e/list.css answers folder/music-levels.example/api/e/list.css, the
    /// query string ignored; a missing file answers 404.
    /// </summary>
    public static LevelServer Start(string folder, string address)
    {
        var server = new LevelServer();
        server.root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        server.listener.Prefixes.Add(address.TrimEnd('/') + "/");
        server.listener.Start();
        Task.Run(server.loop);
        return server;
    }

    public void Stop()
    {
        listener.Close();
    }

    private async Task loop()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            _ = Task.Run(() => serve(context));
        }
    }

    private void serve(HttpListenerContext context)
    {
        var response = context.Response;
        try
        {
            string path = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
            if (!path.StartsWith(root, StringComparison.Ordinal) || !File.Exists(path))
            {
                response.StatusCode = 404;
            }
            else
            {
                byte[] body = File.ReadAllBytes(path);
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
            response.Close();
        }
        catch (Exception)
        {
            response.Abort();
        }
    }
}
