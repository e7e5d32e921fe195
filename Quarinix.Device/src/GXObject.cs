using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Quarinix.Device
{
    internal enum GXEventType
    {
        Added,
        Removed,
        Updated,
        Clear,
        Error,
        Progress
    }

    /// <summary>
    /// A part of the device model: it knows its parent and raises its own events of a kind.
    /// </summary>
    internal interface IGXNode
    {
        object ParentNode
        {
            get;
            set;
        }

        void Raise(GXEventType type, object sender, EventArgs e);
    }

    /// <summary>
    /// Base of the named device objects (groups, devices, categories, tables and properties).
    /// They are components, so that the designer can name them.
    /// </summary>
    [Serializable]
    public abstract class GXObject : IComponent, IGXNode
    {
        [NonSerialized]
        ISite m_Site;
        internal object m_Parent;
        internal string m_Name;

        [field: NonSerialized]
        public event EventHandler Disposed;

        /// <summary>
        /// Name of the object. A new name is notified to the views.
        /// </summary>
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
                Notify(GXEventType.Updated, this, NameChanged());
            }
        }

        [Browsable(false)]
        public ISite Site
        {
            get
            {
                return m_Site;
            }
            set
            {
                m_Site = value;
            }
        }

        public virtual void Dispose()
        {
            if (m_Site != null && m_Site.Container != null)
            {
                m_Site.Container.Remove(this);
            }
            if (Disposed != null)
            {
                Disposed(this, EventArgs.Empty);
            }
        }

        public override string ToString()
        {
            return m_Name;
        }

        /// <summary>
        /// The arguments that tell the views about a new name.
        /// </summary>
        internal abstract GXItemEventArgs NameChanged();

        internal virtual void Raise(GXEventType type, object sender, EventArgs e)
        {
        }

        object IGXNode.ParentNode
        {
            get
            {
                return m_Parent;
            }
            set
            {
                m_Parent = value;
            }
        }

        void IGXNode.Raise(GXEventType type, object sender, EventArgs e)
        {
            Raise(type, sender, e);
        }

        /// <summary>
        /// Raises the event on the node and on each of its parents, up to the device list.
        /// </summary>
        internal static void Notify(object node, GXEventType type, object sender, EventArgs e)
        {
            for (IGXNode it = node as IGXNode; it != null; it = it.ParentNode as IGXNode)
            {
                it.Raise(type, sender, e);
            }
        }

        internal void Notify(GXEventType type, object sender, EventArgs e)
        {
            Notify(this, type, sender, e);
        }

        /// <summary>
        /// The nearest parent of the given type, or null.
        /// </summary>
        internal static T FindParent<T>(object node) where T : class
        {
            for (IGXNode it = node as IGXNode; it != null; )
            {
                object parent = it.ParentNode;
                if (parent is T)
                {
                    return (T)parent;
                }
                it = parent as IGXNode;
            }
            return null;
        }
    }

    /// <summary>
    /// Collection of device objects. An owned collection makes itself the parent of what is
    /// added and tells the views; a collection without an owner is a plain list.
    /// </summary>
    [Serializable]
    public class GXCollection<T> : CollectionBase, IEnumerable<T>, IGXNode where T : class
    {
        internal object m_Parent;

        public GXCollection()
        {
        }

        internal GXCollection(object parent)
        {
            m_Parent = parent;
        }

        /// <summary>
        /// Owner of the collection.
        /// </summary>
        [Browsable(false)]
        public object Parent
        {
            get
            {
                return m_Parent;
            }
        }

        public T this[int index]
        {
            get
            {
                return (T)List[index];
            }
        }

        public int Add(T item)
        {
            return List.Add(item);
        }

        /// <summary>
        /// Removes the item; an item that is not in the collection is ignored.
        /// </summary>
        public void Remove(object item)
        {
            if (List.Contains(item))
            {
                List.Remove(item);
            }
        }

        public bool Contains(T item)
        {
            return List.Contains(item);
        }

        public int IndexOf(T item)
        {
            return List.IndexOf(item);
        }

        /// <summary>
        /// Finds an item by name. Returns null if there is none.
        /// </summary>
        public T Find(string name)
        {
            foreach (T it in List)
            {
                if (it.ToString() == name)
                {
                    return it;
                }
            }
            return null;
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            foreach (T it in List)
            {
                yield return it;
            }
        }

        protected override void OnInsertComplete(int index, object value)
        {
            if (m_Parent != null && value is IGXNode)
            {
                ((IGXNode)value).ParentNode = this;
            }
            GXObject.Notify(this, GXEventType.Added, value, new GXItemChangedEventArgs(value, index));
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            if (value is IGXNode && ((IGXNode)value).ParentNode == this)
            {
                ((IGXNode)value).ParentNode = null;
            }
            GXObject.Notify(this, GXEventType.Removed, value, new GXItemEventArgs(value));
        }

        protected override void OnClear()
        {
            GXObject.Notify(this, GXEventType.Clear, this, new GXItemEventArgs(this));
            foreach (object it in InnerList)
            {
                if (it is IGXNode && ((IGXNode)it).ParentNode == this)
                {
                    ((IGXNode)it).ParentNode = null;
                }
            }
        }

        internal virtual void Raise(GXEventType type, object sender, EventArgs e)
        {
        }

        object IGXNode.ParentNode
        {
            get
            {
                return m_Parent;
            }
            set
            {
                m_Parent = value;
            }
        }

        void IGXNode.Raise(GXEventType type, object sender, EventArgs e)
        {
            Raise(type, sender, e);
        }
    }
}
