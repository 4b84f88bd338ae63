/*
 * Serializable data types that describe a minion. MinionData records one element's position, size,
 * CSS, HTML and flags, and nests child MinionData records in its string-keyed minions map, forming
 * a tree. Pos, Dimension, MinionActions, Scale and MinionShowConfig are plain field holders used
 * alongside it.
 */
namespace Minions.Classes
{
    using jQueryApi;
    using Nsb.Classes;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Html;
    using System.Runtime.CompilerServices;
    using System.Serialization;

    [Serializable]
    public sealed class MinionData
    {
        /// <summary>
        /// Each instance gets its own new css, dim and pos objects, so instances never share them.
        /// </summary>
        public Dictionary css = new Dictionary();
        public Dimension dim = new Dimension();
        public string clusterId;
        public bool autosize;
        public bool embedded;
        public bool floated;
        public string groupId;
        public bool hasFont;
        public bool hasHeight;
        public string listType;
        public bool noCover;
        public double absoluteParentHeight;
        public double absoluteParentWidth;
        public bool relative;
        public double scale;
        public string selecTo;
        public double tilt;
        public Pos pos = new Pos();
        public string classNames = "";
        /// <summary>
        /// Taken from Formulas.NewId each time an instance is created.
        /// </summary>
        public string id = Formulas.NewId;
        public string build;
        public string html;
        public string iclass;
        public string iid;
        public string load;
        /// <summary>
        /// actions, attributes, minions, help and data all start null and must be created or
        /// checked before use.
        /// </summary>
        public MinionActions actions;
        public Dictionary attributes;
        public Dictionary<string, MinionData> minions;
        public string parentId;
        public Dictionary<string, string> help;
        public int cornerRadius;
        public string type;
        public Dictionary<string, object> data;
    }

    [Serializable]
    public sealed class MinionActions
    {
        public string paste;
        public string place;
    }

    [Serializable]
    public sealed class Pos
    {
        public double Left;
        public double Top;

        /// <summary>
        /// Copies Top and Left into a new Pos, so changing the copy leaves p unchanged; p must be
        /// non-null.
        /// </summary>
        public static Pos Clone(Pos p)
        {
            Pos p2 = new Pos();
            p2.Top = p.Top;
            p2.Left = p.Left;
            return p2;
        }
    }

    [Serializable]
    public sealed class Dimension
    {
        public double height;
        public double width;
    }

    [Serializable]
    public sealed class Scale
    {
        public double Height;
        public double Left;
        public double Top;
        public double Width;
    }

    [Serializable]
    public sealed class MinionShowConfig
    {
        public bool css;
        public bool doubleclick;
        public string inner;
        public bool rounding;
    }
}
