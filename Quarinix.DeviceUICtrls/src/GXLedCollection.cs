/*
 * Holds the ordered GXLedStateStage items of one GXLed and keeps each item's Parent set to that
 * owner. Every insert and clear turns the owner's Timer off, and every finished insert refreshes
 * the owner. With no owner, items get a null Parent and the Timer and refresh steps are skipped.
 */
using System;
using System.ComponentModel;
using System.Collections;
using Quarinix.Device;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// Summary description for GXLedCollection.
    /// </summary>
    [Serializable]
    [Editor(typeof(GXCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [CollectionEmpty(false)]
    public class GXLedCollection : System.Collections.CollectionBase
    {
        [NonSerialized, Browsable(false)]
        public GXLed Parent;

        public GXLedCollection()
        {
        }

        public GXLedCollection(GXLed owner)
        {
            Parent = owner;
        }

        public GXLedStateStage this[int index]
        {
            get
            {
                return (GXLedStateStage)(List[index]);
            }
            set
            {
                List[index] = value;
            }
        }

        public void Add(GXLedStateStage item)
        {
            // List.Add also calls OnInsert, which sets Parent again.
            item.Parent = Parent;
            List.Add(item);
        }

        protected override void OnInsert(int index, Object value)
        {
            if (Parent != null)
            {
                Parent.Timer.Enabled = false;
            }
            ((GXLedStateStage)value).Parent = Parent;
        }

        protected override void OnInsertComplete(int index, Object value)
        {
            if (Parent != null)
            {
                Parent.Refresh();
            }
        }

        /// <summary>
        /// Clears this list, which stops the owner's Timer through OnClear, then adds each item of
        /// col in its order. The item objects are shared, not copied, and each one is re-parented
        /// to this collection's owner.
        /// </summary>
        public void Copy(GXLedCollection col)
        {
            List.Clear();
            foreach (GXLedStateStage item in col.InnerList)
            {
                Add(item);
            }
        }

        protected override void OnClear()
        {
            if (Parent != null)
            {
                Parent.Timer.Enabled = false;
            }
        }
    }
}
