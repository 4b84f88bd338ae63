/*
 * Wraps a jQuery element and a MinionData record into a nestable page item that builds its DOM
 * from the data, positions itself, and creates and paints its child minions. InjectIntoPage parses
 * Data.html, appends the element to the host, paints metrics and tilt, then builds each entry of
 * Data.minions as a child hosted in this element. Paint also registers the minion by Id in the
 * static AllMinions. Metrics are either fixed pixels or relative units scaled by Fx (Data.scale);
 * the conversion and resize methods rewrite pos, dim and css and then repaint. The top minion of a
 * tree holds the shared editing flag, canvas and storage keys, and LiveData rebuilds the data tree
 * from the live children for cloning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Html;
using System.Runtime.CompilerServices;

using Nsb.Classes;

using jQueryApi;
using Minions.ImageRotate;
using Awaiter;
using Serialization = System.Serialization;

namespace Minions.Classes
{
    [IgnoreNamespace]
    public partial class Minion: Actor
    {
		/// <summary>
		/// Extra factor used with the width when css lengths are converted between fixed and
		/// relative metrics; both conversions apply it, so a round trip cancels it out.
		/// </summary>
		const double Mfx = 3;
		#region Utilty
        [AlternateSignature]
        public extern Minion PaintMetrics();
        /// <summary>
        /// In relative mode, position and size are multiplied by Fx and written with "%": Top 10
        /// with Fx 2 becomes "20%". Passing true paints only this minion; children are painted with
        /// no flag, so the whole subtree below is repainted.
        /// </summary>
        public Minion PaintMetrics(bool noChildren) {
			string unit = Data.relative ? "%" : "px";
			double T = Data.pos.Top, L = Data.pos.Left, width = Data.dim.width, height = Data.dim.height, f;
			if (Data.relative) {
				f = Fx;
				T *= f;
            	L *= f;
            	width *= f;
            	height *= f;
            }
            Element.CSS(new { position = "absolute", top = T + unit, left = L + unit, width = width + unit });
			// Height is written only when hasHeight is set; otherwise the content decides the
			// height.
			if (Data.hasHeight) Element.CSS(new { height = height + unit });
            MapCss(Data, Element, Data.css);
            if (!noChildren) foreach (KeyValuePair<string,Minion> ps in Children) ps.Value.PaintMetrics();
            return this;
        }
        /// <summary>
        /// Types that are not in CssMap, or whose inner selector finds nothing, get the adjusted
        /// css on the outer element. For a mapped type with rounding, the inner radius is the outer
        /// radius minus the border width, never below 0: radius 8 with border 3 gives 5px. When the
        /// css flag is set, the css goes to the inner element, which is sized to the outer dim
        /// minus the padding and both borders. For example, width 100 with 10 of horizontal padding
        /// and a border of 2 gives 86.
        /// </summary>
        public void MapCss(MinionData gd, jQueryObject el, Dictionary css) {
			double f = Fx;
        	css = OnTheFlyCss(css, el);
            MinionShowConfig w = CssMap[gd.type];
            if (w == null) {
                el.CSS(css);
                LimitBorderWidth();
                return;
            }
            jQueryObject ip = el.Find(w.inner);
            if (ip.Length>0) {
                double bw = Css.BorderWidth(gd.css);
                if (w.rounding) {
                    // A missing border-radius counts as 0.
                    double brad = Number.ParseDouble((gd.css["border-radius"] ?? 0).ToString());
                    int dec = (int) Math.Max(brad - bw, 0);
                    string bstr = Data.relative ?
                        (dec*f).ToString() + "em" :
                        dec.ToString() + "px";
                    ip.CSS(new Dictionary(
                            "-moz-border-radius",      bstr,
                            "-webkit-border-radius",   bstr,
                            "border-radius",           bstr
                    ));
                }
                if (w.css) {
                    double pw = Css.PaddingHorz(gd.css) + bw * 2,
                        ph = Css.PaddingVert(gd.css) + bw * 2;
                    ip.CSS(css);
                    // Units is "%" or "px", as set by the Data setter.
                    ip.CSS(new { width = gd.dim.width - pw+Units, height = gd.dim.height - ph+Units });
                } else {
                    el.CSS(css);
                }
            } else {
                el.CSS(css);
            }
            // Runs on every path, after the css has been applied.
            LimitBorderWidth();
        }
        /// <summary>
        /// Builds a new dictionary; orgCss is not changed. In relative mode, padding, margin,
        /// radius and border-width values are converted to px and then to em scaled by Fx: "4px"
        /// with Fx 0.5 gives "2em". Fixed mode copies the values as they are.
        /// </summary>
        protected Dictionary OnTheFlyCss(Dictionary orgCss, jQueryObject el) {
            double f = Fx;
        	var css = new Dictionary();
            foreach (KeyValuePair<string,string> dc in orgCss) {
                if (Data.relative) {
                    // Anchored at the start, so padding-left, margin-top and the like all match.
                    if (((RegularExpression)Script.Literal("/^(padding|margin)/")).Test(dc.Key))
                        css[dc.Key] = Px(dc.Value)*f + "em";
                    else if (dc.Key.IndexOf("-radius") != -1)
                        css[dc.Key] = Px(dc.Value)*f + "em";
					else if (dc.Key == "border-width") {
						double bw = Px(dc.Value)*f;
						css[dc.Key] = bw + "em";
						}
                    else css[dc.Key] = dc.Value;
                } else css[dc.Key] = dc.Value;
            }
            
            if (Data.relative) {
				// Base font size follows the width: width 50 with Fx 2 gives "1em".
				css["font-size"] = f * Data.dim.width / 100d + "em";
				if (Data.hasFont) {
					// When hasFont is set, orgCss must contain font-size; Px converts pt or em
					// values to px before they are applied to the content element inside Element.
					double fs = Px((string)orgCss["font-size"]);
					string ffs = (fs*0.29) + "em";
					jQuery.Select(DotMinionContentClassName,Element).CSS("font-size", ffs);
				}
            } else {
                // Fixed mode uses width/30 px: a width of 300 gives 10px.
                double dpx = Px(Data.dim.width/10/3);
                css["font-size"] = dpx + "px";
				if (Data.hasFont) {
					double fs = Px((string)orgCss["font-size"]);
					jQuery.Select(DotMinionContentClassName,Element).CSS("font-size", fs+"px");
				}
            }
            return css;
        }

        /// <summary>
        /// Reads the computed border width and raises anything below 0.51 to 1px, so a border
        /// scaled to a fraction of a pixel still shows. It only acts when the data css sets a
        /// border-width.
        /// </summary>
        private void LimitBorderWidth() {
            if (Data.css["border-width"] != null) {
                double bw = System.Number.ParseDouble(Element.GetCSS("border-width"));
                if (bw < 0.51) {
                    Element.CSS("border-width", "1px");
                }
            }
        }
        /// <summary>
        /// Does nothing if the minion is already relative or has no parent. Position and size are
        /// divided by the offset parent's size and by Fx/100: Left 50 in a 200px parent with Fx 1
        /// gives 50/200/0.01 = 25. The css is rescaled first, because the ratio needs the pixel
        /// width before it is overwritten.
        /// </summary>
        public Minion ConvertToRelativeMetrics(Minion parent) {
			if (Data.relative || parent == null) return this;
            double f = Fx / 100.0;
            Data.relative = true;
            Data.css = ReSizeCss(Data.css, 1d/(f*Data.dim.width*Mfx));
            Data.pos.Top = Data.pos.Top/Element.OffsetParent().GetHeight()/f;
            Data.pos.Left = Data.pos.Left/Element.OffsetParent().GetWidth()/f;
            Data.dim.width = Data.dim.width/Element.OffsetParent().GetWidth()/f;
            Data.dim.height = Data.dim.height/Element.OffsetParent().GetHeight()/f;
            PaintMetrics();
            return this;
        }
        /// <summary>
        /// The inverse of ConvertToRelativeMetrics: Left 25 in a 200px parent with Fx 1 gives 50.
        /// Here the css is rescaled after the width is back in pixels, so the factor is the
        /// reciprocal of the one the forward conversion used.
        /// </summary>
        public Minion ConvertToFixedMetrics(Minion parent) {
			if (!Data.relative || parent == null) return this;
            double f = Fx / 100.0;
            Data.relative = false;
            Data.pos.Top = Data.pos.Top * Element.OffsetParent().GetHeight() * f;
            Data.pos.Left = Data.pos.Left * Element.OffsetParent().GetWidth() * f;
            Data.dim.width = Data.dim.width * Element.OffsetParent().GetWidth() * f;
            Data.dim.height = Data.dim.height * Element.OffsetParent().GetHeight() * f;
            Data.css = ReSizeCss(Data.css, f*Data.dim.width*Mfx);
            PaintMetrics();
            return this;
        }
        /// <summary>
        /// Only keys containing padding, margin, border-width or border-radius are changed. Their
        /// value is converted to px, multiplied by ratio, rounded to two decimals and always
        /// written in px: "1em" at ratio 0.5 gives 10*0.5 = "5px". Other keys are copied unchanged
        /// into a new dictionary.
        /// </summary>
        public Dictionary ReSizeCss(Dictionary orgCss, double ratio) {
            var css = new Dictionary();
            foreach (KeyValuePair<string,string> kvp in orgCss) {
				if (((RegularExpression)Script.Literal("/(padding|margin|border-width|border-radius)/")).Test(kvp.Key)) {
					css[kvp.Key] = (int)Math.Round(Px(kvp.Value)*ratio*100)/100d + "px";
				}
				else
					css[kvp.Key] = kvp.Value;
				Inform.Debug("ReSizeCss ratioW = {0}, {1} = {2}", ratio, kvp.Key, css[kvp.Key]);
			}
					
            return css;
        }

		public void GetScales() {
			// Records the size of the nearest fixed-metric ancestor, or of this minion when it has
			// none.
			Data.absoluteParentWidth  = AbsoluteParent().Data.dim.width;
			Data.absoluteParentHeight = AbsoluteParent().Data.dim.height;
		}

        /// <summary>
        /// Multiplies Fx of this minion and its direct children only, rounded to two decimals;
        /// grandchildren keep their scale.
        /// </summary>
        public Minion ReScale(double ratio) {
            Fx = (int)Math.Round(Fx*ratio*100)/100d;
            foreach (KeyValuePair<string,Minion> ps in Children) {
                ps.Value.Fx = (int)Math.Round(ps.Value.Fx*ratio*100)/100d;
            }
            return this;
        }
        /// <summary>
        /// Scales the position and size of this minion and its direct children. Css is rescaled
        /// only when this minion is relative, and that same flag is checked for the children as
        /// well.
        /// </summary>
        public Minion ReSize(double ratio) {
            ReRatio(ratio, ratio);
            if (Data.relative) Data.css = ReSizeCss(Data.css, ratio);
            foreach (KeyValuePair<string,Minion> ps in Children) {
                ps.Value.ReRatio(ratio, ratio);
                if (Data.relative) ps.Value.Data.css = ReSizeCss(ps.Value.Data.css, ratio);
            }
            return this;
        }
        /// <summary>
        /// Width and height scale separately; css is rescaled by 1/ratioW only when this minion
        /// uses fixed metrics.
        /// </summary>
        public Minion ReProportion(double ratioW, double ratioH) {
            ReRatio(ratioW, ratioH);
            if (!Data.relative) Data.css = ReSizeCss(Data.css, 1.0d/ratioW);
            foreach (KeyValuePair<string,Minion> ps in Children) {
                ps.Value.ReRatio(ratioW, ratioH);
                if (!Data.relative) ps.Value.Data.css = ReSizeCss(ps.Value.Data.css, 1.0d/ratioW);
            }
            return this;
        }
        /// <summary>
        /// Each value is rounded to two decimals: a width of 33.333 at ratio 1.5 gives 49.9995,
        /// which is stored as 50.
        /// </summary>
        public void ReRatio(double ratioW, double ratioH) {
            Data.dim.width  = (int)Math.Round(Data.dim.width*ratioW*100)/100d;
            Data.dim.height = (int)Math.Round(Data.dim.height*ratioH*100)/100d;
            Data.pos.Top    = (int)Math.Round(Data.pos.Top*ratioH*100)/100d;
            Data.pos.Left   = (int)Math.Round(Data.pos.Left*ratioW*100)/100d;
        }
        

        /// <summary>
        /// Covers this minion and its direct children only.
        /// </summary>
        public Minion Normalize() {
			NormalizeMe();
            foreach (KeyValuePair<string,Minion> ps in Children)
                ps.Value.NormalizeMe();
            return this;
        }
        /// <summary>
        /// Moves the scale of a relative minion into its dimensions. With Fx 2 and width 40, ReSize
        /// gives width 80 and ReScale gives Fx 1, so width*Fx and the painted size stay the same.
        /// </summary>
        public Minion NormalizeMe() {
            if (Data.relative) {
				ReSize(Fx);
                ReScale(1/Fx);
            }
            return this;
        }
        //  WARNING: should only be called after having been added to the parent
        //  ie. after a Load
		//
		//	PROBLEM: because the Canvas does not shrink (the GigCanvas aka DropDiv) 
		//	all figures that are too big go outside the Canvas surface
		[AlternateSignature]
		public extern Minion ResizeFixedMetrics(Minion newParent);
        /// <summary>
        /// Returns unchanged when there is no new parent. A fixed minion that does not fit the
        /// parent's element with 20px to spare is shrunk so its longer side is half the parent, the
        /// other side scales with it, and it is centered. For example, a 500x100 minion in a
        /// 400x300 parent gives rat 0.4, size 200x40, Top 130 and Left 100. A minion that fits is
        /// only centered.
        /// </summary>
        public Minion ResizeFixedMetrics(Minion newParent, bool reverse) {
			double w, h, rat;
			if (newParent == null) return this;
			if (!Data.relative) {
            	w = newParent.Element.GetWidth();
            	h = newParent.Element.GetHeight();
            	if (Data.dim.width+20 > w || Data.dim.height+20 > h) {
            		if (Data.dim.width > Data.dim.height) {
            			rat = w/2/Data.dim.width;
            			// reverse inverts only the css factor; the dimensions always use rat.
            			Data.css = ReSizeCss(Data.css, reverse ? 1/rat : rat);
            			Data.dim.width = w/2;
            			Data.dim.height = Data.dim.height*rat;
            			Data.pos.Top =  (h-Data.dim.height)/2;
            			Data.pos.Left = w/4;
            		} else {
            			rat = h/2/Data.dim.height;
            			Data.css = ReSizeCss(Data.css, reverse ? 1/rat : rat);
            			Data.dim.height = h/2;
            			Data.dim.width = Data.dim.width*rat;
            			Data.pos.Top = h/4;
            			Data.pos.Left = (w-Data.dim.width)/2;
            		}
            		// Fixed-metric descendants shrink by the same ratio.
            		ResizeFixedChildMetrics(rat);
            	} else {
					Data.pos.Left = (w-Data.dim.width)/2;
					Data.pos.Top =  (h-Data.dim.height)/2;
				}
				PaintMetrics();
			} else {
				// For a relative minion, the ratio of its data width to its rendered width is
				// applied to its fixed-metric descendants.
				rat = Data.dim.width/Element.GetWidth();			
				ResizeFixedChildMetrics(rat);
				PaintMetrics();
			}
			return this;
			}
        
        /// <summary>
        /// Walks the whole subtree. Only fixed-metric descendants are rescaled, and each is painted
        /// without children because this recursion already reaches them.
        /// </summary>
        public void ResizeFixedChildMetrics(double ratio) {
			foreach (KeyValuePair<string,Minion> ps in Children) {
				if (!ps.Value.Data.relative) {
					ps.Value.ReRatio(ratio, ratio);
					ps.Value.PaintMetrics(true);
				}
				ps.Value.ResizeFixedChildMetrics(ratio);
			}
		}
        #endregion

        #region Properties
        private jQueryObject DefaultHtml {
            // A new element is built on every access.
            get { return jQuery.FromHtml("<div class='Gig'/>"); }
        }
		//	-> TopMinion
            public Minion TopMinion {
			get { return _topMinion; }
			protected set { _topMinion = value; }
        }
        	/// <summary>
        	/// Only the top minion stores the canvas; every other minion asks its top.
        	/// </summary>
        	public MiCanvas TheCanvas { get { return _topMinion == this ? _theCanvas : _topMinion.TheCanvas; } }
        private Minion _parent;
        public Minion Parent {
            get { return _parent; }
            set { _parent = value; }
        }
        //		DATA
        private MinionData _data;
		public MinionData Data {
		    get { return _data;  }
		    // Setting Data also sets Units; assigning null leaves Units as it was.
		    set { if ((_data = value) != null) Units = _data.relative ? "%" : "px";  }
		}
        /// <summary>
        /// Changes Data in place: its minions are replaced by the live child data, built
        /// recursively, and the parent scales are refreshed.
        /// </summary>
        public MinionData LiveData {
            get {
                Data.minions = LiveChildData;
				GetScales();
                return Data;
            }
        }
		private bool _editing;
		public bool Editing {
			// The flag is stored only on the top minion; reads and writes elsewhere are passed up
			// to it.
			get { return _topMinion == this ? _editing : TopMinion.Editing; }
			set { if (_topMinion == this) _editing = value; else _topMinion.Editing = value; }
		}
		
		private string _partitionKey;
		public string PartitionKey {
            get {
                try {
					// Falls back to the top minion's key and returns null if that lookup throws.
					return _partitionKey ?? _topMinion.PartitionKey;
				} catch { return null; }
			}
        }
		
		private string _rowKey;
		public string RowKey {
            get {
                try {
					return _rowKey ?? _topMinion.RowKey;
				} catch { return null; }
			}
        }
        /// <summary>
        /// Keyed by child Id, with each value taken from the child's LiveData.
        /// </summary>
        public Dictionary<string,MinionData> LiveChildData {
            get {
                var cd = new Dictionary<string,MinionData>();
                if (Children.Count > 0) {
                    foreach (KeyValuePair<string,Minion> kvp in Children)
                        cd[kvp.Key] = kvp.Value.LiveData;
                }
                return cd;
            }
        }
        
        private jQueryObject _hostElement;
        public jQueryObject HostElement {
			// A child is hosted in its parent's element; a parentless minion uses the host given
			// to SetHost, which is the body by default.
			get { return _parent != null ? _parent.Element : _hostElement; }
        }
        //	GigCanvas want to set the host element
        public Minion SetHost(jQueryObject el) { _hostElement = el; return this; }
		
		Minion _topMinion;
		MiCanvas _theCanvas;
//		
//										Member Variables
//
	public Dictionary<string,Minion> Children;
	public jQueryObject Content;
    public string Id;
    public string Units="px";
    protected bool Unsaved = false;
	//	-> TopMinion
	public static int Count { get { return AllMinions.Count; } }
	
	/// <summary>
	/// Registry keyed by Id: Paint adds to it and Destroy deletes from it.
	/// </summary>
	static Dictionary<string,Minion> AllMinions = new Dictionary<string,Minion>();
	public static Dictionary<string,Minion> All { get { return AllMinions; } }
	
	public const string MinionTypeKey = "gigType";
	public const string MinionTiltKey = "gigTilt";
	public const string MinionHasHeightKey = "gigHasHeight";
    public const string MinionClassName = "Gig";
    public const string DotMinionClassName = "."+MinionClassName;
    public const string MinionContentClassName = "GigC";
    public const string DotMinionContentClassName = "."+MinionContentClassName;
    /// <summary>
    /// The "g" flag makes Exec continue from lastIndex, which is why ParseContent resets it first.
    /// </summary>
    static readonly RegularExpression ExtractGigClassRx = new RegularExpression(@"<gigclass:\s*([\w.]+)\s*/>", "g");

	#endregion
	
	#region Construction
	/// <summary>
	/// Each new minion starts as its own top, with its own canvas, hosted in the document body.
	/// </summary>
	public Minion() {
		Children = new Dictionary();
		Element = DefaultHtml;
		Element.Data(MinionClassName, this);
        _topMinion = this;
        _theCanvas = new MiCanvas(new MiCanvasData());
		_hostElement = jQuery.FromElement(Document.Body);
	}

	#endregion
	
	#region Mapping
	/// <summary>
	/// Returns null for an unknown id; the debugger statement pauses only when dev tools are open.
	/// </summary>
	public static Minion GetMinionById(string id) {
		try {
			Minion gig = AllMinions[id];
			if (gig == null) {
				Script.Literal("debugger");
				return null;
				}
			return gig;
			} catch (Exception) {
				Script.Literal("debugger");
				return null;
			}
        }

    #endregion
    

	#region main GET/SET properties
	public static int Zindex = 100;
	public double Fx { get { return Data.scale; } set { Data.scale = value; } }
	public double Scale {
        get {
            // Ratio of the parent's font size to this minion's; without a parent, 10px is used. A
            // 10px parent and a 20px minion give 0.5.
            double ownPx = System.Number.ParseDouble(Element.GetCSS("font-size"));
            double parPx = System.Number.ParseDouble(Parent != null ? Parent.Element.GetCSS("font-size") : "10px");
            return parPx/ownPx;
        }
    }

	public virtual void LoadAw(Evo evo) {
	}
	
    /// <summary>
    /// Removes the element's data keys and the element itself, and unregisters the Id. It then
    /// removes this minion from its parent and rebuilds the parent's Data from LiveData, so the
    /// parent's minions no longer list it. Children are destroyed recursively before the references
    /// are cleared.
    /// </summary>
    public void Destroy() {
        Element.RemoveData(MinionClassName).RemoveData(MinionTypeKey).RemoveData(MinionTiltKey).
                RemoveData(MinionHasHeightKey).Remove();
        Type.DeleteField(AllMinions, Id);
        if (Parent != null) {
            Type.DeleteField(Parent.Children, Id);
            Parent.Data = Parent.LiveData;
            }
        foreach (KeyValuePair<string,Minion> gig in Children) gig.Value.Destroy();
        Children = null;
        Data = null;
        Content = null;
        _parent = null;
        _editing = false;
    }
    #endregion
    
	#region virtuals/overrides
    //  should be done and monitored at the top minion level
    protected virtual void Draggable() {
    }
	
	protected virtual void Droppable() {
	}
	
	/// <summary>
	/// Factory used by Clone and InjectIntoPage, so a subclass can create children of its own type.
	/// </summary>
	public virtual Minion NewMinion(Minion top) {
		return new Minion().SetTop(top);
	}

	#endregion
	
	#region utility
	
    /// <summary>
    /// Walks up while the metrics are relative and returns the first fixed-metric ancestor. If the
    /// chain ends with no fixed-metric ancestor, it returns this minion.
    /// </summary>
    public Minion AbsoluteParent() {
        Minion gd = this;
        while(gd != null && gd.Data.relative) gd = gd.Parent;
        return gd ?? this;
    }
    public void DoAction(string action, object arg1, object arg2) {
        try {
            // The trimmed action string is evaluated and must produce a function of two arguments;
            // any error is logged, not thrown.
            var fn = (Action<object,object>)Script.Eval(action.Trim());
            fn(arg1,arg2);
        } catch(Exception e) {
			Inform.Error("Do action error: {0}: {1}", action, e);
        }
    }
    //
    //  Sets embedded and float when they are NaN
    //
    static void FixGd(MinionData md) {

        // A missing css becomes an empty dictionary, and floated or embedded values that are not
        // set become false.
        md.css =  md.css ?? new Dictionary();

        md.floated = Script.IsValue(md.floated) && md.floated;
        md.embedded = Script.IsValue(md.embedded) && md.embedded;
        }
    /// <summary>
    /// If the text contains a "&lt;gigclass: Name/&gt;" marker, that class is constructed through
    /// eval and its Content() is used; an error becomes a div showing the error text. Otherwise the
    /// text is parsed as HTML.
    /// </summary>
    public static jQueryObject ParseContent(string txt) {
        // The shared global regex keeps lastIndex between calls, so it is reset before each Exec.
        Script.Literal("{0}.lastIndex = 0", ExtractGigClassRx);
        var match = ExtractGigClassRx.Exec(txt);
        if (match != null && match.Length > 1) {
            try {
                return (jQueryObject)Script.Eval("new " + match[1] + "().Content()");
            } catch(Exception e) {
                string em = ""+e;
                return jQuery.FromHtml("<div>"+em+"</div>");
            }
        }
        else return jQuery.FromHtml(txt);
    }
    
    [AlternateSignature]
	public extern static string PxStr(double value);
    public static string PxStr(string value) {
        return Px(value)+"px";
    }
    [AlternateSignature]
	public extern static double Px(double value);
    /// <summary>
    /// pt is multiplied by 1.3333 and em by 10, so "12pt" gives 16. A numeric argument throws
    /// inside the try and falls through to plain parsing.
    /// </summary>
    public static double Px(string value) {
        try {
            if (value.IndexOf("pt") > 0) return System.Number.ParseDouble(value)*1.3333;
            if (value.IndexOf("em") > 0) return System.Number.ParseDouble(value)*10;
        } catch {}
        return System.Number.ParseDouble(value);
    }
    public static string PtStr(string value) {
        return Pt(value)+"pt";
    }
    /// <summary>
    /// Converts to points: px times 0.75 ("20px" gives 15), em times 7.5, and pt values stay as
    /// they are.
    /// </summary>
    public static double Pt(string value) {
        if (value.IndexOf("pt") > 0) {
            return System.Number.ParseDouble(value);
        } else if (value.IndexOf("em") > 0) {
            return System.Number.ParseDouble(value)*7.5;
        }else return System.Number.ParseDouble(value)*0.75;
    }
    
	[AlternateSignature]
	public extern static string EmStr(double value);
    public static string EmStr(string value) {
        return Em(value)+"em";
    }
	[AlternateSignature]
	public extern static double Em(double value);
    /// <summary>
    /// Converts to em: pt times 0.13333 and px times 0.1, so "20px" gives 2.
    /// </summary>
    public static double Em(string value) {
        try {
            if (value.IndexOf("em") > 0) return System.Number.ParseDouble(value);
            if (value.IndexOf("pt") > 0) return System.Number.ParseDouble(value)*0.13333;
		} catch {}
		return System.Number.ParseDouble(value)*0.1;
    }


    #endregion
    
    #region Do
    /// <summary>
    /// Rebuilds the minion from its live data. A placeholder div inserted after the element keeps
    /// its DOM position. The original is destroyed, and the clone is added to the same parent,
    /// painted (which appends it to the host), moved before the placeholder, and then the
    /// placeholder is removed.
    /// </summary>
    public virtual void RePaint(Evo evo) {
        var c = Clone();
        c.Parent = Parent;
        var f = jQuery.FromHtml("<div/>").InsertAfter(Element);
        Destroy();
        c.AddTo(c.Parent).Paint();
        c.Element.InsertBefore(f);
        f.Remove();
    }
    public virtual void RePaintCanvas(Evo evo) {
        this.TopMinion.RePaint(evo);
    }
    public void Show(Evo evo) {
        Element.Show();
    }
    public void Hide(Evo evo) {
        Element.Hide();
    }
    #endregion
    
    #region Set
    /// <summary>
    /// Uses md.id when present; otherwise a new id is generated.
    /// </summary>
    public Minion SetData(MinionData md)    { Data = md; SetId( md.id ?? Nsb.Classes.Formulas.NewId);  return this; }
    //	-> TopMinion
    public Minion SetTop(Minion mm) {
        // Only valid on a parentless minion. Each child is then pointed at the same top,
        // recursively.
        System.Diagnostics.Debug.Assert(Parent == null, "Parent must be null");
        TopMinion = mm;
        foreach (KeyValuePair<string,Minion> ps in Children) ps.Value.SetTop(mm);
        return this;
    }
    
	public Minion BecomeCanvas(MiCanvas cv) {
        System.Diagnostics.Debug.Assert(Parent == null, "Parent must be null");
		// The minion becomes its own top and holds the given canvas.
		_theCanvas = cv;
		SetTop(this);
		return this;
	}
    public Minion SetDb(string partitionKey, string rowKey)  { _partitionKey = partitionKey; _rowKey = rowKey; return this; }

    //	Linking
    public Minion AddTo(Minion parent) {
        // An Id is required because it is the child's key; an existing child with the same Id is
        // replaced. Scales are captured only if they have not been set yet.
        System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(Id), "has Id");
        _parent = parent;
        if (parent != null) {
            parent.Children[Id] = this;
        }
        if (!Script.IsValue(Data.absoluteParentWidth)) GetScales();
        return this;
    }

    //	Clone
    public Minion Clone() {
        Minion ng = NewMinion(TopMinion);
        // The data is deep-copied through a JSON round trip, so the clone shares no data objects.
        // BecomeCanvas first makes the clone its own top; SetTop then keeps it as top only if the
        // source was a top, and otherwise points it at the source's top.
        ng.SetData((MinionData)Serialization.Json.Parse(Serialization.Json.Stringify(LiveData))).SetHost(HostElement).SetDb(_partitionKey, _rowKey).
            BecomeCanvas(TheCanvas).SetTop(TopMinion == this ? ng : TopMinion);
		ng._theCanvas = TheCanvas;
        return ng;
    }
    //  should be overridden by Top Minion => GigCanvas
    public Minion LoadFrom(string partitionKey, string rowKey) {
        return this;
    }
    /// <summary>
    /// Returns at once; the blob is fetched asynchronously, parsed as an array of MinionData, and
    /// only the first entry is set and painted. Both storage keys must resolve, from this minion or
    /// its top.
    /// </summary>
    public virtual Minion Load() {
        System.Diagnostics.Debug.Assert(PartitionKey != null && RowKey != null, "Minion.Load PartionKey & RowKey not null");
        new Await().AddAw(Nsb.Classes.FileBlobBase.RetrieveBlobStringAw, PartitionKey, RowKey).
            HandleDl("Blob Load Error", Await.RethrowAw).
            AddDx(aw => {
                string v = (string)aw.Result;
                var mda = (MinionData[])Serialization.Json.Parse(v);
                MinionData md = mda[0];
                SetData(md);
                Paint();
            }).Commit();
        return this;
    }
    public Minion SetId(string id) {
        // A null id keeps the current Id; the Id is then copied into Data and into the element's
        // id attribute, so both must exist.
        Id = id ?? Id;
        System.Diagnostics.Debug.Assert(Data != null, "Data != null");
        Data.id = Id;
        System.Diagnostics.Debug.Assert(Element != null, "Element != null");
        Element.Attribute("id", Id);
        return this;
    }
    [AlternateSignature]
    public extern Minion AppendTo(string sel);
    public Minion AppendTo(jQueryObject el) {
        Element.AppendTo(el);
        return this;
    }
    
	public Minion AddClass(string cls) {
        if (!String.IsNullOrEmpty(cls)) Element.AddClass(cls);
        return this;
    }
	public Minion AddAttr(Dictionary attr) {
        if (attr != null && attr.Count > 0) Element.Attribute(attr);
        return this;
    }
	public Minion AddType(string type) {
        if (!String.IsNullOrEmpty(type)) Element.Data(MinionTypeKey, type);
        return this;
    }
	public Minion FromHtml(string html) {
		// The content is prepended, so it comes before any child elements appended later.
		Content = jQuery.FromHtml(html).PrependTo(Element);
		return this;
	}
	public Minion FromElement(jQueryObject el) {
		Content = el;
		el.PrependTo(Element);
		return this;
	}
	public Minion AddTilt(double deg) {
        Element.Data(MinionTiltKey, deg);
		// The angle is stored in element data and on the DOM node before the rotate plugin is
		// applied.
		Type.SetField(Element[0], "tilt", deg);
		Element.Plugin<Minions.ImageRotate.IRot>().
			Rotate(new Dictionary("angle", deg));
		return this;
	}

	public Minion AddHasHeight(bool has) {
        Element.Data(MinionHasHeightKey, has);
        return this;
    }

    /// <summary>
    /// Builds the DOM first, then registers the minion in AllMinions under its Id.
    /// </summary>
    public Minion Paint() {
        InjectIntoPage();
        AllMinions[Id] = this;
        return this;
    }
    /// <summary>
    /// Throws if the host element is missing. Otherwise the parsed content, classes, attributes,
    /// type and height flag are applied to the element, and it is appended to the host.
    /// </summary>
    public Minion InjectIntoPage() {
        System.Diagnostics.Debug.Assert(Data != null, "Data != null");
        Element.Data(MinionClassName, this);
        SetId(Data.id);
        FixGd(Data);

        var host = HostElement;
        if (host.Length != 0) {
            var nw = ParseContent(Data.html);
            FromElement(nw).
                AddClass(Data.classNames).
                AddAttr(Data.attributes).
                AddType(Data.type).
                AddHasHeight(Data.hasHeight);
			jQueryObject cel = Element.Find(DotMinionContentClassName);
			if (cel.Length > 0) {
				// iid and iclass apply to the content element marked with the content class, when
				// one exists.
				if (!String.IsNullOrEmpty(Data.iid)) cel.Attribute("id", Data.iid);
				if (!String.IsNullOrEmpty(Data.iclass)) cel.AddClass(Data.iclass);
			}
            AppendTo(host);
            // Only this minion's metrics are painted here; each child paints its own metrics when
            // it is created below.
            PaintMetrics(true);
            AddTilt(Data.tilt);
            Draggable();
            Droppable();
            // Each child gets the same top, is attached here so this element becomes its host, and
            // is painted recursively.
            if (Data.minions != null) 
                foreach(KeyValuePair<string,MinionData> kvp in Data.minions)
                	NewMinion(TopMinion).SetData(kvp.Value).AddTo(this).Paint();
        } else {
            throw new Exception(Nsb.Classes.Exceptions.Format("Missing Dom Element",
                Nsb.Classes.Exceptions.Fn(Script.Literal("arguments"))));
            }

        return this;
    }
    #endregion
    
	}
}
