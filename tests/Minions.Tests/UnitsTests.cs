/*
 * Checks Minion's conversions between px, pt and em and Css's padding and border helpers. Expected
 * values imply 1pt ≈ 1.3333px and 1em = 10px: 12pt → 15.9996px, 1.5em → 15px, and 15pt → 19.9995px
 * → 1.99995em. An unparsable string gives NaN.
 */
using Minions.Classes;
using Nsb.Classes;
using Xunit;

namespace Minions.Tests;

public class UnitsTests
{
    [Fact]
    public void ConvertsPxPtAndEm()
    {
        Assert.Equal(12, Minion.Px("12px"));
        Assert.Equal(15.9996, Minion.Px("12pt"), 6);
        Assert.Equal(15, Minion.Px("1.5em"));
        Assert.Equal(33.5, Minion.Px(33.5));
        Assert.Equal("7px", Minion.PxStr(7));
        Assert.Equal("3.9999px", Minion.PxStr("3pt"));
        Assert.True(double.IsNaN(Minion.Px("wide")));
        Assert.Equal(12, Minion.Pt("12pt"));
        Assert.Equal(15, Minion.Pt("2em"));
        // At 0.75pt per px, 8px is 6pt.
        Assert.Equal("6pt", Minion.PtStr("8px"));
        Assert.Equal(2, Minion.Em("2em"));
        Assert.Equal(1.99995, Minion.Em("15pt"), 6);
        Assert.Equal(2, Minion.Em(20));
        Assert.Equal("2em", Minion.EmStr(20));
    }
}

public class CssTests
{
    [Fact]
    public void PaddingFromLonghandsAndShorthandAndBorderWidth()
    {
        static System.Collections.Dictionary css(params object[] pairs) => new(pairs);
        // Longhands win over the shorthand: 3 + 4 = 7, not 50 + 50.
        Assert.Equal(7, Css.PaddingHorz(css("padding-left", "3px", "padding-right", "4px", "padding", "50px")));
        Assert.Equal(8, Css.PaddingVert(css("padding", "4px")));
        // Two values put the first on top and bottom and the second on left and right, so
        // horizontal is 5+5 and vertical is 1+1.
        Assert.Equal(10, Css.PaddingHorz(css("padding", "1px 5px")));
        Assert.Equal(2, Css.PaddingVert(css("padding", "1px 5px")));
        // Three values are top 1, sides 5 and bottom 3, giving horizontal 10 and vertical 4.
        Assert.Equal(10, Css.PaddingHorz(css("padding", "1px 5px 3px")));
        Assert.Equal(4, Css.PaddingVert(css("padding", "1px 5px 3px")));
        // Four values run top, right, bottom, left: horizontal is 2+4 and vertical is 1+3.
        Assert.Equal(6, Css.PaddingHorz(css("padding", "1px 2px 3px 4px")));
        Assert.Equal(4, Css.PaddingVert(css("padding", "1px 2px 3px 4px")));
        Assert.Equal(0, Css.PaddingVert(css()));
        // BorderWidth ignores padding and returns the single border-width value, not doubled.
        Assert.Equal(0, Css.BorderWidth(css("padding", "2px")));
        Assert.Equal(3, Css.BorderWidth(css("border-width", "3px")));
    }
}
