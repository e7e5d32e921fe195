using System;
using System.Collections;

namespace Quarinix.Device
{
    /// <summary>
    /// A problem found in a component or a device object: which property is wrong and why.
    /// </summary>
    public class GXTask
    {
        object m_Component;
        string m_PropertyName, m_Description;
        internal bool m_Used = true;

        public GXTask(object component, string propertyName, string description)
        {
            m_Component = component;
            m_PropertyName = propertyName;
            m_Description = description;
        }

        public object Component
        {
            get
            {
                return m_Component;
            }
        }

        public string PropertyName
        {
            get
            {
                return m_PropertyName;
            }
        }

        public string Description
        {
            get
            {
                return m_Description;
            }
        }
    }

    /// <summary>
    /// The task list. A validation marks the tasks it finds again, so that the tasks that were
    /// mended can be removed.
    /// </summary>
    public class GXTaskCollection : CollectionBase
    {
        /// <summary>
        /// Raised when tasks are added or removed.
        /// </summary>
        public event EventHandler OnChanged;

        public GXTask this[int index]
        {
            get
            {
                return (GXTask)List[index];
            }
        }

        /// <summary>
        /// Adds a task, or marks the same task found again.
        /// </summary>
        public void Add(GXTask task)
        {
            foreach (GXTask it in List)
            {
                if (it.Component == task.Component && it.PropertyName == task.PropertyName && it.Description == task.Description)
                {
                    it.m_Used = true;
                    return;
                }
            }
            List.Add(task);
        }

        /// <summary>
        /// Marks every task as not found again.
        /// </summary>
        public void ResetTasks()
        {
            foreach (GXTask it in List)
            {
                it.m_Used = false;
            }
        }

        /// <summary>
        /// Removes the tasks of the source: with onlyUnused, only those not found again since
        /// ResetTasks.
        /// </summary>
        public void RemoveUnusedTasks(object source, bool onlyUnused)
        {
            for (int pos = List.Count - 1; pos >= 0; --pos)
            {
                GXTask it = this[pos];
                if (it.Component == source && !(onlyUnused && it.m_Used))
                {
                    List.RemoveAt(pos);
                }
            }
        }

        protected override void OnInsertComplete(int index, object value)
        {
            if (OnChanged != null)
            {
                OnChanged(this, EventArgs.Empty);
            }
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            OnInsertComplete(index, value);
        }

        protected override void OnClearComplete()
        {
            OnInsertComplete(-1, null);
        }
    }
}
