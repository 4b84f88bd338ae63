// Stand-in for Script#'s System.Html: an Element is an AngleSharp element of the page that the host loads.
using System.Runtime.CompilerServices;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;

namespace System.Html
{
    public sealed class Element
    {
        private static readonly ConditionalWeakTable<IElement, Element> Wrappers = new();
        public readonly IElement Dom;

        private Element(IElement dom) { Dom = dom; }

        internal static Element Of(IElement dom) { return Wrappers.GetValue(dom, d => new Element(d)); }
    }

    public static class Document
    {
        public static IDocument Page { get; private set; } = new HtmlParser().ParseDocument("");
        public static string Address { get; private set; }
        public static Element Body { get { return Element.Of(Page.Body); } }

        // the host's part: the page's HTML and the address it was loaded from
        public static IDocument Load(string html, string address)
        {
            Address = address;
            return Page = new HtmlParser().ParseDocument(html);
        }
    }
}
