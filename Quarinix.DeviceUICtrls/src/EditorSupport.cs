/*
 * Provides design-time and settings-editor support for WinForms controls, plus late-bound ADO
 * schema helpers. A collection editor can refuse to save an empty collection, and after each save
 * it tells the designer host and repaints the edited control. A name service builds and checks
 * component names. A site helper records a property's old and new values and raises change events
 * on its parent component. GXSettingItem shows an object's properties, filtered by
 * GXSettingItemAttribute and localized from the object's assembly resources, in a PropertyGrid or
 * an embedded editor form; LocalizedPropertyDescriptor redirects reads and writes from the item to
 * the wrapped object. GXADO creates or prompts for an ADODB connection through COM late binding
 * and reads tables, columns and foreign keys from its schema recordsets.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Reflection;
using System.Collections;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Quarinix.Device.Editor;
using Quarinix.Communication;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// Collection items can t be empty.
    /// </summary>
    /// <remarks>
    /// Use this attribute in collection to prevent removing items.
    /// </remarks>
    internal class CollectionEmptyAttribute : System.Attribute
    {
        /// <summary>
        /// When false, GXCollectionEditor refuses to save the collection with zero items; when
        /// true, or when the attribute is absent, an empty collection is accepted.
        /// </summary>
        public bool Empty;
        /// <summary>
        /// Applied to the collection type itself, since GXCollectionEditor looks it up through
        /// TypeDescriptor.GetAttributes on the type it edits.
        /// </summary>
        public CollectionEmptyAttribute(bool empty)
        {
            Empty = empty;
        }
    }

    /// <summary>
    /// Quarinix collection editor.
    /// </summary>
    /// <remarks>
    /// Used to edit collections.
    /// </remarks>
    internal class GXCollectionEditor : CollectionEditor
    {
        /// <summary>
        /// Defaults to true, so collections whose type has no CollectionEmptyAttribute may be
        /// emptied.
        /// </summary>
        private bool m_CanBeEmpty = true;
        public GXCollectionEditor(Type type) : base(type)
        {
            // The attribute is read once, here in the constructor, from the collection type passed
            // in by the designer, so it must be on that type and not on the owning property.
            CollectionEmptyAttribute emptyAttribute = (CollectionEmptyAttribute)TypeDescriptor.GetAttributes(type)[typeof(CollectionEmptyAttribute)];
            if (emptyAttribute != null)
            {
                m_CanBeEmpty = emptyAttribute.Empty;
            }
        }

        /// <summary>
        /// Runs when the user confirms the collection dialog; value holds the items the dialog
        /// would store.
        /// </summary>
        protected override object SetItems(object editValue, object[] value)
        {
            // The check runs before base.SetItems, so a rejected empty list leaves the existing
            // collection untouched and the exception reaches the dialog instead.
            if (!m_CanBeEmpty && value.Length == 0)
            {
                throw new Exception("Items collection can't be empty.");
            }
            // Only after the base editor has written the items does the designer get notified, so
            // listeners see the new collection.
            object result = base.SetItems(editValue, value);
            // The edited object is taken to be a WinForms Control; a non-control instance would
            // fail this cast.
            Control ctrl = (Control)this.Context.Instance;
            if (ctrl != null)
            {
                // The host is reached through the control's Site, so the control must be sited on
                // a design surface for this lookup to run.
                DesignerHost host = (DesignerHost)ctrl.Site.GetService(typeof(IDesignerHost));
                if (host != null)
                {
                    // A component-changed event with no member and no values marks the whole
                    // control as modified, so the designer treats it as dirty and reserializes it.
                    host.OnComponentChanged(ctrl, null, null, null);
                }
                // Repaints the control so items added or removed in the dialog show up at once on
                // the design surface.
                ctrl.Refresh();
            }
            return result;
        }
    }

    /// <summary>
    /// Used to create unique names for Components.
    /// </summary>
    public class NameCreationService : INameCreationService
    {
        /// <summary>
        /// Creates new component name.
        /// </summary>
        /// <param name="container">Components container.</param> 
        /// <param name="dataType">Component data type.</param> 
        /// <returns>New component name.</returns>
        /// <seealso cref="System.ComponentModel.Design.Serialization.INameCreationService"/>
        public string CreateName(IContainer container, Type dataType)
        {
            // Counting starts at 1 because the loop increments before the first test; for a Button
            // type in a container that already holds Button1 and Button2, the probes are Button1,
            // Button2, Button3 and the result is Button3.
            int index = 0;
            // Only the short type name is used, without namespace, so two types with the same
            // short name share one number sequence.
            string typeName = dataType.Name;
            do
            {
                ++index;
            }while (container.Components[typeName + index.ToString()] != null);
            // The name is rebuilt from the final index, which is the first one the container
            // reported as free.
            return typeName + index.ToString();
        }

        /// <summary>
        /// Validate component name.
        /// </summary>
        /// <param name="name">Component name.</param> 
        public void ValidateName(string name)
        {
            // Delegates all rules to IsValidName so both entry points accept exactly the same
            // names.
            if (!IsValidName(name))
            {
                throw new ArgumentException("Invalid name: " + name);
            }
        }


        /// <summary>
        /// Is name valid for the object name.
        /// </summary>
        /// <param name="name">Name.</param> 
        public bool IsValidName(string name)
        {
            //Name can't be null.
            if (name == null || name.Length == 0)
            {
                // Null and empty names are both rejected here, before any indexing into the
                // string.
                return false;
            }

            //First letter must be letter.
            if (!char.IsLetter(name, 0))
            {
                // A leading digit or symbol fails here, so "1abc" is rejected even though every
                // later character would pass.
                return false;
            }

            //There is some strange _B2 names in the controls.
            //Don't allow them to be names.
            if (name.StartsWith("_"))
            {
                // Rejects names starting with an underscore.
                return false;
            }

            // Every character must be a Unicode letter, digit or underscore; "Ab_1" passes, while
            // "a b" or "a-b" fails at the space or hyphen.
            for (int pos = 0; pos != name.Length; ++pos)
            {
                if (!char.IsLetterOrDigit(name, pos) && name[pos] != '_')
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Quarinix Site.
    /// </summary>
    /// <remarks>
    /// Notifies the designer about property changes of a component.
    /// </remarks>
    [Serializable]
    internal class GXSite
    {
        /// <summary>
        /// The non-serialized fields are skipped when a GXSite is serialized, and Browsable(false)
        /// keeps them out of property grids.
        /// </summary>
        [NonSerialized]
        [Browsable(false)]
        private object m_Comp;

        [NonSerialized]
        [Browsable(false)]
        private System.ComponentModel.Component m_Parent;

        /// <summary>
        /// Set by IsChange; true when the last compared values differ.
        /// </summary>
        [NonSerialized]
        [Browsable(false)]
        public bool Changed;

        /// <summary>
        /// Property name used by NotifyChange to look up the descriptor on m_Comp; the lookup
        /// ignores case.
        /// </summary>
        [NonSerialized]
        [Browsable(false)]
        public string Name;

        /// <summary>
        /// OldValue and NewValue are only filled by IsChange, so NotifyChange reports whatever the
        /// most recent comparison stored, or nulls if IsChange was never called.
        /// </summary>
        [NonSerialized]
        [Browsable(false)]
        public object OldValue;

        [NonSerialized]
        [Browsable(false)]
        public object NewValue;

        /// <summary>
        /// comp is the object whose property is watched; parent is the sited component through
        /// which designer services are reached and on whose behalf events are raised.
        /// </summary>
        public GXSite(object comp, string name, System.ComponentModel.Component parent)
        {
            m_Comp = comp;
            Name = name;
            m_Parent = parent;
        }

        /// <summary>
        /// Null-safe comparison through Equals: null to 5 is a change, 5 to 5 is not, null to null
        /// is not, and 5 to null is a change because 5.Equals(null) is false.
        /// </summary>
        public bool IsChange(object oldValue, object newValue)
        {
            Changed = (oldValue == null && newValue != null) || 
                      (oldValue != null && !oldValue.Equals(newValue));
            // Both values are kept even when no change is found, overwriting the previous pair.
            OldValue = oldValue;
            NewValue = newValue;
            return Changed;
        }

        /// <summary>
        /// Call IsChange first so the events carry the right old and new values.
        /// </summary>
        public void NotifyChange()
        {
            // Without a parent or a site there is no designer to tell, so the call does nothing.
            if (m_Parent != null && m_Parent.Site != null)
            {
                IComponentChangeService service = (IComponentChangeService)m_Parent.Site.GetService(typeof(IComponentChangeService));
                if (service != null)
                {
                    // The descriptor comes from m_Comp's properties but the events are raised for
                    // the parent's component, so Name must be a property of m_Comp.
                    MemberDescriptor descriptor = TypeDescriptor.GetProperties(m_Comp).Find(Name, true);
                    if (descriptor == null)
                    {
                        // An unknown property name is an error here rather than a silent skip.
                        throw new Exception(string.Format("GXSite NotifyChange failed. Propertys '{0}' name '{1}' is unknown", m_Parent.Site.Name, Name));
                    }
                    // Changing is raised before Changed, the order IComponentChangeService
                    // listeners such as undo expect for one edit.
                    service.OnComponentChanging(m_Parent.Site.Component, descriptor);
                    service.OnComponentChanged(m_Parent.Site.Component, descriptor, OldValue, NewValue);
                }
            }
        }

        /// <summary>
        /// Replaces the current designer selection with the parent component so a property grid
        /// bound to the selection reloads its values.
        /// </summary>
        public void Reselect()
        {
            if (m_Parent != null && m_Parent.Site != null)
            {
                // The service is cast to the concrete SelectionService type, so a different
                // ISelectionService implementation would make this cast fail.
                SelectionService svc = (SelectionService)m_Parent.Site.GetService(typeof(ISelectionService));
                if (svc != null)
                {
                    svc.SetSelectedComponents(new object[] { m_Parent }, SelectionTypes.Replace);
                }
            }
        }
    }

    /// <summary>
    /// Setting item shown in the settings editor.
    /// </summary>
    /// <remarks>
    /// Use this class if you use your own settings editor.
    /// </remarks>
    public class GXSettingItem : ICustomTypeDescriptor
    {
        /// <summary>
        /// Not used by the members of this class.
        /// </summary>
        public enum UpdateState
        {
            None,
            Add,
            Remove,
        };

        /// <summary>
        /// Category name
        /// </summary>	
        private string m_Category = string.Empty;

        /// <summary>
        /// Object name
        /// </summary>	
        private string m_Name = string.Empty;

        /// <summary>
        /// English name (for remote device)
        /// </summary>	
        private string m_EnglishName = string.Empty;

        /// <summary>
        /// Selected Category
        /// </summary>	
        private string m_SelectedCategory = string.Empty;

        /// <summary>
        /// Optional property editor 
        /// </summary>	
        public System.Type EditorType = typeof(PropertyGrid);

        /// <summary>
        /// Property editor.
        /// </summary>	
        private System.Windows.Forms.Control EditorDlg;

        /// <summary>
        /// Selected object.
        /// </summary>	
        private object m_SelectedObject;

        /// <summary>
        /// Selected object properties.
        /// </summary>	
        private AttributeCollection m_SelectedObjectAttributes;

        /// <summary>
        /// Recourse manager used if object has locatile description.
        /// </summary>	
        private System.Resources.ResourceManager m_Resources;

        /// <summary>
        /// Localized properties of the selected category.
        /// </summary>
        private System.ComponentModel.PropertyDescriptorCollection m_GlobalizedProps;

        /// <summary>
        /// Used to set object tag.
        /// </summary>
        /// <remarks>
        /// Tag can be Guid for example.
        /// </remarks>
        public object Tag;

        /// <summary>
        /// Leaves the resource manager null, so GetString, the localized names and localized
        /// property labels are unavailable for items built this way.
        /// </summary>
        public GXSettingItem()
        {
        }

        /// <summary>
        /// Builds a new item through the three-argument constructor; Tag, EditorType,
        /// SelectedCategory, SelectedObjectAttributes and any created editor are not carried over.
        /// </summary>
        public GXSettingItem Clone()
        {
            return new GXSettingItem(m_Category, m_Name, m_SelectedObject);
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="category">
        /// Setting category.
        /// </param>
        /// <param name="name">
        /// Setting name.
        /// </param>
        /// <param name="selObj">
        /// Selected object.
        /// </param>
        /// <remarks>
        /// Setting category and name look from the used resources.
        /// </remarks>
        public GXSettingItem(string category, string name, object selObj)
        {
            // selObj must not be null: its runtime type picks the resource set below.
            m_SelectedObject = selObj;
            Type type = selObj.GetType();
            // Resources are looked up as "<namespace of selObj's type>.Properties.Resources"
            // inside the assembly that defines that type, so each setting item reads the strings
            // of the object it edits.
            m_Resources = new System.Resources.ResourceManager(type.Namespace + ".Properties.Resources", type.Assembly);
            if (name != string.Empty)
            {
                // DisplayName uses the current UI culture, while EnglishName is always read from
                // the English culture.
                m_Name = m_Resources.GetString(name);
                m_EnglishName = m_Resources.GetString(name, new System.Globalization.CultureInfo("en", false));
            }
            if (category != string.Empty)
            {
                // The category is always read in English, so Category compares the same across UI
                // languages.
                m_Category = m_Resources.GetString(category, new System.Globalization.CultureInfo("en", false));
            }
            if (m_EnglishName == null)
            {
                // If no English string exists, the localized display name stands in, so
                // EnglishName is null only when both lookups return null.
                m_EnglishName = m_Name;
            }
        }

        /// <summary>
        ///  Get a specified string resource for the specified object using the current culture. 
        /// </summary>
        /// <param name="name">
        /// The name of the resource to retrieve.
        /// </param>
        /// <returns>
        /// An object that holds the value of the resource localized for the current culture, or a null reference (Nothing in Visual Basic).
        /// </returns>
        public string GetString(string name)
        {
            // Resolved with the current culture; needs the resource manager created by the
            // three-argument constructor.
            return m_Resources.GetString(name);
        }

        /// <summary>
        /// Gets category name from the resources.
        /// </summary>
        /// <value>
        /// Category name.
        /// </value>
        /// <remarks>
        /// Category name is gotten from the resources.
        /// </remarks>
        public string Category
        {
            get
            {
                // Holds the English resource string, not the localized one.
                return m_Category;
            }
        }

        /// <summary>
        /// Gets property name in english from the resources.
        /// </summary>
        /// <value>
        /// Property name in english.
        /// </value>
        /// <remarks>
        /// Property name in english is gotten from the resources.
        /// </remarks>
        public string EnglishName
        {
            get
            {
                return m_EnglishName;
            }
        }

        /// <summary>
        /// Gets property name from the resources.
        /// </summary>
        /// <value>
        /// Property name.
        /// </value>
        /// <remarks>
        /// Property name is gotten from the resources.
        /// </remarks>
        public string DisplayName
        {
            get
            {
                return m_Name;
            }
        }

        /// <summary>
        /// Get/Set selected object.
        /// </summary>
        /// <value>
        /// Selected object.
        /// </value>
        /// <remarks>
        /// Settings object is shown from the editor.
        /// </remarks>        
        public object SelectedObject
        {
            get
            {
                return m_SelectedObject;
            }
            set
            {
                m_SelectedObject = value;
            }
        }

        /// <summary>
        /// Get/Set selected object properties.
        /// </summary>
        /// <value>
        /// Selected object properties.
        /// </value>
        /// <remarks>
        /// Propertys are gotten from the selected object.
        /// </remarks>    
        public AttributeCollection SelectedObjectAttributes
        {
            get
            {
                return m_SelectedObjectAttributes;
            }
            set
            {
                m_SelectedObjectAttributes = value;
            }
        }

        /// <summary>
        /// Get/Set selected object category.
        /// </summary>
        /// <value>
        /// Selected category.
        /// </value>
        /// <remarks>
        /// Used to show object propertys category by category.
        /// </remarks>    
        public string SelectedCategory
        {
            get
            {
                return m_SelectedCategory;
            }
            set
            {
                m_SelectedCategory = value;
            }
        }

        /// <summary>
        /// Apply editor changes to the selected object.
        /// </summary>
        public void ApplyChanges()
        {
            // Only embedded editor forms implementing IGXPropertyEditor need an explicit apply; a
            // PropertyGrid writes each edit straight through LocalizedPropertyDescriptor.SetValue,
            // so nothing happens here for it.
            if (EditorDlg is System.Windows.Forms.Form && EditorDlg is IGXPropertyEditor)
            {
                ((IGXPropertyEditor)EditorDlg).ApplyChanges(m_SelectedObject, m_SelectedObjectAttributes);
            }
        }

        /// <summary>
        /// Show object propertys to the user.
        /// </summary>
        /// <param name="target">
        /// Control where object is shown.
        /// </param>
        public void ShowProperties(System.Windows.Forms.Control target)
        {
            // The target is emptied on each call, so only this item's editor is shown in it.
            target.Controls.Clear();
            // The editor is created once and reused; later calls just re-add it, and changes to
            // EditorType after the first call have no effect.
            if (EditorDlg != null)
            {
                target.Controls.Add(EditorDlg);
                return;
            }
            // EditorType needs a public parameterless constructor and must derive from Control, or
            // the cast fails.
            EditorDlg = (System.Windows.Forms.Control)System.Activator.CreateInstance(EditorType);
            if (EditorType == typeof(PropertyGrid))
            {
                PropertyGrid grid = (PropertyGrid)EditorDlg;
                grid.CommandsVisibleIfAvailable = true;
                grid.Dock = System.Windows.Forms.DockStyle.Fill;
                grid.LargeButtons = false;
                // The grid edits this item, not the selected object, so it gets its properties
                // from this class's ICustomTypeDescriptor members, filtered to the selected
                // category and localized.
                grid.SelectedObject = this;
            }
            else if (EditorDlg is System.Windows.Forms.Form && EditorDlg is IGXPropertyEditor)
            {
                ((System.Windows.Forms.Form)EditorDlg).TopLevel = false;
                ((System.Windows.Forms.Form)EditorDlg).FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                ((System.Windows.Forms.Form)EditorDlg).Dock = System.Windows.Forms.DockStyle.Fill;
                ((IGXPropertyEditor)EditorDlg).SetSelectedObject(m_SelectedObject, m_SelectedObjectAttributes);
                ((System.Windows.Forms.Form)EditorDlg).Visible = true;
            }
            // Editor types that are neither PropertyGrid nor an IGXPropertyEditor form are added
            // as created, without configuration.
            target.Controls.Add(EditorDlg);
        }

        #region ICustomTypeDescriptor Members

        /// <summary>
        /// Return the class name.
        /// </summary>
        public string GetClassName()
        {
            // Every ICustomTypeDescriptor member except GetProperties forwards to the selected
            // object with noCustomTypeDesc true, so the object's own custom descriptor, if any, is
            // bypassed.
            return TypeDescriptor.GetClassName(m_SelectedObject, true);
        }

        /// <summary>
        /// Return the object attributes.
        /// </summary>
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(m_SelectedObject, true);
        }

        /// <summary>
        /// Return the component name.
        /// </summary>
        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(m_SelectedObject, true);
        }

        /// <summary>
        /// Return type converter for the object.
        /// </summary>
        public System.ComponentModel.TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(m_SelectedObject, true);
        }

        /// <summary>
        /// Return default event.
        /// </summary>
        public System.ComponentModel.EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(m_SelectedObject, true);
        }

        /// <summary>
        /// Return default property.
        /// </summary>
        public System.ComponentModel.PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(m_SelectedObject, true);
        }

        /// <summary>
        /// Lets the grid find type editors declared on the selected object, for example through
        /// EditorAttribute.
        /// </summary>
        public object GetEditor(System.Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(m_SelectedObject, editorBaseType, true);
        }

        /// <summary>
        /// Return object events.
        /// </summary>
        public System.ComponentModel.EventDescriptorCollection GetEvents(System.Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(m_SelectedObject, attributes, true);
        }

        /// <summary>
        /// Return object events.
        /// </summary>
        public System.ComponentModel.EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(m_SelectedObject, true);
        }

        /// <summary>
        /// The attribute filter the grid passes in is ignored; the grid always gets the
        /// category-filtered set from GetProperties().
        /// </summary>
        public PropertyDescriptorCollection GetProperties(System.Attribute[] attributes)
        {
            return GetProperties();
        }

        /// <summary>
        /// Return all object properties without category information.
        /// </summary>
        public System.ComponentModel.PropertyDescriptorCollection GetAllProperties()
        {
            // Same filter as GetProperties but across every category and rebuilt on each call, not
            // cached.
            System.ComponentModel.PropertyDescriptorCollection baseProps = TypeDescriptor.GetProperties(m_SelectedObject, true);
            System.ComponentModel.PropertyDescriptorCollection localizedProps = new System.ComponentModel.PropertyDescriptorCollection(null);
            foreach (System.ComponentModel.PropertyDescriptor pd in baseProps)
            {
                GXSettingItemAttribute settingAttr = (GXSettingItemAttribute)pd.Attributes[typeof(GXSettingItemAttribute)];
                // Properties without GXSettingItemAttribute, or marked VisibleType.None, are left
                // out.
                if (settingAttr != null && settingAttr.Visible != GXSettingItemAttribute.VisibleType.None)
                {
                    localizedProps.Add(new LocalizedPropertyDescriptor(m_Resources, pd));
                }
            }
            return localizedProps;
        }

        /// <summary>
        /// Return object properties.
        /// </summary>
        public System.ComponentModel.PropertyDescriptorCollection GetProperties()
        {
            // The filtered list is built once and cached; changing SelectedCategory after the
            // first call does not rebuild it.
            if (m_GlobalizedProps == null)
            {                
                //Get localized propetys.
                System.ComponentModel.PropertyDescriptorCollection baseProps = TypeDescriptor.GetProperties(m_SelectedObject, true);
                m_GlobalizedProps = new System.ComponentModel.PropertyDescriptorCollection(null);
                foreach (System.ComponentModel.PropertyDescriptor pd in baseProps)
                {
                    GXSettingItemAttribute settingAttr = (GXSettingItemAttribute)pd.Attributes[typeof(GXSettingItemAttribute)];
                    // Category matching is exact and case-sensitive against SelectedCategory; with
                    // the default empty SelectedCategory only attributes whose Category is empty
                    // match.
                    if (settingAttr != null && settingAttr.Visible != GXSettingItemAttribute.VisibleType.None &&
                        settingAttr.Category == m_SelectedCategory)
                    {
                        // Each descriptor is wrapped so its label and description come from this
                        // item's resources and reads and writes go to the selected object.
                        m_GlobalizedProps.Add(new LocalizedPropertyDescriptor(m_Resources, pd));
                    }
                }
            }
            return m_GlobalizedProps;
        }

        /// <summary>
        /// Return the property owner.
        /// </summary>
        public object GetPropertyOwner(System.ComponentModel.PropertyDescriptor pd)
        {
            // The grid passes this owner to the descriptors as the component, so they act on the
            // selected object directly; the GXSettingItem checks in LocalizedPropertyDescriptor
            // cover callers that pass the item instead.
            return m_SelectedObject;
        }
        #endregion
    }

    /// <summary>
    /// Wraps a property descriptor to localize its display name and description and to unwrap a
    /// GXSettingItem into its selected object before every value operation.
    /// </summary>
    internal class LocalizedPropertyDescriptor : PropertyDescriptor
    {
        private PropertyDescriptor basePropertyDescriptor;
        private System.Resources.ResourceManager m_Resources;

        /// <summary>
        /// The base constructor copies the wrapped descriptor's name and attributes, which
        /// DisplayName and Description read below.
        /// </summary>
        public LocalizedPropertyDescriptor(System.Resources.ResourceManager resources, PropertyDescriptor basePropertyDescriptor) :
            base(basePropertyDescriptor)
        {
            // May be null; then the display name and description fall back to the wrapped
            // descriptor's own values.
            m_Resources = resources;
            this.basePropertyDescriptor = basePropertyDescriptor;
        }

        public override bool CanResetValue(object component)
        {
            // A GXSettingItem is replaced by its SelectedObject; any other component goes to the
            // wrapped descriptor unchanged, the same rule used by GetValue, SetValue, ResetValue
            // and ShouldSerializeValue.
            if (component is GXSettingItem)
            {
                return basePropertyDescriptor.CanResetValue(((GXSettingItem)component).SelectedObject);
            }
            return basePropertyDescriptor.CanResetValue(component);
        }

        public override Type ComponentType
        {
            get
            {
                return basePropertyDescriptor.ComponentType;
            }
        }

        public override string DisplayName
        {
            get
            {
                // A GXLocalizedNameAttribute supplies the resource key for the label.
                GXLocalizedNameAttribute lna = (GXLocalizedNameAttribute)basePropertyDescriptor.Attributes[typeof(GXLocalizedNameAttribute)];
                if (lna != null && m_Resources != null)
                {
                    String result = m_Resources.GetString(lna.ResourceStr);
                    // A missing resource key shows the literal "Unknown" rather than the raw
                    // property name.
                    if (result == null)
                    {
                        return "Unknown";
                    }
                    return result;
                }
                return basePropertyDescriptor.DisplayName;
            }
        }

        public override string Description
        {
            get
            {
                // Mirrors DisplayName, with GXLocalizedDescriptionAttribute supplying the key.
                GXLocalizedDescriptionAttribute lda = (GXLocalizedDescriptionAttribute)basePropertyDescriptor.Attributes[typeof(GXLocalizedDescriptionAttribute)];
                if (lda != null && m_Resources != null)
                {
                    String result = m_Resources.GetString(lda.ResourceStr);
                    if (result == null)
                    {
                        return "Unknown";
                    }
                    return result;
                }
                return basePropertyDescriptor.Description;
            }
        }

        public override object GetValue(object component)
        {
            if (component is GXSettingItem)
            {
                return basePropertyDescriptor.GetValue(((GXSettingItem)component).SelectedObject);
            }
            return basePropertyDescriptor.GetValue(component);
        }

        public override bool IsReadOnly
        {
            get
            {
                return basePropertyDescriptor.IsReadOnly;
            }
        }

        public override string Name
        {
            get
            {
                // The programmatic name stays unlocalized, so name lookups such as Find still
                // match the real property.
                return base.Name;
            }
        }

        public override Type PropertyType
        {
            get
            {
                return basePropertyDescriptor.PropertyType;
            }
        }

        public override void ResetValue(object component)
        {
            if (component is GXSettingItem)
            {
                basePropertyDescriptor.ResetValue(((GXSettingItem)component).SelectedObject);
                return;
            }
            basePropertyDescriptor.ResetValue(component);
        }

        public override bool ShouldSerializeValue(object component)
        {
            if (component is GXSettingItem)
            {
                return basePropertyDescriptor.ShouldSerializeValue(((GXSettingItem)component).SelectedObject);
            }
            return basePropertyDescriptor.ShouldSerializeValue(component);
        }

        public override void SetValue(object component, object value)
        {
            if (component is GXSettingItem)
            {
                basePropertyDescriptor.SetValue(((GXSettingItem)component).SelectedObject, value);
                return;
            }
            basePropertyDescriptor.SetValue(component, value);
        }
    }

    #region ADO Support
    /// <summary>
    /// One foreign-key link as read from a schema row: the primary-key table and column and the
    /// foreign-key table and column that refer to them.
    /// </summary>
    internal class GXADORelationInfo
    {
        public string PKTableName;
        public string PKColumnName;
        public string FKTableName;
        public string FKColumnName;
    }

    /// <summary>
    /// Quarinix ADO support class.
    /// </summary>
    /// <remarks>
    /// Uses ADO through late binding.
    /// </remarks>
    internal class GXADO
    {
        /// <summary>
        /// Late-bound ADODB.Connection; null until CreateConnection or PromptNew sets it, and every
        /// schema method requires it.
        /// </summary>
        private object m_Conn;
        /// <summary>
        /// Filled only by PromptNew; Open uses its argument, not this field.
        /// </summary>
        public string ConnectionString = string.Empty;

        #region API Values
        /// <summary>
        /// ADO SchemaEnum values passed to Connection.OpenSchema.
        /// </summary>
        const int adSchemaColumns = 4;
        const int adSchemaTables = 20;
		const int adSchemaForeignKeys = 27;
        #endregion

		/// <summary>
        /// Create Connection object.
        /// </summary>
        /// <returns>
        /// Connection object.
        /// </returns>
        public object CreateConnection()
        {
            // An open connection is closed before the object is replaced.
            if (m_Conn != null && IsOpen())
            {
                Close();
            }
            m_Conn = null;
            // Resolved through the COM ProgID, so ADO must be registered on the machine or the
            // type lookup fails.
            Type oType = Type.GetTypeFromProgID("ADODB.Connection");
            // The new connection is not opened; the caller must call Open.
            m_Conn = System.Activator.CreateInstance(oType);
            return m_Conn;
        }

        /// <summary>
        /// Open new connection from the API component.
        /// </summary>
        /// <returns>
        /// Connection object.
        /// </returns>
        public object PromptNew()
        {
            // Shows the OLE DB data-link dialog through its COM ProgID.
            Type dataLinks = Type.GetTypeFromProgID("DataLinks");
            object DataLinksX = System.Activator.CreateInstance(dataLinks);
            m_Conn = DataLinksX.GetType().InvokeMember("PromptNew",
                        System.Reflection.BindingFlags.InvokeMethod,
                        null,
                        DataLinksX,
                        null);
            // A null result, as when the dialog is cancelled, clears both the connection and
            // ConnectionString.
            if (m_Conn == null)
            {
                ConnectionString = string.Empty;
                return null;
            }
            // The string is read back from the connection the dialog built so callers can store
            // it.
            ConnectionString = (string)m_Conn.GetType().InvokeMember("ConnectionString",
                        System.Reflection.BindingFlags.GetProperty,
                        null,
                        m_Conn,
                        null);
            return m_Conn;
        }


        /// <summary>
        /// The tables argument is not read, so every foreign-key row the provider reports is
        /// returned.
        /// </summary>
        public GXADORelationInfo[] GetRelations(string[] tables)
        {            
            if (m_Conn == null)
            {
                throw new Exception("Unknown connection");
            }
			ArrayList al = new ArrayList();
			object[] pms = new object[1];
			// OpenSchema is called with only the schema kind and no restriction array, so the
			// provider returns all rows.
			pms[0] = adSchemaForeignKeys;			
			object value = m_Conn.GetType().InvokeMember("OpenSchema", System.Reflection.BindingFlags.InvokeMethod, null, m_Conn, pms);

			// Standard ADO recordset walk: read the current row until EOF is true, advancing with
			// MoveNext.
			while ((bool)value.GetType().InvokeMember("EOF", System.Reflection.BindingFlags.GetProperty, null, value, null) != true)
			{
                GXADORelationInfo rel = new GXADORelationInfo();
                // Fields is read with a column name as its index argument, which yields that
                // column's Field; its Value is cast to string, so a non-string value there would
                // fail the cast.
                object field = value.GetType().InvokeMember("Fields", System.Reflection.BindingFlags.GetProperty, null, value, new object[]{"PK_TABLE_NAME"});
                rel.PKTableName = (string)field.GetType().InvokeMember("Value", System.Reflection.BindingFlags.GetProperty, null, field, null);
                field = value.GetType().InvokeMember("Fields", System.Reflection.BindingFlags.GetProperty, null, value, new object[]{"PK_COLUMN_NAME"});
                rel.PKColumnName = (string)field.GetType().InvokeMember("Value", System.Reflection.BindingFlags.GetProperty, null, field, null);

                field = value.GetType().InvokeMember("Fields", System.Reflection.BindingFlags.GetProperty, null, value, new object[]{"FK_TABLE_NAME"});
                rel.FKTableName = (string)field.GetType().InvokeMember("Value", System.Reflection.BindingFlags.GetProperty, null, field, null);
                field = value.GetType().InvokeMember("Fields", System.Reflection.BindingFlags.GetProperty, null, value, new object[]{"FK_COLUMN_NAME"});
                rel.FKColumnName = (string)field.GetType().InvokeMember("Value", System.Reflection.BindingFlags.GetProperty, null, field, null);
				al.Add(rel);
				value.GetType().InvokeMember("MoveNext", System.Reflection.BindingFlags.InvokeMethod, null, value, null);
			}
			// Relations come back in the order the provider returned the rows.
			GXADORelationInfo[] relations = new GXADORelationInfo[al.Count];
			al.CopyTo(relations);
			return relations;
        }
        
        /// <summary>
        /// Get tables from the connection.
        /// </summary>
        /// <returns>
        /// Tables.
        /// </returns>
        public string[] GetTables()
        {
            if (m_Conn == null)
            {
                throw new Exception("Unknown connection");
            }
            ArrayList al = new ArrayList();
            // ADO restriction arrays for the tables schema are ordered catalog, schema, table
            // name, table type; only the fourth slot is set, to "Table", and the rest are left
            // null.
            object[] pms = new object[4];
            pms[0] = null;
            pms[3] = "Table";
            object[] pm2 = new object[2];
            pm2[0] = adSchemaTables;
            // The restriction array goes as the second OpenSchema argument, after the schema kind.
            pm2[1] = pms;
            object value = m_Conn.GetType().InvokeMember("OpenSchema",
                        System.Reflection.BindingFlags.InvokeMethod,
                        null,
                        m_Conn,
                        pm2);
            // The parameter array is reused as the one-argument index for Fields, naming the
            // TABLE_NAME column.
            pms = new object[1];
            pms[0] = "TABLE_NAME";
            while ((bool)value.GetType().InvokeMember("EOF", System.Reflection.BindingFlags.GetProperty, null, value, null) != true)
            {
                object fields = value.GetType().InvokeMember("Fields", System.Reflection.BindingFlags.GetProperty, null, value, pms);
                object val = fields.GetType().InvokeMember("Value", System.Reflection.BindingFlags.GetProperty, null, fields, null);
                al.Add(val);
                value.GetType().InvokeMember("MoveNext", System.Reflection.BindingFlags.InvokeMethod, null, value, null);
            }
            string[] tables = new string[al.Count];
            // Copying into a string array needs every value to be a string; a null value from the
            // recordset becomes a null entry.
            al.CopyTo(tables);
            return tables;
        }

        /// <summary>
        /// Get columns in the table.
        /// </summary>
        /// <param name="name">
        /// Name of the table.
        /// </param>
        /// <returns>
        /// Table columns.
        /// </returns>
        public string[] GetTableColumns(string name)
        {
            if (m_Conn == null)
            {
                throw new Exception("Unknown connection");
            }
            ArrayList al = new ArrayList();
            // For the columns schema the slots are catalog, schema, table name, column name; only
            // the table name is set, so every column of that table is listed.
            object[] pms = new object[4];
            pms[0] = null;
            pms[2] = name;
            object[] pm2 = new object[2];
            pm2[0] = adSchemaColumns;
            pm2[1] = pms;
            object value = m_Conn.GetType().InvokeMember("OpenSchema",
                        System.Reflection.BindingFlags.InvokeMethod,
                        null,
                        m_Conn,
                        pm2);
            pms = new object[1];
            // Fields is indexed by COLUMN_NAME, so only names are returned, not data types.
            pms[0] = "COLUMN_NAME";
            while ((bool)value.GetType().InvokeMember("EOF", System.Reflection.BindingFlags.GetProperty, null, value, null) != true)
            {
                object fields = value.GetType().InvokeMember("Fields", System.Reflection.BindingFlags.GetProperty, null, value, pms);
                object val = fields.GetType().InvokeMember("Value", System.Reflection.BindingFlags.GetProperty, null, fields, null);
                al.Add(val);
                value.GetType().InvokeMember("MoveNext", System.Reflection.BindingFlags.InvokeMethod, null, value, null);
            }
            string[] tables = new string[al.Count];
            al.CopyTo(tables);
            return tables;
        }

        /// <summary>
        /// Is connection open.
        /// </summary>
        /// <returns>
        /// true, if connection is open; otherwise false.
        /// </returns>
        public bool IsOpen()
        {
            if (m_Conn == null)
            {
                return false;
            }
            // ADO reports State as a bit mask; exactly 1 (adStateOpen) counts as open, so a
            // connection that is also executing or fetching reads as not open.
            return (int)m_Conn.GetType().InvokeMember("State", System.Reflection.BindingFlags.GetProperty, null, m_Conn, null) == 1;
        }        
        
        /// <summary>
        /// Open connection.
        /// </summary>
        /// <param name="connString">
        /// Conncetion string.
        /// </param>
        public void Open(object connString)
        {
            // With a null argument Open is called without parameters, so the connection's own
            // ConnectionString property is used.
            object[] args = null;
            if (connString != null)
            {
                args = new object[1];
                args[0] = connString;
            }
            // m_Conn must have been created first; this method does no null check.
            m_Conn.GetType().InvokeMember("Open", System.Reflection.BindingFlags.InvokeMethod, null, m_Conn, args);
        }

        public void Close()
        {
            // Closing with no connection object does nothing.
            if (m_Conn == null)
            {
                return;
            }
            m_Conn.GetType().InvokeMember("Close", System.Reflection.BindingFlags.InvokeMethod, null, m_Conn, null);
        }
    }
    #endregion
}
