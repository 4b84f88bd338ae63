/*
 * Drives the reshaping operations on a 400x300 parent with a 100x60 child at 40,30. These are
 * fixed/relative conversion, resize, reproportion, rescale, normalize, fitting into a new parent,
 * clone and repaint. It also checks named actions and live data, with worked expected boxes read
 * through Box. Recorder is the class a DoAction name resolves to, and it keeps the last arguments
 * it received.
 */
using System;
using System.IO;
using System.Serialization;
using Minions.Classes;
using Xunit;

namespace Minions.Tests;

// a page's own class, named by a DoAction
public static class Recorder
{
    public static object[] Last;
    public static void Act(object a, object b) => Last = [a, b];
}

public class ReshapeTests
{
    /// <summary>
    /// Returns left, top, width and height from the data, the order every expected tuple below
    /// uses.
    /// </summary>
    static (double, double, double, double) Box(Minion m) => (m.Data.pos.Left, m.Data.pos.Top, m.Data.dim.width, m.Data.dim.height);

    [Fact]
    public void ConvertsBetweenFixedAndRelativeMetrics()
    {
        var p = Page.Tree(childScale: 2);
        var c = Minion.GetMinionById("c");
        // With a null parent, the top minion returns itself unchanged and stays fixed.
        Assert.Same(p, p.ConvertToRelativeMetrics(null));
        Assert.False(p.Data.relative);
        c.ConvertToRelativeMetrics(p);
        Assert.True(c.Data.relative);
        // The stored percentages are divided by scale 2. Left is 40/400 = 10% → 5 and top is
        // 30/300 = 10% → 5. Width is 100/400 = 25% → 12.5 and height is 60/300 = 20% → 10. The
        // painted CSS multiplies them back, giving left 10% and width 25%.
        Assert.Equal((5, 5, 12.5, 10), Box(c));
        Assert.Equal("2px", c.Data.css["padding"]);
        Assert.Equal(("10%", "25%"), (Page.Css(c, "left"), Page.Css(c, "width")));
        c.ConvertToFixedMetrics(p);
        // A second conversion must be a no-op, since the box is already fixed.
        c.ConvertToFixedMetrics(p);
        Assert.Equal((40, 30, 100, 60), Box(c));
        Assert.Equal("12px", c.Data.css["padding"]);
        Assert.Equal("40px", Page.Css(c, "left"));
    }

    [Fact]
    public void ResizesProportionsRescalesAndNormalizes()
    {
        var p = Page.Tree();
        var c = Minion.GetMinionById("c");
        p.ReSize(1 / 3d);
        // Every length is divided by 3 and rounded to two decimals, for example 400/3 = 133.33.
        // The child scales too, and padding stays 6px.
        Assert.Equal((3.33, 6.67, 133.33, 100), Box(p));
        Assert.Equal((13.33, 10, 33.33, 20), Box(c));
        Assert.Equal("6px", p.Data.css["padding"]);

        p = Page.Tree();
        c = Minion.GetMinionById("c");
        p.ReProportion(2, 0.5);
        // Horizontal values are doubled and vertical ones halved. The parent goes 10→20, 20→10,
        // 400→800, 300→150, and the child 40→80, 30→15, 100→200, 60→30. Both paddings halve.
        Assert.Equal((20, 10, 800, 150), Box(p));
        Assert.Equal((80, 15, 200, 30), Box(c));
        Assert.Equal(("3px", "6px"), (p.Data.css["padding"], c.Data.css["padding"]));

        p.ReScale(0.5);
        Assert.Equal((0.5, 0.5), (p.Fx, c.Fx));

        c = Page.Tree(relativeChild: true, childScale: 2).Children["c"];
        c.Normalize();
        // Normalizing folds scale 2 into the metrics and resets Fx to 1. The child becomes 40×2,
        // 30×2, 100×2, 60×2, and padding goes 12→24.
        Assert.Equal((1, 80, 60, 200, 120), (c.Fx, c.Data.pos.Left, c.Data.pos.Top, c.Data.dim.width, c.Data.dim.height));
        Assert.Equal("24px", c.Data.css["padding"]);
    }

    [Fact]
    public void FitsFixedMinionIntoNewParent()
    {
        var p = Page.Tree();
        var big = new Minion().SetHost(p.Element).SetData(Page.Data("""
            {"pos":{"Left":0,"Top":0},"dim":{"width":500,"height":200},"css":{"padding":"10px"},
             "minions":{"k":{"id":"k","pos":{"Left":50,"Top":20},"dim":{"width":100,"height":50}} } }
            """)).Paint();
        big.ResizeFixedMetrics(p);
        // The 500x200 box shrinks by 0.4 to 200x80, along with its padding (10→4) and child k. It
        // is centred in the 400x300 parent: (400−200)/2 = 100 and (300−80)/2 = 110.
        Assert.Equal((100, 110, 200, 80), Box(big));
        Assert.Equal("4px", big.Data.css["padding"]);
        Assert.Equal((20, 8, 40, 20), Box(big.Children["k"]));
        Assert.Equal("110px", Page.Css(big, "top"));

        var c = Minion.GetMinionById("c").ResizeFixedMetrics(p);
        // A 100x60 box keeps its size and is only centred: (400−100)/2 = 150 and (300−60)/2 = 120.
        Assert.Equal((150, 120, 100, 60), Box(c));
    }

    [Fact]
    public void ClonesAndRepaints()
    {
        var p = Page.Tree().SetDb("part", "row");
        var host = p.HostElement;
        var clone = p.Clone();
        Assert.NotSame(p.Data, clone.Data);
        Assert.Equal(Json.Stringify(p.LiveData), Json.Stringify(clone.Data));
        Assert.Equal(("part", "row"), (clone.PartitionKey, clone.RowKey));
        Assert.Same(host, clone.HostElement);
        Assert.Same(p.TheCanvas, clone.TheCanvas);

        // A second top minion in the host shows that the repainted tree becomes the host's first
        // child again.
        new Minion().SetHost(host).SetData(new MinionData()).Paint();
        var old = p.Element[0].Dom;
        // RePaintCanvas called from the child rebuilds the whole tree under a new top object and
        // detaches the old element.
        Minion.GetMinionById("c").RePaintCanvas(null);
        var repainted = Minion.GetMinionById("p");
        Assert.NotSame(p, repainted);
        Assert.Null(old.ParentElement);
        Assert.Same(repainted.Element[0].Dom, host[0].Dom.FirstElementChild);
        Assert.Equal("c", repainted.Element.Find(".Gig")[0].Dom.Id);
        Assert.Equal("40px", Page.Css(Minion.GetMinionById("c"), "left"));

        // a child's clone and repaint stay under the same top and parent (compared by reference:
        // printing a minion reads its PartitionKey)
        var child = Minion.GetMinionById("c");
        Assert.True(child.Clone().TopMinion == repainted);
        child.RePaint(null);
        var c = Minion.GetMinionById("c");
        Assert.True(c.Parent == repainted && repainted.Children["c"] == c);
    }

    [Fact]
    public void DoesNamedActionsAndReportsBadOnes()
    {
        var m = Page.Tree();
        // Surrounding spaces are trimmed before the class and method are resolved.
        m.DoAction(" Recorder.Act ", 1, "x");
        Assert.Equal([1, "x"], Recorder.Last);
        var log = new StringWriter();
        var stderr = Console.Error;
        Console.SetError(log);
        // An unknown class is reported on Console.Error rather than thrown. The error stream is
        // restored in finally even if DoAction throws.
        try { m.DoAction("Nobody.Act", 1, 2); }
        finally { Console.SetError(stderr); }
        Assert.Contains("Do action error: Nobody.Act", log.ToString());
    }

    [Fact]
    public void LiveDataScalesAndAbsoluteParent()
    {
        var p = Page.Tree(relativeChild: true);
        var c = p.Children["c"];
        var live = p.LiveData;
        // LiveData shares the child's data object rather than holding a copy.
        Assert.Same(c.Data, live.minions["c"]);
        Assert.Equal((400, 300), (c.Data.absoluteParentWidth, c.Data.absoluteParentHeight));
        Assert.Same(p, c.AbsoluteParent());
        // A top minion is its own absolute parent.
        Assert.Same(p, p.AbsoluteParent());
        Assert.Equal(0.75, p.Scale, 6);
        Assert.Equal(1, c.Scale, 6);
    }
}
