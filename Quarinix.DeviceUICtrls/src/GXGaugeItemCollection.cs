using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// A coloured band of a gauge from Start to End, in the scaled units of the gauge.
    /// </summary>
    [Serializable]
    public class GXGaugeArc
    {
        double m_Start, m_End;
        Color m_Color = Color.Green;

        public override string ToString()
        {
            return "GXGaugeArc";
        }

        public double Start
        {
            get
            {
                return m_Start;
            }
            set
            {
                m_Start = value;
            }
        }

        public double End
        {
            get
            {
                return m_End;
            }
            set
            {
                m_End = value;
            }
        }

        public Color Color
        {
            get
            {
                return m_Color;
            }
            set
            {
                m_Color = value;
            }
        }
    }

    /// <summary>
    /// The bands of a gauge. Every change redraws the gauge that owns the collection.
    /// </summary>
    [Serializable]
    [Editor(typeof(GXCollectionEditor), typeof(UITypeEditor)), CollectionEmpty(true)]
    public class GXGaugeItemCollection : CollectionBase
    {
        [NonSerialized]
        GXGauge m_Owner;

        public GXGaugeItemCollection(GXGauge owner)
        {
            m_Owner = owner;
        }

        public GXGaugeArc this[int index]
        {
            get
            {
                return (GXGaugeArc)List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        public int Add(GXGaugeArc item)
        {
            return List.Add(item);
        }

        /// <summary>
        /// Takes the bands of the other collection; null leaves the collection empty.
        /// </summary>
        public void Copy(GXGaugeItemCollection col)
        {
            if (col == this)
            {
                return;
            }
            List.Clear();
            if (col != null)
            {
                foreach (GXGaugeArc it in col.InnerList)
                {
                    Add(it);
                }
            }
        }

        void Update()
        {
            if (m_Owner != null)
            {
                m_Owner.UpdateView();
            }
        }

        protected override void OnInsertComplete(int index, object value)
        {
            Update();
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            Update();
        }

        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            Update();
        }

        protected override void OnClearComplete()
        {
            Update();
        }
    }
}
