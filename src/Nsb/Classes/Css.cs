/*
 * Reads pixel sizes from a CSS dictionary through Number.ParseDouble, so "4px" gives 4 and
 * anything unparsable gives 0; each padding side comes from its longhand or the shorthand.
 */
using System;
using System.Collections;

namespace Nsb.Classes
{
    public static class Css
    {
        public static double BorderWidth(Dictionary css) {
            return PxOf(css["border-width"]);
        }
        public static double PaddingHorz(Dictionary css) {
            return Padding(css, "left", 3) + Padding(css, "right", 1);
        }
        public static double PaddingVert(Dictionary css) {
            return Padding(css, "top", 0) + Padding(css, "bottom", 2);
        }
        //  a side's px from its longhand, else from the shorthand's values in the order top, right, bottom, left
        private static double Padding(Dictionary css, string side, int index) {
            if (css["padding-" + side] != null) return PxOf(css["padding-" + side]);
            if (css["padding"] == null) return 0;
            string[] values = css["padding"].ToString().Trim().Split(' ');
            // With fewer than four values the side is mapped the way CSS repeats them: for "4px
            // 8px", left (3) becomes 3 % 2 = 1, so 8px; for three values, left takes the right
            // value at 1.
            if (values.Length < 4) index = values.Length == 3 && index == 3 ? 1 : index % values.Length;
            return PxOf(values[index]);
        }
        private static double PxOf(object value) {
            double px = Number.ParseDouble("" + value);
            return Double.IsNaN(px) ? 0 : px;
        }
    }
}
