/*
 * Tells MapCss, for each minion type, which inner element to style, whether that element's corners
 * should be rounded to fit inside the border, and whether the css and the size go on it instead of
 * on the outer element.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Html;

using jQueryApi;

using Nsb.Classes;
using Awaiter;

namespace Minions.Classes {
public partial class Minion {

/// <summary>
/// Types missing from this map make MapCss style only the outer element.
/// </summary>
public static readonly Dictionary<string,MinionShowConfig> CssMap = new Dictionary (
			"Button", new {
				inner = "button",
				rounding = false,
				css = true,
				doubleclick = true
			},
			"TextBox", new {
				inner = "input[type=text]",
				rounding = true,
				css = true,
				doubleclick = true
			},
			"TextArea", new {
				inner = "textarea",
				rounding = true,
				css = true,
				doubleclick = true
			},
			"TextItem", new {
				inner = DotMinionContentClassName,
				rounding = true,
				css = false,
				doubleclick = true
			},
			"DropImage", new {
				inner = "img",
				rounding = true,
				css = false,
				doubleclick = false
			}
	);


}
}
