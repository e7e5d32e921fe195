/*
 * Keeps the ordered selection of one design host. SetSelectedComponents works out a new list from
 * a copy of the current one according to the selection type. Change then swaps the new list in,
 * raising SelectionChanging before the swap and SelectionChanged after it, but only when members
 * or order differ. A component the host removes is dropped the same way, and the root component
 * takes its place if nothing else is left. The list is never edited in place, so
 * GetSelectedComponents and event handlers always see a complete state.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// The selected components of a designed dialog; the first one is the primary selection.
    /// A component removed from the host leaves the selection; when nothing is left selected, the
    /// root component (the dialog) is.
    /// </summary>
    public class SelectionService : ISelectionService
    {
        /// <summary>
        /// Index 0 is the primary selection. Change replaces this list rather than editing it.
        /// </summary>
        ArrayList m_Selected = new ArrayList();
        DesignerHost m_Host;

        public event EventHandler SelectionChanged, SelectionChanging;

        public SelectionService(DesignerHost host)
        {
            m_Host = host;
            host.ComponentRemoved += new ComponentEventHandler(OnComponentRemoved);
        }

        /// <summary>
        /// The design panel that shows the selection.
        /// </summary>
        public GXDesignPanel Designer
        {
            get;
            set;
        }

        public object PrimarySelection
        {
            get
            {
                return m_Selected.Count == 0 ? null : m_Selected[0];
            }
        }

        public int SelectionCount
        {
            get
            {
                return m_Selected.Count;
            }
        }

        public bool GetComponentSelected(object component)
        {
            return m_Selected.Contains(component);
        }

        public ICollection GetSelectedComponents()
        {
            // An array copy, so a caller may change the selection while looping over the result.
            return m_Selected.ToArray();
        }

        public void SetSelectedComponents(ICollection components)
        {
            SetSelectedComponents(components, SelectionTypes.Auto);
        }

        /// <summary>
        /// Replace, Add, Remove and Toggle do what they say. A click (the other types) toggles
        /// with Ctrl or Shift down, makes an already selected component primary, and otherwise
        /// replaces the selection.
        /// </summary>
        public void SetSelectedComponents(ICollection components, SelectionTypes selectionType)
        {
            ArrayList list = new ArrayList();
            if (components != null)
            {
                // A null collection gives an empty list. With Replace, that clears the selection.
                list.AddRange(components);
            }
            // Edits a copy, so m_Selected stays untouched until Change compares the two lists.
            ArrayList selected = new ArrayList(m_Selected);
            // Any type with none of these four flags is treated as a click and turned into one of
            // them below.
            if ((selectionType & (SelectionTypes.Replace | SelectionTypes.Add | SelectionTypes.Remove | SelectionTypes.Toggle)) == 0)
            {
                if ((Control.ModifierKeys & (Keys.Control | Keys.Shift)) != 0)
                {
                    selectionType = SelectionTypes.Toggle;
                }
                else if (list.Count != 0 && selected.Contains(list[0]))
                {
                    // Makes an already selected component primary without dropping the others.
                    // Example: with [A, B, C] selected, clicking C gives [C, A, B]; the list is
                    // cleared so the loop adds nothing.
                    selected.Remove(list[0]);
                    selected.Insert(0, list[0]);
                    list.Clear();
                    selectionType = SelectionTypes.Add;
                }
                else
                {
                    selectionType = SelectionTypes.Replace;
                }
            }
            if ((selectionType & SelectionTypes.Replace) != 0)
            {
                selected.Clear();
            }
            // Example: with [A, B] selected and Toggle on [B, C], B is removed and C appended,
            // giving [A, C]. A component listed twice under Toggle is added, then removed again.
            foreach (object it in list)
            {
                bool has = selected.Contains(it);
                if (has && (selectionType & (SelectionTypes.Remove | SelectionTypes.Toggle)) != 0)
                {
                    selected.Remove(it);
                }
                else if (!has && (selectionType & SelectionTypes.Remove) == 0)
                {
                    // New components are appended, so the primary stays the same unless it is
                    // removed or the selection is replaced.
                    selected.Add(it);
                }
            }
            Change(selected);
        }

        void Change(ArrayList selected)
        {
            // Equal length with the same objects at each index (reference comparison) means no
            // change and no events. A change of order alone, such as a new primary, still raises
            // them.
            if (selected.Count == m_Selected.Count)
            {
                int pos = 0;
                while (pos != selected.Count && selected[pos] == m_Selected[pos])
                {
                    ++pos;
                }
                if (pos == selected.Count)
                {
                    return;
                }
            }
            if (SelectionChanging != null)
            {
                SelectionChanging(this, EventArgs.Empty);
            }
            m_Selected = selected;
            if (SelectionChanged != null)
            {
                SelectionChanged(this, EventArgs.Empty);
            }
        }

        void OnComponentRemoved(object sender, ComponentEventArgs e)
        {
            if (m_Selected.Contains(e.Component))
            {
                ArrayList selected = new ArrayList(m_Selected);
                selected.Remove(e.Component);
                // Removing the last selected component selects the root instead, when the host has
                // one.
                if (selected.Count == 0 && m_Host.RootComponent != null)
                {
                    selected.Add(m_Host.RootComponent);
                }
                Change(selected);
            }
        }
    }
}
