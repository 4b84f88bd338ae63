/*
 * Serializable settings record for a canvas, holding its root MinionData, whose minions map
 * MiCanvas deletes entries from.
 */
namespace Minions.Classes
{
    using Nsb.Classes;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Serialization;
    using ThemeChain;

    [Serializable]
    public sealed class MiCanvasData
    {
        public Dictionary css = new Dictionary();
        public string build;
        public string curate;
        public int embedGap;
        /// <summary>
        /// Starts at 5000; the other fields start at their type defaults, so minion starts null.
        /// </summary>
        public int interval = 5000;
        public bool hasBackground;
        public string load;
        public string loadCss;
        public MinionData minion;
        public int slide;
        public string style;
    }
}
