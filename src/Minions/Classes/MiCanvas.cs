/*
 * Holds the data record for a canvas and lets an element be removed from the children of that
 * record's root minion. The constructor replaces a null record with a new empty MiCanvasData and
 * then passes it through SetData, so the stored record starts non-null.
 */
namespace Minions.Classes
{
    using jQueryApi;
    using Nsb.Classes;
    using System;
    using System.Diagnostics;
    using System.Html;
    using System.Runtime.CompilerServices;
    using System.Serialization;
    [IgnoreNamespace]
    public class MiCanvas
    {
        private MiCanvasData _canvasData;

        public MiCanvas(MiCanvasData cd)
        {
            if (cd == null)
            {
                cd = new MiCanvasData();
            }
            this.SetData(cd);
        }

        public MiCanvasData CanvasData
        {
            get
            {
                return this._canvasData;
            }
            set
            {
                this._canvasData = value;
            }
        }

        /// <summary>
        /// Both the canvas data's minion and its minions map are dereferenced without a check, so
        /// both must already be set.
        /// </summary>
        public void RemFromCanvas(Evo evo)
        {
            Minion minion = (Minion) evo.Value;
            // Deletes the entry keyed by the element's id from the children of the canvas data's minion.
            Type.DeleteField(this._canvasData.minion.minions, minion.Id);
        }

        /// <summary>
        /// Returns the same instance so another call can be chained after it.
        /// </summary>
        public MiCanvas SetData(MiCanvasData data)
        {
            Debug.Assert(data != null, "canvas data not null");
            this._canvasData = data;
            return this;
        }
    }
}
