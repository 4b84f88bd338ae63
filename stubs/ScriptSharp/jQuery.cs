// Stand-in for Script#'s jQueryApi over the AngleSharp page of System.Html.Document: inline styles live in the
// style attribute, data per element, and the one Ajax call that FileBlobBase makes, answered before it returns.
extern alias bcl;
using System;
using System.Collections;
using System.Html;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using AngleSharp.Dom;
using Document = System.Html.Document;
using Element = System.Html.Element;

namespace jQueryApi
{
    public delegate void AjaxRequestCallback(object data, string textStatus, object request);
    public delegate void AjaxErrorCallback(object request, string textStatus, Exception error);

    public sealed class jQueryAjaxOptions
    {
        public string Url;
        public AjaxRequestCallback Success;
        public AjaxErrorCallback Error;
    }

    public static class jQuery
    {
        public static jQueryObject FromHtml(string html)
        {
            IElement holder = Document.Page.CreateElement("div");
            holder.InnerHtml = html ?? "";
            IElement[] made = holder.Children.ToArray();
            foreach (IElement e in made) e.Remove();
            return new jQueryObject(made);
        }

        public static jQueryObject FromElement(Element e) { return new jQueryObject(e.Dom); }

        public static jQueryObject Select(string selector, jQueryObject context) { return context.Find(selector); }

        // a GET of options.Url, relative to the page's address
        public static void Ajax(jQueryAjaxOptions options)
        {
            string text = null;
            Exception error = null;
            try
            {
                using var http = new HttpClient();
                HttpResponseMessage r = http.GetAsync(new Uri(new Uri(Document.Address), options.Url)).GetAwaiter().GetResult();
                text = r.EnsureSuccessStatusCode().Content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
            catch (Exception e) { error = e; }
            if (error == null) options.Success(text, "success", null);
            else options.Error(null, "error", error);
        }
    }

    public class jQueryObject
    {
        private static readonly ConditionalWeakTable<IElement, Dictionary> Store = new();
        private IElement[] _items = [];

        protected jQueryObject() { }
        internal jQueryObject(params IElement[] items) { _items = items; }

        public int Length { get { return _items.Length; } }
        public Element this[int index] { get { return index < _items.Length ? Element.Of(_items[index]) : null; } }

        public jQueryObject Find(string selector)
        {
            return new jQueryObject(_items.SelectMany(e => e.QuerySelectorAll(selector)).Distinct().ToArray());
        }

        // a null value changes nothing, an empty one removes the property
        public jQueryObject CSS(string name, string value)
        {
            foreach (IElement e in _items)
            {
                if (value == null) continue;
                var styles = Styles(e);
                if (value == "") styles.Remove(name); else styles[name] = value;
                e.SetAttribute("style", string.Join("; ", styles.Select(s => s.Key + ": " + s.Value)));
            }
            return this;
        }

        public jQueryObject CSS(object map)
        {
            foreach (var e in Scripting.Entries(map)) CSS(e.Key, e.Value == null ? null : Scripting.Text(e.Value));
            return this;
        }

        // the inline value; font-size inherited and resolved to px
        public string GetCSS(string name)
        {
            // jQuery's css getter reads the computed style, stylesheets included. Here only the
            // style attribute counts, apart from font-size, where rem is taken relative to the
            // parent.
            if (_items.Length == 0) return null;
            return name == "font-size" ? FontSize(_items[0]) + "px" : Style(_items[0], name);
        }

        /// <summary>
        /// Only an inline size counts, in px or as a percentage of the offset parent's. Without one
        /// the result is 0, while jQuery measures the laid-out box.
        /// </summary>
        public double GetWidth() { return Size("width"); }
        public double GetHeight() { return Size("height"); }

        public jQueryObject OffsetParent()
        {
            IElement e = _items[0].ParentElement;
            while (e != null && e != e.Owner.Body && !new[] { "relative", "absolute", "fixed" }.Contains(Style(e, "position"))) e = e.ParentElement;
            return new jQueryObject(e ?? _items[0].Owner.Body);
        }

        public jQueryObject Data(string key, object value)
        {
            foreach (IElement e in _items) Store.GetOrCreateValue(e)[key] = value;
            return this;
        }

        /// <summary>
        /// Only values stored by Data are read, whereas jQuery also falls back to data-*
        /// attributes.
        /// </summary>
        public object GetDataValue(string key)
        {
            return _items.Length > 0 && Store.TryGetValue(_items[0], out Dictionary d) ? d[key] : null;
        }

        public jQueryObject RemoveData(string key)
        {
            foreach (IElement e in _items) Scripting.Delete(Store.GetOrCreateValue(e), key);
            return this;
        }

        public jQueryObject Remove()
        {
            foreach (IElement e in _items) e.Remove();
            return this;
        }

        /// <summary>
        /// Null is passed on to SetAttribute, where jQuery's attr would remove the attribute.
        /// </summary>
        public jQueryObject Attribute(string name, string value)
        {
            foreach (IElement e in _items) e.SetAttribute(name, value);
            return this;
        }

        public jQueryObject Attribute(Dictionary map)
        {
            foreach (var e in Scripting.Entries(map)) Attribute(e.Key, Scripting.Text(e.Value));
            return this;
        }

        public jQueryObject AddClass(string names)
        {
            foreach (IElement e in _items) e.ClassList.Add(names.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            return this;
        }

        /// <summary>
        /// Only the first target receives the elements, and an empty target throws; jQuery inserts
        /// into each target, cloning for all but the last.
        /// </summary>
        public jQueryObject PrependTo(jQueryObject target) { target._items[0].Prepend(_items); return this; }
        public jQueryObject AppendTo(jQueryObject target) { target._items[0].Append(_items); return this; }
        public jQueryObject InsertAfter(jQueryObject target) { target._items[0].After(_items); return this; }
        public jQueryObject InsertBefore(jQueryObject target) { target._items[0].Before(_items); return this; }

        /// <summary>
        /// Show only clears the inline display, whereas jQuery can also restore the display value
        /// in place before Hide.
        /// </summary>
        public jQueryObject Show() { return CSS("display", ""); }
        public jQueryObject Hide() { return CSS("display", "none"); }

        public T Plugin<T>() where T : jQueryObject, new()
        {
            return new T { _items = _items };
        }

        private double Size(string name)
        {
            string v = Style(_items[0], name) ?? "";
            double n = Number.ParseDouble(v);
            if (double.IsNaN(n)) return 0;
            if (!v.EndsWith('%')) return n;
            jQueryObject p = OffsetParent();
            return n / 100 * (name == "width" ? p.GetWidth() : p.GetHeight());
        }

        private static double FontSize(IElement e)
        {
            double inherited = e.ParentElement != null ? FontSize(e.ParentElement) : 16;
            string own = Style(e, "font-size");
            double n = Number.ParseDouble(own);
            if (double.IsNaN(n)) return inherited;
            return own.EndsWith("em") ? n * inherited : own.EndsWith('%') ? n * inherited / 100 : own.EndsWith("pt") ? n * 4 / 3 : n;
        }

        private static string Style(IElement e, string name)
        {
            return Styles(e).TryGetValue(name, out string v) ? v : null;
        }

        private static bcl::System.Collections.Generic.OrderedDictionary<string, string> Styles(IElement e)
        {
            var styles = new bcl::System.Collections.Generic.OrderedDictionary<string, string>();
            foreach (string decl in (e.GetAttribute("style") ?? "").Split(';'))
            {
                int colon = decl.IndexOf(':');
                if (colon > 0) styles[decl.Substring(0, colon).Trim()] = decl.Substring(colon + 1).Trim();
            }
            return styles;
        }
    }
}
