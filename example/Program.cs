// The page's part: a host of known size, each MinionData of the JSON array in the file named painted into it,
// and the host's HTML printed.
using System.Html;
using System.Serialization;
using jQueryApi;
using Minions.Classes;

Document.Load("<body><div id='stage' style='position: relative; width: 800px; height: 600px'></div></body>", null);
jQueryObject host = jQuery.Select("#stage", jQuery.FromElement(Document.Body));
foreach (MinionData data in (MinionData[])Json.Parse(File.ReadAllText(args[0])))
    new Minion().SetHost(host).SetData(data).Paint();
Console.WriteLine(host[0].Dom.OuterHtml);
