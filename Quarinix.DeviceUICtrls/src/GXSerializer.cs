/*
 * Captures designer components and controls as type name, site name, handle-based ID, parent ID
 * and property values, and later rebuilds them either inside a design panel or under a plain
 * parent control. Capturing walks forms, their designer-host components and nested child controls,
 * making one GXSerializerItem per component. Rebuilding first turns every item into a
 * SerializerHelper in a list; UpdateComponent then places each one through AddComponent, which
 * adds missing parents first. It also restores dialog accept and cancel buttons and finishes
 * IGXComponent setup. Window handle values taken at capture time link children to parents in both
 * phases.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Collections;
using System.Reflection;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// Marked serializable together with GXSerializerItem, so the captured list and each item's
    /// property table are serialized as one object.
    /// </summary>
    [Serializable()]
    public  class GXSerializer
    {
        int m_Ver = 1;
        /// <summary>
        /// Flat list of GXSerializerItem in capture order; each item is added before its own
        /// captured children.
        /// </summary>
        ArrayList m_Components = new ArrayList();
        
        public GXSerializer()
        {
            m_Ver = 1;
        }

        /// <summary>
        /// Reserved for the future use.
        /// </summary>
        public int Version
        {
            get
            {
                return m_Ver;
            }
        }
           
        /// <summary>
        /// Serialize controls.
        /// </summary>
        /// <param name="items">Collection of the controls.</param>
        public GXSerializer(object[] items)
        {
            m_Components.Clear();
            // Only sited controls are captured, each followed by its sited descendants; every
            // element must be a Control, or the foreach cast throws InvalidCastException.
            foreach (Control it in items)
            {
                if (it.Site != null)
                {
                    m_Components.Add(new GXSerializerItem(it));
                    Serialize(it);
                }
            }
        }

        /// <summary>
        /// Serialize controls.
        /// </summary>
        /// <param name="item">Parent control.</param>
        public GXSerializer(Control item)
        {
            // Captures only the descendants of item, not item itself, so their parent IDs name a
            // control outside the list; on load they find no parent helper and are attached
            // straight to the given parent control.
            Serialize(item);
        }

        /// <summary>
        /// Serialize controls and child controls.
        /// </summary>
        /// <param name="item"></param>
        public void Serialize(Control item)
        {
            // An unsited child is skipped together with its whole subtree.
            foreach (Control it in item.Controls)
            {
                if (it.Site != null)
                {
                    m_Components.Add(new GXSerializerItem(it));
                    Serialize(it);
                }
            }
        }

        /// <summary>
        /// Serialize components.
        /// </summary>
        public void Serialize(object[] items)
        {
            // Clears earlier captures, so each call replaces the list instead of appending to it.
            m_Components.Clear();                
            // Forms are checked first; other items are sorted with IsSubclassOf, which excludes
            // Control and Component themselves, so bare instances of those two types are ignored.
            foreach (object it in items)
            {
                //If Dialog form is serialized.
                if (it is Form)
                {
                    Form form = (Form)it;
                    // The form's designer host supplies components that are not reachable through
                    // Controls, such as an ImageList.
                    DesignerHost host = (DesignerHost)form.Site.GetService(typeof(IDesignerHost));
                    ComponentCollection coll = host.Components;
                    //Add form.
                    m_Components.Add(new GXSerializerItem(form));
                    //Add non control components.
                    foreach (Component comp in coll)
                    {
                        // Controls are skipped here because the control tree below captures them
                        // with their nesting.
                        if (!(comp is Control))
                        {
                            m_Components.Add(new GXSerializerItem(comp));
                        }
                    }
                    //Add Controls
                    foreach (Control c in form.Controls)
                    {
                        m_Components.Add(new GXSerializerItem(c));
                        Serialize(c);
                    }
                }
                else if (it.GetType().IsSubclassOf(typeof(Control)))
                {
                    //Serialize GUI controls that are not dialog forms.
                    m_Components.Add(new GXSerializerItem((Control)it));
                    Serialize((Control)it);
                }
                else if (it.GetType().IsSubclassOf(typeof(Component)))
                {
                    //Serialize non control components.
                    m_Components.Add(new GXSerializerItem((Component)it));
                    
                }
            }            
        }

        /// <summary>
        /// Deserialize designer UI.
        /// </summary>
        /// <param name="panel">Panel where items are added.</param>
        /// <returns>Added controls.</returns>
        public ICollection Deserialize(
            GXDesignPanel panel, 
            Control parent, 
            object target,
            bool paste)
        {
            // Each item appends one SerializerHelper, or none when its type cannot be resolved or
            // its ID is already present.
            ArrayList list = new ArrayList();
            //Load selected components.
            foreach (GXSerializerItem it in m_Components)
            {
                it.Deserialize(panel, target, ref list);                
            }
            //Update components with target.
            return UpdateComponent(list, panel, parent, target, paste);
        }

        /// <summary>
        /// Deserialize designer UI.
        /// </summary>
        /// <param name="parent">Control where items are added.</param>
        /// <returns>Added controls.</returns>
        public ICollection Deserialize(
            Control parent,
            object target)
        {
            ArrayList list = new ArrayList();
            //Load selected components.
            foreach (GXSerializerItem it in m_Components)
            {
                // With no panel, items are created as plain instances, and IGXComponent objects
                // run BeforeLoad against target.
                it.Deserialize(null, target, ref list);
            }
            //Update components with target.
            return UpdateComponent(list, null, parent, target, false);
        }

        /// <summary>
        /// Linear search by capture-time handle. Zero, which marks a form's parent or a
        /// non-control's own ID, yields null without searching; an ID not in the list also yields
        /// null.
        /// </summary>
        private SerializerHelper FindParent(ArrayList list, int id)
        {
            if (id == 0)
            {
                return null;
            }
            foreach (SerializerHelper h in list)
            {
                if (h.ID == id)
                {
                    return h;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs after host.Add, so Site.Name already holds the name the host assigned to the pasted
        /// copy.
        /// </summary>
        private void UpdateText(Component comp, bool copy)
        {
            if (copy && comp is Control)
            {
                //Update text to generate new f.ex Label2 -> Label3.
                ((Control)comp).Text = comp.Site.Name;
            }
        }

        /// <summary>
        /// Places one helper into the designer host, the control tree or both. Added prevents a
        /// second placement, because a parent can be placed early by recursion from a child and
        /// then be reached again in UpdateComponent's loop.
        /// </summary>
        private void AddComponent(SerializerHelper it,
            SerializerHelper parentIt,
            ArrayList list,
            GXDesignPanel panel,
            Control parent,
            bool paste)
        {
            if (it.Added)
            {
                return;
            }
            bool copy = false;
            // On paste the captured name is cleared, so host.Add receives null; copy records
            // whether the control's text matched its old name and should follow the new one.
            if (paste)
            {
                //Rename if next id is already in used.
                if (it.Component is Control)
                {
                    copy = it.Control.Text == it.Name;
                }
                it.Name = null;
            }            
            ServiceContainer container = null;
            DesignerHost host = null;
            Control currentParent = null;
            //If parent form is selected where components are added.
            if (parent != null)
            {
                // When a parent control is given, dialog items are never inserted. If a dialog was
                // among the items, UpdateComponent already made it the parent, so the dialog is
                // only marked Added.
                if (it.Component.GetType() == typeof(GXDialog) ||
                    (it.Component.GetType().IsSubclassOf(typeof(GXDialog))))
                {
                    it.Added = true;
                    return;
                }
                //If we have items.
                if (panel != null)
                {
                    //Control is not added to the host.
                    container = (ServiceContainer)panel.DlgList[parent];
                    currentParent = parent;
                    while (container == null && currentParent != null)
                    {
                        currentParent = currentParent.Parent;
                        container = (ServiceContainer)panel.DlgList[currentParent];
                    }
                    //Get designer.
                    host = (DesignerHost)container.GetService(typeof(IDesignerHost));
                    //Add item.                
                    host.Add(it.Component, it.Name);
                    UpdateText(it.Component, copy);
                    // Non-control components are registered with the host only and never enter the
                    // control tree.
                    if (!(it.Source is Control))
                    {
                        it.Added = true;
                        return;
                    }
                }
                try
                {
                    if (it.Source is Control)
                    {
                        // A child with no parent helper attaches directly to parent. Otherwise an
                        // unplaced parent is placed first, recursively up its chain, so the child
                        // never goes into a control that is not yet in the tree.
                        if (parentIt == null)
                        {
                            parent.Controls.Add(it.Control);
                        }
                        else
                        {
                            if (parentIt.Added)
                            {
                                parentIt.Control.Controls.Add(it.Control);
                            }
                            else
                            {
                                SerializerHelper grandParentIt = FindParent(list, parentIt.ParentID);
                                AddComponent(parentIt, grandParentIt, list, panel, parent, paste);
                                parentIt.Control.Controls.Add(it.Control);
                            }
                        }
                        it.Added = true;
                    }
                }
                catch (System.Exception ex)
                {
                    // Undoes the host registration so a failed add leaves no orphan component in
                    // the designer. A load at run time has no host.
                    if (host != null)
                    {
                        host.Remove(it.Component);
                    }
                    throw new System.Exception(ex.Message);
                }
            }
            else //Add components when we do not use parent controls to add items.
            {
                // Without a parent control, a top-level item such as a dialog form is left where
                // it is and only marked Added.
                if (parentIt == null)
                {
                    it.Added = true;
                    return;
                }
                // The container is looked up by the parent component. If none is found and the
                // parent is a control, the search climbs its ancestors, placing the parent first
                // if needed so that its Parent chain exists.
                container = (ServiceContainer)panel.DlgList[parentIt.Component];
                currentParent = null;
                if (container == null && parentIt.Component is Control)
                {
                    currentParent = parentIt.Control;
                }
                while (container == null && currentParent != null)
                {
                    if (!parentIt.Added & parent == null)
                    {
                        SerializerHelper p = FindParent(list, parentIt.ParentID);
                        AddComponent(parentIt, p, list, panel, parent, paste);
                    }
                    currentParent = currentParent.Parent;
                    container = (ServiceContainer)panel.DlgList[currentParent];
                }
                //Get designer.
                host = (DesignerHost)container.GetService(typeof(IDesignerHost));
                //Add item.                
                host.Add(it.Component, it.Name);
                UpdateText(it.Component, copy);
                if (it.Component is Control)
                {
                    //If item is added to parent that is already visible.
                    //this way also parent is made visible and this is not wanted.
                    //this way all childs follows parent visibility.
                    it.Control.Visible = false;
                    parentIt.Control.Controls.Add(it.Control);
                    it.Control.Visible = true;
                }         
                it.Added = true;
            }
        }

        /// <summary>
        /// Works in three passes over the same list: place every helper, then resolve dialog accept
        /// and cancel buttons, then build the returned collection while finishing IGXComponent
        /// setup.
        /// </summary>
        private ICollection UpdateComponent(
            ArrayList list, GXDesignPanel panel,
            Control parent, object target, bool paste)
        {
            bool selectedIsDlg = false;
            // If a dialog is among the items, it replaces the given parent, so the other items
            // nest under it; selectedIsDlg later limits the returned controls to dialogs.
            if (parent != null)
            {
                //Find selected dialog and add's components to it.
                foreach (SerializerHelper it in list)
                {
                    if (it.Component.GetType() == typeof(GXDialog) ||
                        (it.Component.GetType().IsSubclassOf(typeof(GXDialog))))
                    {
                        selectedIsDlg = true;
                        parent = it.Control;                        
                        break;
                    }
                }
            }                       
            foreach (SerializerHelper it in list)
            {
                SerializerHelper p = FindParent(list, it.ParentID);
                AddComponent(it, p, list, panel, parent, paste);
            }            
            //Update controls with target.
            long buttonID;
            foreach (SerializerHelper it in list)
            {
                if (it.Component is GXDialog)
                {                                     
                    // A stored button ID is the button's capture-time handle, which is also the ID
                    // of that button's helper, so FindParent maps it back to the rebuilt Button.
                    if ((buttonID = ((GXDialog)it.Component).AcceptButtonID) != 0)
                    {
                        ((GXDialog)it.Component).AcceptButton = (Button)FindParent(list, (int)buttonID).Component;
                    }
                    if ((buttonID = ((GXDialog)it.Component).CancelButtonID) != 0)
                    {
                        ((GXDialog)it.Component).CancelButton = (Button)FindParent(list, (int)buttonID).Component;
                    }
                }
            }
            ArrayList result = new ArrayList();
            foreach (SerializerHelper it in list)
            {
                // Plain components skip device setup. A control goes into the result unless a
                // dialog was among the items, in which case only dialogs do.
                if (!(it.Component is Quarinix.Device.Editor.IGXComponent))
                {
                    //Activex controls are removed from the list if it is added to the form.
                    if ((it.Source is Control) &&
                        (!selectedIsDlg || (it.Component is GXDialog) ||
                        (it.Component.GetType().IsSubclassOf(typeof(GXDialog)))))
                    {
                        result.Add(it.Control);
                    }
                    continue;
                }
                Quarinix.Device.Editor.IGXComponent comp = 
                    (Quarinix.Device.Editor.IGXComponent)it.Component;
                // Without a panel, a non-null target binds the data source and device; with no
                // target, a control is only repainted.
                if (panel == null)
                {
                    if (target != null)
                    {
                        if (comp.DataIOSource != null)
                        {                            
                            comp.DataIOSource.Parent = comp as IComponent;
                            comp.DataIOSource.UpdateDataIOSource(target);
                        }
                        comp.SetDevice(target);
                    }
                    else if (comp is Control)
                    {
                        ((Control)comp).Invalidate();
                    }
                }
                else
                {
                    // In a panel the data source is re-parented and refreshed even when target is
                    // null.
                    comp.DataIOSource.Parent = it.Component;
                    comp.DataIOSource.UpdateDataIOSource(target);
                }
                if (target != null)
                {
                    comp.AfterLoad(target);
                } 
                // Validation runs only in a panel with a target and reports into panel.Tasks.
                if (target != null && panel != null)
                {
                    comp.DataIOSource.Validate(panel.Tasks);
                    comp.Validate(panel.Tasks);
                }
                //Show only items were component is not a control, because
                //other controls are already shown.
                if (it.Source is Control)
                {
                    // Only items that were direct children of the paste parent move, 8 pixels
                    // right and down, so (10, 20) becomes (18, 28) and the copy does not cover its
                    // source. ParentID is a capture-time handle, so this matches only when pasting
                    // into the same live control.
                    if (paste && parent != null)
                    {
                        //If items are added to the same parent offset new location.
                        if (it.ParentID == parent.Handle.ToInt32())
                        {
                            Point point = it.Control.Location;
                            point.Offset(8, 8);
                            it.Control.Location = point; 
                        }
                    }
                    //Hide shown dialogs.
                    if (!selectedIsDlg || (it.Component is GXDialog) ||
                        (it.Component.GetType().IsSubclassOf(typeof(GXDialog))))
                    {
                        if (it.Component is Control)
                        {
                            result.Add(it.Control);
                        }
                        else
                        {
                            result.Add(it.Component);
                        }
                    }                    
                }
                else
                {
                    // A non-control IGXComponent is returned as its raw object.
                    result.Add(it.Source);
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Holds one captured component as type name, site name, handle-based ID, parent ID and a
    /// property table, and rebuilds it by reflection.
    /// </summary>
    [Serializable()]
    class GXSerializerItem
    {
        string m_Type;
        public string m_Name;
        /// <summary>
        /// Window handle of the control at capture time, or 0 for a non-control; used only as a key
        /// linking items.
        /// </summary>
        public int m_ID;
        /// <summary>
        /// Handle of the parent control. For a non-control component it is the handle of the host's
        /// root form, and 0 for a form.
        /// </summary>
        int m_Parent;

        bool CanSave(PropertyInfo p)
        {
            if (p == null)
            {
                return false;
            }
            return
                       p.CanRead &&
                       p.CanWrite &&
                       p.PropertyType.IsSerializable &&
                       p.GetIndexParameters() != null &&
                       p.GetIndexParameters().Length == 0;
        }

        /// <summary>
        /// Maps property name to value. An ImageList reference is stored as its site name and a
        /// button reference as its handle, because neither object is serializable.
        /// </summary>
        Hashtable m_Properties = new Hashtable();
        //This function constructs object.
        private void Serialize(Component item)
        {
            if (item.Site == null)
            {
                return;
            }
            Type t = item.GetType();
            m_ID = 0;
            if (t.IsSubclassOf(typeof(Control)))
            {
                // Reading Handle creates the window if it does not exist yet, so every sited
                // control gets a nonzero ID.
                m_ID = ((Control)item).Handle.ToInt32();
            }
            m_Parent = 0;
            // A non-form control takes its parent's handle; any other non-form component takes the
            // handle of the host's root component, which must be a Form for the cast to succeed.
            if (!t.IsSubclassOf(typeof(Form)) && t.IsSubclassOf(typeof(Control)))
            {
                m_Parent = ((Control)item).Parent.Handle.ToInt32();
            }
            else if (!t.IsSubclassOf(typeof(Form)))
            {
                DesignerHost host = (DesignerHost)item.Site.GetService(typeof(IDesignerHost));
                m_Parent = ((Form)host.RootComponent).Handle.ToInt32();
            }
                       
            m_Name = item.Site.Name;
            string propName = null;
            try
            {
                // Only browsable properties whose ShouldSerializeValue is true are considered.
                Attribute[] attributes = { BrowsableAttribute.Yes };
                m_Type = t.ToString();
                PropertyDescriptorCollection coll =
                    TypeDescriptor.GetProperties(item, attributes);
                //Save ImageStream so we can store this value to other ImageList.
                if (item is ImageList)
                {
                    // Added before the loop; if the loop also yields ImageStream, the indexer
                    // assignment below overwrites the entry instead of adding a duplicate key.
                    m_Properties.Add("ImageStream", ((ImageList)item).ImageStream);
                }
                foreach (PropertyDescriptor p in coll)
                {
                    propName = p.Name;
                    bool save = false;
                    // Errors while checking a property are swallowed here. If save was already
                    // true when the error came, the value is read again below, and a repeat
                    // failure is wrapped by the outer handler with the property name.
                    try
                    {
                        save = p.ShouldSerializeValue(item);
                        if (save)
                        {
                            object value = p.GetValue(item);
                            // A stock cursor is marked serializable but cannot be written.
                            save = value == null || (value.GetType().IsSerializable && !(value is Cursor)) || (value is string);
                            if (!save && (value != null) && (p.PropertyType == typeof(System.Windows.Forms.ImageList)))
                            {
                                m_Properties.Add(propName, ((System.Windows.Forms.ImageList)value).Site.Name);
                                continue;
                            }
                            if (value != null && p.PropertyType == typeof(System.Windows.Forms.IButtonControl))
                            {                                
                                // Cast to Button, so an IButtonControl value must be a Button; it
                                // is stored by handle so that loading can match it to a helper ID.
                                m_Properties.Add(propName, ((System.Windows.Forms.Button)value).Handle.ToInt32());                              
                                continue;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    if (save)
                    {
                        m_Properties[propName] = p.GetValue(item);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Failed to save item '{0}', Property '{1}'. ", m_Type, propName), ex);                
            }
        }

        public GXSerializerItem(Component item)
        {
            Serialize(item);
        }  
      
        public bool IsGXComponent(object target)
        {
            return target is Quarinix.Device.Editor.IGXComponent;
        }    
        
        /// <summary>
        /// This function constructs and load object.
        /// </summary>
        /// <param name="panel">Panel where components are added.</param>
        public void Deserialize(
            GXDesignPanel panel, object target,
            ref ArrayList list)
        {
            // An unresolved type name is reported and the item adds nothing to list.
            Type t = Type.GetType(m_Type);
            if (t == null)
            {
                MessageBox.Show("Serialize failed. Unknown type " + m_Type);
                return;
            }
            object comp = null;
            // Inside a panel, dialogs are created through the panel; every other type needs a
            // public parameterless constructor.
            if ((t.IsSubclassOf(typeof(GXDialog)) || t == typeof(GXDialog)) && panel != null)
            {
                comp = panel.CreateForm(t);
                ((Component)comp).Site.Name = m_Name;
                // Unless the dialog type implements IGXComponent, controls made by its constructor
                // are removed, so that only the captured children are re-added.
                if (comp.GetType().GetInterface(typeof(Quarinix.Device.Editor.IGXComponent).ToString()) == null)
                {
                    ((Form)comp).Controls.Clear();
                }
            }
            else
            {
                comp = Activator.CreateInstance(t);
                //Call BeforeLoad function.
                if (panel == null)
                {
                    if (IsGXComponent(comp))
                    {
                        ((Quarinix.Device.Editor.IGXComponent)comp).BeforeLoad(target);
                    }
                }                
            }

            IDictionaryEnumerator en = m_Properties.GetEnumerator();
            PropertyInfo propertyInfoBase = null;
            object size = null;
            object location = null;

            while (en.MoveNext())
            {
                try
                {
                    propertyInfoBase = comp.GetType().GetProperty(en.Key.ToString());
                    // The stored value is a site name. It resolves to an ImageList helper already
                    // in list, which the form path captures ahead of controls; if none matches,
                    // the property stays unset.
                    if (string.Compare(en.Key.ToString(), "ImageList", true) == 0)
                    {
                        //Find ImageStream
                        foreach (SerializerHelper it in list)
                        {
                            if (it.Component is System.Windows.Forms.ImageList && it.Name == en.Value.ToString())
                            {
                                propertyInfoBase.SetValue(comp, it.Component, null);
                                break;
                            }
                        }
                        continue;
                    }
                    if (comp is GXDialog)
                    {
                        // Dialog button values are capture-time handles; they are parked in the ID
                        // properties and resolved in UpdateComponent once every helper exists.
                        if (en.Key.ToString() == "AcceptButton" ||
                            en.Key.ToString() == "CancelButton")
                        {
                            if (en.Key.ToString() == "CancelButton")
                            {
                                ((GXDialog)comp).CancelButtonID = Convert.ToInt64(en.Value);
                            }
                            else if (en.Key.ToString() == "AcceptButton")
                            {
                                ((GXDialog)comp).AcceptButtonID = Convert.ToInt64(en.Value);
                            }
                            continue;
                        }
                    }
                    if (propertyInfoBase != null)
                    {
                        propertyInfoBase.SetValue(comp, en.Value, null);
                    }
                    // Size and Location are remembered as well as set, so they can be applied
                    // again after Dock.
                    if (string.Compare(en.Key.ToString(), "Size", true) == 0)
                    {
                        size = en.Value;
                    }
                    else if (string.Compare(en.Key.ToString(), "Location", true) == 0)
                    {
                        location = en.Value;
                    }
                }
                catch (Exception ex)
                {
                    // A failed property is reported, and the remaining properties still load.
                    ex = new Exception("Failed to set property value to " + this.m_Name + ".\r\n" + ex.InnerException);
                    Device.GXCommon.ShowError(ex);
                }
            }   
            //Set size and location last if not 'Dock=None'
            if (comp is Control && ((Control)comp).Dock != DockStyle.None)
            {
                // Hashtable order is arbitrary, so a docked control may have had Dock set after
                // Size and Location, changing them; applying them again restores the captured
                // values.
                propertyInfoBase = comp.GetType().GetProperty("Size");
                if (propertyInfoBase != null)
                {
                    propertyInfoBase.SetValue(comp, size, null);
                }
                propertyInfoBase = comp.GetType().GetProperty("Location");
                if (propertyInfoBase != null)
                {
                    propertyInfoBase.SetValue(comp, location, null);                    
                }
            }
            SerializerHelper helper = new SerializerHelper(m_Name, m_ID, m_Parent, comp);
            bool found = false;
            // A helper whose ID is already in list is dropped, so a control captured twice yields
            // one helper; non-controls with ID 0 are always added.
            if (m_ID != 0)
            {
                foreach (SerializerHelper it in list)
                {
                    if (it.ID == m_ID)
                    {
                        found = true;
                        break;
                    }
                }
            }
            if (!found)
            {
                list.Add(helper);
            }
        }
    }

    /// <summary>
    /// Pairs a rebuilt object with its capture-time name, ID and parent ID, plus the Added flag
    /// that AddComponent uses to place it once.
    /// </summary>
    class SerializerHelper
    {
        public bool Added;
        public string Name;
        public int ParentID = -1;
        object m_Component;
        public int ID = -1;

        public SerializerHelper(string name, int id, int parentID, object comp)
        {
            this.Name = name;
            this.ParentID = parentID;
            this.m_Component = comp;
            this.ID = id;
        }

        /// <summary>
        /// Control and Component cast the same object and throw InvalidCastException when it is not
        /// of that type; Source returns it uncast.
        /// </summary>
        public Control Control
        {
            get
            {
                return (Control)this.m_Component;
            }
        }

        public Component Component
        {
            get
            {
                return (Component)this.m_Component;
            }
        }

        public object Source
        {
            get
            {
                return this.m_Component;
            }
        }
    }
}
