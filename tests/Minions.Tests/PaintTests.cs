/*
 * Exercises painting MinionData into the stage and checks the element's id, classes, attributes,
 * data values and CSS. Relative children get percentage metrics. The registry follows each paint
 * and destroy through GetMinionById, All and Count. Also covers hiding and showing, content
 * parsing with gigclass tags, removal from a canvas's data, and theme class links.
 */
using System;
using System.Html;
using System.Runtime.CompilerServices;
using jQueryApi;
using Minions.Classes;
using Nsb;
using Nsb.Classes;
using ThemeChain;
using Xunit;

namespace Minions.Tests;

// a page's own class, named in <gigclass: Widget/>
public class Widget
{
    /// <summary>
    /// A &lt;gigclass: Widget/&gt; tag in parsed content is replaced by the element this returns.
    /// </summary>
    public jQueryObject Content() => jQuery.FromHtml("<em>made</em>");
}

public class PaintTests
{
    [Fact]
    public void PaintsTreeIntoHost()
    {
        var host = Page.Stage();
        var m = new Minion().SetHost(host).SetData(Page.Data("""
            {"id":"btn","type":"Button","html":"<button>Go</button>","classNames":"big red","attributes":{"title":"hi"},
             "pos":{"Left":10,"Top":20},"dim":{"width":200,"height":100},"hasHeight":true,"tilt":5,"scale":1,
             "css":{"padding":"4px 6px","border-width":"2px"},
             "minions":{"txt":{"id":"txt","type":"TextItem","html":"<p class='GigC'>x</p>","relative":true,"scale":2,
               "pos":{"Left":10,"Top":5},"dim":{"width":25,"height":20},"css":{"border-radius":"6px","border-width":"0.2px"}} } }
            """)).Paint();
        var el = m.Element[0].Dom;
        Assert.Same(host[0].Dom, el.ParentElement);
        Assert.Equal("btn", el.Id);
        Assert.Equal("Gig big red", el.ClassName);
        Assert.Equal("hi", el.GetAttribute("title"));
        Assert.Equal(("Button", true, 5.0), (m.Element.GetDataValue("gigType"), m.Element.GetDataValue("gigHasHeight"), m.Element.GetDataValue("gigTilt")));
        Assert.Equal(("absolute", "20px", "10px", "200px", "100px"),
            (Page.Css(m, "position"), Page.Css(m, "top"), Page.Css(m, "left"), Page.Css(m, "width"), Page.Css(m, "height")));
        var inner = m.Element.Find("button");
        // The inner button gets the box minus padding and border. Width is 200 − (6+6) − (2+2) =
        // 184. Height is 100 − (4+4) − (2+2) = 88.
        Assert.Equal(("4px 6px", "184px", "88px"), (inner.GetCSS("padding"), inner.GetCSS("width"), inner.GetCSS("height")));

        var txt = Minion.GetMinionById("txt");
        Assert.Same(el, txt.Element[0].Dom.ParentElement);
        // Relative metrics are percentages times the child's scale of 2: left 10×2 = 20%, top 5×2
        // = 10%, width 25×2 = 50%. No height is set because hasHeight is absent.
        Assert.Equal(("20%", "10%", "50%", null), (Page.Css(txt, "left"), Page.Css(txt, "top"), Page.Css(txt, "width"), Page.Css(txt, "height")));
        Assert.Equal("10em", txt.Element.Find(".GigC").GetCSS("border-radius"));
        // The 0.2px border is expected to paint as 1px.
        Assert.Equal("1px", Page.Css(txt, "border-width"));
        Assert.Same(m, Minion.All["btn"]);

        var nowhere = jQuery.Select("#nowhere", host);
        // Selecting #nowhere matches no element, so Paint has no host to paint into and throws.
        var e = Assert.Throws<Exception>(() => new Minion().SetHost(nowhere).SetData(new MinionData()).Paint());
        Assert.Contains("Missing Dom Element", e.Message);
    }

    [Fact]
    public void HidesAndShows()
    {
        var m = Page.Tree();
        // Hide sets display to none; Show clears the inline value again rather than setting
        // another.
        m.Hide(null);
        Assert.Equal("none", Page.Css(m, "display"));
        m.Show(null);
        Assert.Null(Page.Css(m, "display"));
    }

    [Fact]
    public void DestroyRemovesElementRegistryEntryAndChildren()
    {
        var p = Page.Tree();
        var c = Minion.GetMinionById("c");
        int count = Minion.Count;
        // Destroying the child must clear four places: its DOM element, the registry, the parent's
        // Children map and the parent's data.minions.
        c.Destroy();
        Assert.Null(Document.Page.GetElementById("c"));
        Assert.Null(Minion.GetMinionById("c"));
        Assert.Null(p.Children["c"]);
        Assert.Equal(0, p.Data.minions.Count);
        Assert.Equal(count - 1, Minion.Count);

        // Destroying the parent also removes its child from the registry.
        Page.Tree().Destroy();
        Assert.Null(Document.Page.GetElementById("p"));
        Assert.Equal((null, null), (Minion.GetMinionById("p"), Minion.GetMinionById("c")));
    }

    [Fact]
    public void RegistryFollowsPaintsAndDestroys()
    {
        Page.Stage();
        int count = Minion.Count;
        // With no host set and empty data, the minion still paints and receives an id, which the
        // registry uses as its key.
        var m = new Minion().SetData(new MinionData()).Paint();
        Assert.Equal(count + 1, Minion.Count);
        Assert.Same(m, Minion.GetMinionById(m.Id));
        Assert.Same(m, Minion.All[m.Id]);
        Assert.Null(Minion.GetMinionById("unknown"));
        m.Destroy();
        Assert.Equal(count, Minion.Count);
    }

    [Fact]
    public void ParsesHtmlAndGigClasses()
    {
        Page.Stage();
        Assert.Equal(2, Minion.ParseContent("<b>a</b><i>b</i>").Length);
        Assert.Equal("<em>made</em>", Minion.ParseContent("<gigclass: Widget/>")[0].Dom.OuterHtml);
        // An unknown gigclass yields a DIV whose text names the missing class instead of throwing.
        var error = Minion.ParseContent("<gigclass: Missing/>")[0].Dom;
        Assert.Equal(("DIV", true), (error.TagName, error.TextContent.Contains("Missing")));
    }

    [Fact]
    public void CanvasDataAndRemoval()
    {
        // A null data argument still leaves a non-null CanvasData.
        Assert.NotNull(new MiCanvas(null).CanvasData);
        var data = new MiCanvasData { minion = Page.Tree().LiveData };
        var canvas = new MiCanvas(new MiCanvasData());
        Assert.Same(canvas, canvas.SetData(data));
        Assert.NotNull(data.minion.minions["c"]);
        // Removal goes through an Evo whose Value is the minion, and it deletes the entry from the
        // canvas data's minions map.
        canvas.RemFromCanvas(new Evo { Value = Minion.GetMinionById("c") });
        Assert.Null(data.minion.minions["c"]);
    }

    [Fact]
    public void ThemeMinionsLinksToThemeBase()
    {
        Assert.IsAssignableFrom<ThemeBase>(new ThemeMinions());
        Assert.Equal("Delete this slide for sure?", ThemeMinions.DeleteMsg);
        // The static constructor runs before StaticInheritClass is queried. After that,
        // ThemeMinions reports false, MiCanvas reports true, and an unknown name reports false.
        RuntimeHelpers.RunClassConstructor(typeof(ThemeMinions).TypeHandle);
        Assert.False(Helpers.StaticInheritClass("ThemeMinions", "ThemeBase"));
        Assert.True(Helpers.StaticInheritClass("MiCanvas", "ThemeBase"));
        Assert.False(Helpers.StaticInheritClass("NoSuchClass", "ThemeBase"));
    }
}
