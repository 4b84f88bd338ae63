/*
 * Checks that a minion tree stored as JSON under a folder loads into the page's stage when the
 * folder is served by a BlobServer on a loopback port. Each loaded minion is registered by id and
 * its element is nested under its parent's element. Loading a row that has no blob raises an
 * exception carrying the blob error and the 404 status.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using BlobStore;
using Minions.Classes;
using Xunit;

namespace Minions.Tests;

public class LoadTests
{
    [Fact]
    public void LoadsStoredTreeAndRethrowsMissingBlob()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(folder, "pages"));
        File.WriteAllText(Path.Combine(folder, "pages", "home"), """
            [{"id":"stored","html":"<b>hi</b>","pos":{"Left":5,"Top":6},"dim":{"width":300,"height":200},"scale":1,
              "minions":{"inner":{"id":"inner","pos":{"Left":1,"Top":2},"dim":{"width":30,"height":20},"scale":1} } }]
            """);
        // Binding to port 0 lets the OS pick a free port. The listener is stopped so the
        // BlobServer can take that port, which also becomes the page's address.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        using var store = new BlobServer(folder, port);
        var host = Page.Stage($"http://127.0.0.1:{port}/");

        // Partition "pages" and row "home" match the folder and file written above, so Load reads
        // that JSON.
        var m = new Minion().SetHost(host).SetDb("pages", "home").Load();
        Assert.Same(m, Minion.GetMinionById("stored"));
        Assert.Same(host[0].Dom, m.Element[0].Dom.ParentElement);
        Assert.Equal("<b>hi</b>", m.Content[0].Dom.OuterHtml);
        Assert.Same(m.Element[0].Dom, Minion.GetMinionById("inner").Element[0].Dom.ParentElement);

        // Row "none" has no file, so Load rethrows the failed fetch.
        var e = Assert.Throws<Exception>(() => new Minion().SetHost(host).SetDb("pages", "none").Load());
        Assert.Contains("Blob Load Error", e.Message);
        Assert.Contains("404", e.Message);
    }
}
