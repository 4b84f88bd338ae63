using System.Html;
using System.Serialization;
using jQueryApi;
using Minions.Classes;
using Xunit;

// the page and the minion registry are shared: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Minions.Tests;

// the host's part: a page holding a positioned stage of known size
static class Page
{
    public static jQueryObject Stage(string address = "http://127.0.0.1/")
    {
        Document.Load("<body><div id='stage' style='position: relative; width: 800px; height: 600px'></div></body>", address);
        return jQuery.Select("#stage", jQuery.FromElement(Document.Body));
    }

    public static MinionData Data(string json) => (MinionData)Json.Parse(json);

    // a fixed 400x300 parent at 10,20 holding a child at 40,30 of 100x60
    public static Minion Tree(bool relativeChild = false, double childScale = 1) =>
        new Minion().SetHost(Stage()).SetData(Data($$"""
            {"id":"p","pos":{"Left":10,"Top":20},"dim":{"width":400,"height":300},"hasHeight":true,"scale":1,"css":{"padding":"6px"},
             "minions":{"c":{"id":"c","pos":{"Left":40,"Top":30},"dim":{"width":100,"height":60},"hasHeight":true,
               "relative":{{(relativeChild ? "true" : "false")}},"scale":{{childScale}},"css":{"padding":"12px"} } } }
            """)).Paint();

    public static string Css(Minion m, string name) => m.Element.GetCSS(name);
}
