// A plain stand-in for the game's server on 127.0.0.1:<port> (the one argument): each request to /<path> gets the stored
// reply replies/<path>.json, the same every time (nothing is kept between requests); /patch/GameBaseData.xml is the
// patch-version file replies/patch/GameBaseData.xml and /patch/<name> the folder StreamingAssets/<name> as the zip a
// plain bundle's WWW.bytes gives; /docs/<gid> is the table StreamingAssets/datatable/<gid>.txt. Anything else is 404.
// "{server}" in a reply stands for this server's own address (the notice addresses).
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;

string here = AppContext.BaseDirectory;
while (!File.Exists(Path.Combine(here, "GameServer.csproj")))
    here = Path.GetDirectoryName(here.TrimEnd('/'));
string replies = Path.Combine(here, "replies");
string assets = Path.GetFullPath(Path.Combine(here, "..", "..", "StreamingAssets"));

var listener = new HttpListener();
listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
listener.Start();
Console.WriteLine("GameServer: listening on http://127.0.0.1:" + args[0] + "/");
while (true)
{
    HttpListenerContext c = listener.GetContext();
    string path = Uri.UnescapeDataString(c.Request.Url.AbsolutePath).Trim('/');
    byte[] body = null;
    if (!path.Split('/').Any(s => s == ".." || s == ""))
    {
        string file = path == "patch/GameBaseData.xml" ? Path.Combine(replies, path)
            : path.StartsWith("docs/") ? Path.Combine(assets, "datatable", path.Substring(5) + ".txt") : Path.Combine(replies, path + ".json");
        string bundle = path.StartsWith("patch/") ? Path.Combine(assets, path.Substring(6)) : null;
        if (File.Exists(file))
            body = file.EndsWith(".json") ? Encoding.UTF8.GetBytes(File.ReadAllText(file).Replace("{server}", "http://127.0.0.1:" + args[0])) : File.ReadAllBytes(file);
        else if (bundle != null && Directory.Exists(bundle))
        {
            var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                foreach (string f in Directory.GetFiles(bundle).OrderBy(f => f, StringComparer.Ordinal))
                    using (Stream s = zip.CreateEntry(Path.GetFileName(f)).Open())
                        s.Write(File.ReadAllBytes(f));
            body = ms.ToArray();
        }
    }
    Console.WriteLine("GameServer: " + c.Request.HttpMethod + " /" + path + (body == null ? " 404" : ""));
    c.Response.StatusCode = body == null ? 404 : 200;
    if (body != null)
        c.Response.OutputStream.Write(body);
    c.Response.Close();
}
