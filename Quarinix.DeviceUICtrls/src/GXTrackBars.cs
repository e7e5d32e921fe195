/*
 * Holds the bands that a GXTrackBar paints behind its channel. Each GXTrackBarAreaItem carries a
 * value range, a colour and an optional image, and reports its property changes through GXSite.
 * The collection keeps every item's Parent set to its owner, and both the range checks and the
 * Select call after a change depend on that link. Parent is not serialized, so a deserialized item
 * has no parent until it is added or inserted into a collection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

namespace Quarinix.DeviceUICtrls
{
    [Serializable]
    public class GXTrackBarAreaItem
    {
        [NonSerialized, Browsable(false)]
        public GXTrackBar Parent;

        public override string ToString()
        {
            return "GXTrackBarAreaItem";
        }
        private bool m_StrechImage;
        public bool StrechImage
        {
            get
            {
                return m_StrechImage;
            }
            set
            {
                // The same pattern runs in every setter: a GXSite is created for the named
                // property, and the field is set, NotifyChange called and the owning track bar
                // selected only when IsChange reports a difference.
                GXSite tmp = new GXSite(this, "StrechImage", Parent);
                if (tmp.IsChange(m_StrechImage, value))
                {
                    m_StrechImage = value;
                    tmp.NotifyChange();
                    if (Parent != null)
                    {
                        Parent.Select();
                    }
                }
            }
        }

        private Color m_BackColor = Color.Transparent;
        public Color Color
        {
            get
            {
                return m_BackColor;
            }
            set
            {
                GXSite tmp = new GXSite(this, "Color", Parent);
                if (tmp.IsChange(m_BackColor, value))
                {
                    m_BackColor = value;
                    tmp.NotifyChange();
                    if (Parent != null)
                    {
                        Parent.Select();
                    }
                }
            }
        }
        private Image m_Image;
        [DefaultValue(null)]
        public Image Image
        {
            get
            {
                return m_Image;
            }
            set
            {
                GXSite tmp = new GXSite(this, "Image", Parent);
                if (tmp.IsChange(m_Image, value))
                {
                    m_Image = value;
                    tmp.NotifyChange();
                    if (Parent != null)
                    {
                        Parent.Select();
                    }
                }
            }
        }

        private int m_Min;
        public int Minimum
        {
            get
            {
                return m_Min;
            }
            set
            {                
                // With a parent, the value must lie within the parent's Minimum..Maximum as read
                // through GXTrackBar's getters, which is 0..10 when there is no GXProperty target.
                // An out-of-range value throws before anything changes, and without a parent any
                // value is accepted.
                if (Parent != null)
                {
                    if (Parent.Minimum > value || Parent.Maximum < value)
                    {
                        throw new Exception(string.Format("'{0}' is not a valid value for 'Minimum'. Value should be between 'Minimum' and 'Maximum' in GXTrackBar.", value));
                    }
                }
                GXSite tmp = new GXSite(this, "Minimum", Parent);
                if (tmp.IsChange(m_Min, value))
                {
                    m_Min = value;
                    tmp.NotifyChange();
                    if (Parent != null)
                    {
                        Parent.Select();
                    }
                }
            }
        }
        private int m_Max;
        public int Maximum
        {
            get
            {
                return m_Max;
            }
            set
            {
                // The same range check as for Minimum.
                if (Parent != null)
                {
                    if (Parent.Minimum > value || Parent.Maximum < value)
                    {
                        throw new Exception(string.Format("'{0}' is not a valid value for 'Maximum'. Value should be between 'Minimum' and 'Maximum' in GXTrackBar.", value));
                    }
                }
                GXSite tmp = new GXSite(this, "Maximum", Parent);
                if (tmp.IsChange(m_Max, value))
                {
                    m_Max = value;
                    tmp.NotifyChange();
                    if (Parent != null)
                    {
                        Parent.Select();
                    }
                }
            }
        }
    }

    [Serializable]
    [Editor(typeof(GXCollectionEditor), typeof(UITypeEditor)), CollectionEmpty(true)]
    public class GXTrackBarAreaItemCollection : System.Collections.CollectionBase
    {
        [NonSerialized, Browsable(false)]
        GXTrackBar Parent;
        public GXTrackBarAreaItemCollection(GXTrackBar owner)
        {
            Parent = owner;
        }

        public GXTrackBarAreaItem this[int index]
        {
            get { return (GXTrackBarAreaItem)List[index]; }
            set { List[index] = value; }
        }

        public void Add(GXTrackBarAreaItem item)
        {
            // Parent is set before List.Add, so OnInsert already sees the owner. Items added
            // through the IList interface get their owner in OnInsert instead.
            item.Parent = Parent;
            List.Add(item);
        }

        protected override void OnInsert(int index, object value)
        {
            GXTrackBarAreaItem it = (GXTrackBarAreaItem)value;
            // An item with both bounds at 0 counts as unset and takes the owner's full range, for
            // example 0..10 for a track bar without a GXProperty target.
            if (Parent != null && it.Maximum == 0 && it.Minimum == 0)
            {
                //Set default minimum and maximum values.
                it.Maximum = Parent.Maximum;
                it.Minimum = Parent.Minimum;
            }
            it.Parent = Parent;
            base.OnInsert(index, value);
        }

        /// <summary>
        /// Replaces the contents with the items of col, sharing the same item objects and pointing
        /// their Parent at this collection's owner. A null col leaves the collection empty. Passing
        /// the collection itself also leaves it empty, because it is cleared before it is read.
        /// </summary>
        public void Copy(GXTrackBarAreaItemCollection col)
        {
            List.Clear();
            if (col != null)
            {
                foreach (GXTrackBarAreaItem it in col.InnerList)
                {
                    Add(it);
                }
            }
        }
    }

}
