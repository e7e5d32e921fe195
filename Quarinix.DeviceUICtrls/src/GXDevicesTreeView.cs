/*
 * Shows a device list as a Windows Forms tree (list, device groups, devices, their categories,
 * tables, properties and event categories) and keeps the tree in step with the list through the
 * list's events. Every node is built from a model object, stored in its Tag and registered in a
 * hashtable from the object to its node, so any event about an object can find its node without
 * walking the tree. Most list events can arrive on any thread, so handlers queue their node work
 * with BeginInvoke. Selection flows both ways between the tree and the list's SelectedItem, and
 * each side drops its own handler while it writes so the change does not echo back. Context menu
 * commands send the selected Tag to a transaction manager for connect, read, write and monitoring,
 * or to a dialog manager for add, edit and delete. A search walks the nodes and matches names,
 * types or values by kind.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;

using System.Drawing.Design;
using Quarinix.Device;
using Quarinix.Device.Editor;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// Tree view of the device list items.
    /// </summary>
    [ToolboxItem(false)]
    [Designer(typeof(GXDesigner))]
    public class GXDevicesTreeView : TreeView
    {
        /// <summary>
        /// Tree view style that disables the built-in node tooltips.
        /// </summary>
        private const int TVS_NOTOOLTIPS = 128;

        /// <summary>
        /// The device list shown in the tree. It stays null until DeviceList or ShowDeviceListItems
        /// sets it, and UpdateTree returns at once while it is null, so the tree stays empty.
        /// </summary>
        private GXDeviceList m_List;
        /// <summary>
        /// Root node that stands for the list itself. It is null when ShowDeviceList is off,
        /// because groups are then placed straight into the top level, and OnDeviceListRenamedSync
        /// then has nothing to rename.
        /// </summary>
        private TreeNode m_ListNode = null;
        /// <summary>
        /// These menu items are created once in the constructor and reused for every popup. OnPopup
        /// only toggles their Visible and Enabled flags for the selected node, and
        /// OnLocaleIdentifierChanged reloads their texts.
        /// </summary>
        private MenuItem AddMnu, AddDeviceGroupMnu, SeparatorMnu, SeparatorMnu2, SeparatorMnu3,
            SeparatorMnu4, SeparatorMnu5, SeparatorMnu6, ReadMnu, WriteMnu, OptionsMnu, DeleteMnu;
        MenuItem ResetPropertiesMnu, ResetDeviceMnu, ResetErrorsMnu, CancelTransactionMnu, CloneMnu;
        private MenuItem StartMonitorMnu, StopMonitorMnu, ConnectMnu, DisconnectMnu,
            ExpandAllMnu, CollapseAllMnu, ResetCountersMnu;
        /// <summary>
        /// Receives connect, disconnect, read, write and monitoring requests for the selected Tag.
        /// OnPopup also asks it whether the selection is connecting, connected or monitoring, and
        /// uses the answers to decide which commands to offer.
        /// </summary>
        GXTransactionManager m_TransactionManager = new GXTransactionManager();
        /// <summary>
        /// These flags are read only while nodes are being built. Their property setters rebuild
        /// the whole tree on a change, so existing nodes are never patched when one of them is
        /// toggled.
        /// </summary>
        bool m_ShowPropertyValue = false, m_ShowProperties = false, m_ShowNotifies = false;
        /// <summary>
        /// Read only by ReadItem and WriteItem. The other command handlers show their errors
        /// whatever this flag says.
        /// </summary>
        bool m_PopupErrorMessage = true;
        /// <summary>
        /// m_ShowContextMenu is checked on each popup, so changing it takes effect the next time
        /// the menu opens and needs no rebuild.
        /// </summary>
        bool m_ShowDeviceList = true, m_ShowPropertyGroups = true, m_ShowDevices = true,
            m_ShowDeviceGroups = true, m_ShowContextMenu = true;
        /// <summary>
        /// Swap nodes for fast item reach.
        /// </summary>
        System.Collections.Hashtable m_ObjectSwapNode = new Hashtable();
        /// <summary>
        /// Builds every context menu item and wires its Click handler, puts the items into one
        /// context menu and sets up the default image list. No nodes exist until a device list is
        /// assigned.
        /// </summary>
        public GXDevicesTreeView()
        {
            // The tooltip object must exist before MouseMove is hooked, because MouseMoved uses it
            // on the first mouse event.
            toolTip1 = new ToolTip();
            this.MouseMove += new MouseEventHandler(MouseMoved);
            AddMnu = new MenuItem(Quarinix.DeviceUICtrls.Properties.Resources.AddDeviceTxt);
            AddMnu.Click += new EventHandler(AddNewDevice);
            AddDeviceGroupMnu = new MenuItem(Quarinix.DeviceUICtrls.Properties.Resources.AddDeviceGroupTxt);
            AddDeviceGroupMnu.Click += new EventHandler(AddNewDeviceGroup);
            SeparatorMnu = new MenuItem("-");
            SeparatorMnu2 = new MenuItem("-");
            SeparatorMnu3 = new MenuItem("-");
            SeparatorMnu4 = new MenuItem("-");
            SeparatorMnu5 = new MenuItem("-");
            SeparatorMnu6 = new MenuItem("-");
            ReadMnu = new MenuItem(Quarinix.DeviceUICtrls.Properties.Resources.ReadTxt);
            ReadMnu.Click += new EventHandler(ReadItem);
            WriteMnu = new MenuItem(Quarinix.DeviceUICtrls.Properties.Resources.WriteTxt);
            WriteMnu.Click += new EventHandler(WriteItem);
            OptionsMnu = new MenuItem(Quarinix.DeviceUICtrls.Properties.Resources.OptionsTxt);
            OptionsMnu.Click += new EventHandler(OnOptions);
            DeleteMnu = new MenuItem(Quarinix.DeviceUICtrls.Properties.Resources.DeleteTxt);
            DeleteMnu.Click += new EventHandler(DeleteDevice);
            StartMonitorMnu = new MenuItem(Quarinix.DeviceUICtrls.Properties.Resources.StartMonitorTxt);
            StartMonitorMnu.Click += new EventHandler(StartMonitoring);
            StopMonitorMnu = new MenuItem(Quarinix.DeviceUICtrls.Properties.Resources.StopMonitorTxt);
            StopMonitorMnu.Click += new EventHandler(StopMonitoring);
            ResetPropertiesMnu = new MenuItem(Quarinix.DeviceUICtrls.Properties.Resources.ResetPropertiesTxt);
            ResetPropertiesMnu.Click += new EventHandler(ResetProperties);
            ResetErrorsMnu = new MenuItem(Quarinix.DeviceUICtrls.Properties.Resources.ResetErrorsTxt);
            ResetErrorsMnu.Click += new EventHandler(ResetErrors);
            ResetDeviceMnu = new MenuItem(Quarinix.DeviceUICtrls.Properties.Resources.ResetDeviceTxt);
            ResetDeviceMnu.Click += new EventHandler(ResetDevice);
            CancelTransactionMnu = new MenuItem(Quarinix.DeviceUICtrls.Properties.Resources.CancelTransactionTxt);
            CancelTransactionMnu.Click += new EventHandler(CancelTransaction);
            CloneMnu = new MenuItem(Quarinix.DeviceUICtrls.Properties.Resources.CloneTxt);
            CloneMnu.Click += new EventHandler(Clone);
            ConnectMnu = new MenuItem(Quarinix.DeviceUICtrls.Properties.Resources.ConnectTxt);
            ConnectMnu.Click += new EventHandler(Connect);
            DisconnectMnu = new MenuItem(Quarinix.DeviceUICtrls.Properties.Resources.DisconnectTxt);
            DisconnectMnu.Click += new EventHandler(Disconnect);
            ExpandAllMnu = new MenuItem(Quarinix.DeviceUICtrls.Properties.Resources.ExpandAllTxt);
            ExpandAllMnu.Click += new EventHandler(OnExpandAll);
            CollapseAllMnu = new MenuItem(Quarinix.DeviceUICtrls.Properties.Resources.CollapseAllTxt);
            CollapseAllMnu.Click += new EventHandler(OnCollapseAll);
            ResetCountersMnu = new MenuItem(Quarinix.DeviceUICtrls.Properties.Resources.ResetCountersTxt);
            ResetCountersMnu.Click += new EventHandler(ResetCounters);
            // The AddRange order below is the display order. Separators split the menu into
            // add/delete, connect, read/write, reset, monitoring, expand/collapse and
            // counters/options groups, and OnPopup hides some of them for some kinds of selection.
            this.ContextMenu = new ContextMenu();
            //Insert Group is not alwais allowed.
            if (m_ShowDeviceGroups)
            {
                // m_ShowDeviceGroups still has its initial value true while the constructor runs,
                // so this item is always added at construction time.
                this.ContextMenu.MenuItems.Add(this.AddDeviceGroupMnu);
            }
            this.ContextMenu.MenuItems.AddRange(new MenuItem[] 
            {
                this.AddMnu, this.DeleteMnu, this.SeparatorMnu,
                this.ConnectMnu, this.DisconnectMnu, this.SeparatorMnu5,
                this.ReadMnu, this.WriteMnu, SeparatorMnu4,
                this.ResetDeviceMnu, ResetPropertiesMnu, ResetErrorsMnu, CancelTransactionMnu,
                CloneMnu, this.SeparatorMnu2, 
                this.StartMonitorMnu, this.StopMonitorMnu, this.SeparatorMnu3,
                this.ExpandAllMnu, this.CollapseAllMnu, this.SeparatorMnu6,
                this.ResetCountersMnu, 
                this.OptionsMnu
            });

            //Show or hide menu items depending on the selected item.
            this.ContextMenu.Popup += new EventHandler(OnPopup);

            // Assigning null goes through the ImageList property setter below, which creates a new
            // list and loads the default images. The fixed image indexes used on nodes throughout
            // this class depend on that load order.
            ImageList = null;

            //Tooltips are disabled. Use SetToolTip instead.
            ShowNodeToolTips = false;
        }

        /// <summary>
        /// Catches Ctrl+F while the tree has focus. 0x100 is the Win32 WM_KEYDOWN message, so only
        /// the key-down message opens the dialog and not other messages that carry the same key
        /// data.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            try
            {
                //If button is pressed.
                if (keyData == (Keys.F | Keys.Control) && msg.Msg == 0x100)
                {
                    //Shows find dialog.
                    FindItem();
                    // Returning true marks the key as handled, so the base class and the form
                    // never see this Ctrl+F.
                    return true;
                }
            }
            catch (Exception ex)
            {
                // A failure while the find dialog is opening is shown to the user, and the key
                // then falls through to normal processing below.
                GXCommon.ShowError(ex);
            }
            // Every other key, and a Ctrl+F whose handling threw, goes through the normal TreeView
            // processing.
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Opens the find dialog modally, owned by this control, and passes the tree in so the
        /// dialog can work with this control.
        /// </summary>
        public void FindItem()
        {
            FindDlg dlg = new FindDlg(this);
            dlg.ShowDialog(this);
        }

        /// <summary>
        /// Tests whether the search text occurs in a value. When matchCase is false, both strings
        /// are lowered first. When wholeWord is false, any occurrence counts. When wholeWord is
        /// true, the whole value must equal the text.
        /// </summary>
        private bool Compare(string text, string value, bool matchCase, bool wholeWord)
        {
            if (!matchCase)
            {
                text = text.ToLower();
                value = value.ToLower();
            }
            if (!wholeWord)
            {
                // Substring test. Example: text "temp" and value "Room Temperature" with matchCase
                // off become "temp" and "room temperature", and LastIndexOf finds the text at 5,
                // so the value matches. An empty text matches every value, because LastIndexOf
                // never returns -1 for an empty string.
                return value.LastIndexOf(text) != -1;
            }
            // Whole-word mode compares the complete value and does not look for separate words.
            // "temp" against "room temperature" fails here, while "Temp" against "temp" passes
            // when matchCase is off, because the ignore-case flag is !matchCase.
            return string.Compare(text, value, !matchCase) == 0;
        }

        /// <summary>
        /// Each Find helper returns false when the object is of another kind. That lets FindByName
        /// chain them with || and lets MatchNode call one helper directly for a single target kind.
        /// </summary>
        private bool FindDeviceGroupName(string text, object group, bool matchCase, bool wholeWord)
        {
            if (!(group is GXDeviceGroup))
            {
                return false;
            }
            return Compare(text, ((GXDeviceGroup)group).Name, matchCase, wholeWord);
        }

        private bool FindDeviceName(string text, object dev, bool matchCase, bool wholeWord)
        {
            if (!(dev is GXDevice))
            {
                return false;
            }
            return Compare(text, ((GXDevice)dev).Name, matchCase, wholeWord);
        }

        private bool FindDeviceType(string text, object dev, bool matchCase, bool wholeWord)
        {
            if (!(dev is GXDevice))
            {
                return false;
            }
            return Compare(text, ((GXDevice)dev).DeviceType, matchCase, wholeWord);
        }


        /// <summary>
        /// Tables and categories are matched on DisplayName. Devices and device groups are matched
        /// on Name.
        /// </summary>
        private bool FindTableName(string text, object table, bool matchCase, bool wholeWord)
        {
            if (!(table is GXTable))
            {
                return false;
            }
            return Compare(text, ((GXTable)table).DisplayName, matchCase, wholeWord);
        }

        private bool FindCategoryName(string text, object cat, bool matchCase, bool wholeWord)
        {
            if (!(cat is GXCategory))
            {
                return false;
            }
            return Compare(text, ((GXCategory)cat).DisplayName, matchCase, wholeWord);
        }

        private bool FindPropertyName(string text, object prop, bool matchCase, bool wholeWord)
        {
            if (!(prop is GXProperty))
            {
                return false;
            }
            return Compare(text, ((GXProperty)prop).DisplayName, matchCase, wholeWord);
        }


        /// <summary>
        /// Matches the text of a property's current value. The value comes from GetValue(true) and
        /// is turned into text with Convert.ToString.
        /// </summary>
        private bool FindPropertyValue(string text, object prop, bool matchCase, bool wholeWord)
        {
            // Properties whose parent's parent is a table are skipped, so only properties outside
            // tables can match by value. ShowAvailableProperty likewise shows values only for
            // properties that have no table.
            if (!(prop is GXProperty) || ((GXProperty)prop).Parent.Parent is GXTable)
            {
                return false;
            }
            // A property with no value is compared as an empty text.
            return Compare(text, Convert.ToString(((GXProperty)prop).GetValue(true)), matchCase, wholeWord);
        }

        /// <summary>
        /// Tries the kinds in order: group, device, table, category, property. At most one of them
        /// can apply to a given object, so the order only saves calls.
        /// </summary>
        private bool FindByName(string text, object param, bool matchCase, bool wholeWord)
        {
            if (FindDeviceGroupName(text, param, matchCase, wholeWord) ||
                FindDeviceName(text, param, matchCase, wholeWord) ||
                FindTableName(text, param, matchCase, wholeWord) ||
                FindCategoryName(text, param, matchCase, wholeWord) ||
                FindPropertyName(text, param, matchCase, wholeWord))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// The only value search is on property values, so groups, devices, tables and categories
        /// never match a value search.
        /// </summary>
        private bool FindByValue(string text, object param, bool matchCase, bool wholeWord)
        {
            if (FindPropertyValue(text, param, matchCase, wholeWord))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests a single node, not its children. It returns the node when its Tag matches the text
        /// for the requested target kind, and null otherwise. Find calls it for each node it
        /// visits.
        /// </summary>
        public TreeNode MatchNode(TreeNode node, string text, FindTargetType type,
                            bool matchCase, bool wholeWord)
        {
            //If nothing content.
            if (node.Tag == null)
            {
                // A node without a Tag has no model object to compare, so it never matches any
                // target kind.
                return null;
            }
            object value = node.Tag;
            switch (type)
            {
                case FindTargetType.All:
                    // All tries the name searches first and then the value search, so a property
                    // matches whether its display name or its value text contains the text.
                    if (FindByName(text, value, matchCase, wholeWord) ||
                        FindByValue(text, value, matchCase, wholeWord))
                    {
                        return node;
                    }
                    break;
                case FindTargetType.Name:
                    if (FindByName(text, value, matchCase, wholeWord))
                    {
                        return node;
                    }
                    break;
                case FindTargetType.Value:
                    if (FindByValue(text, value, matchCase, wholeWord))
                    {
                        return node;
                    }
                    break;
                case FindTargetType.DeviceGroupName:
                    if (FindDeviceGroupName(text, value, matchCase, wholeWord))
                    {
                        return node;
                    }
                    break;
                case FindTargetType.DeviceName:
                    if (FindDeviceName(text, value, matchCase, wholeWord))
                    {
                        return node;
                    }
                    break;
                case FindTargetType.DeviceType:
                    if (FindDeviceType(text, value, matchCase, wholeWord))
                    {
                        return node;
                    }
                    break;
                case FindTargetType.TableName:
                    if (FindTableName(text, value, matchCase, wholeWord))
                    {
                        return node;
                    }
                    break;
                case FindTargetType.CategoryName:
                    if (FindCategoryName(text, value, matchCase, wholeWord))
                    {
                        return node;
                    }
                    break;
                 case FindTargetType.PropertyName:
                    if (FindPropertyName(text, value, matchCase, wholeWord))
                    {
                        return node;
                    }
                    break;
                // The type is the name of the value type of the property, as Double.
                case FindTargetType.PropertyType:
                    // A property without a value type is skipped before its Name is read. The type
                    // name is compared the same way as any other text.
                    if (value is GXProperty && ((GXProperty)value).ValueType != null &&
                        Compare(text, ((GXProperty)value).ValueType.Name, matchCase, wholeWord))
                    {
                        return node;
                    }
                    break;
                case FindTargetType.PropertyValue:
                    if (FindPropertyValue(text, value, matchCase, wholeWord))
                    {
                        return node;
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// Starts a fresh search that skips no nodes.
        /// </summary>
        public TreeNode Find(TreeNode startToFind, string text, FindTargetType type, bool matchCase, bool wholeWord)
        {
            return Find(startToFind, text, type, matchCase, wholeWord, new ArrayList());
        }

        /// <summary>
        /// Returns the first matching node at or below startToFind, or under the first top-level
        /// node when startToFind is null. Nodes found earlier can be passed in skipList, and they
        /// are then passed over so the search moves on to later matches.
        /// </summary>
        public TreeNode Find(TreeNode startToFind, string text, FindTargetType type, 
                                bool matchCase, bool wholeWord, ArrayList skipList)
        {
            // With no nodes there is nothing to search, and the Nodes[0] lookup further down would
            // fail.
            if (Nodes.Count == 0)
            {
                return null;
            }
            // The text is lowered once here. Compare lowers both sides again when matchCase is
            // false, so the result is the same either way.
            if (!matchCase)
            {
                text = text.ToLower();
            }
            //If we want to find all device groups.
            if (type == FindTargetType.DeviceGroupName && !this.ShowDeviceList)
            {
                // Group-name search while the list node is hidden: groups then sit at the top
                // level, so the walk starts at the children of startToFind, or at the top-level
                // nodes when it is null. Only nodes whose Tag is a device group are visited.
                TreeNodeCollection nodes = null;
                if (startToFind != null)
                {
                    nodes = startToFind.Nodes;
                }
                else
                {
                    nodes = Nodes;
                }
                // Nodes of other kinds at this level are skipped entirely, so nothing below a
                // device is searched in this mode.
                foreach (TreeNode node in nodes)
                {
                    if (node.Tag is GXDeviceGroup)
                    {
                        TreeNode match = MatchNode(node, text, type, matchCase, wholeWord);
                        if (match != null && !skipList.Contains(match))
                        {
                            return match;
                        }
                        // When a group itself does not match, its child groups are searched
                        // through the overload that starts with an empty skip list.
                        foreach (TreeNode sub in node.Nodes)
                        {
                            if (sub.Tag is GXDeviceGroup)
                            {
                                TreeNode subMatch = Find(sub, text, type, matchCase, wholeWord);
                                if (subMatch != null && !skipList.Contains(subMatch))
                                {
                                    return subMatch;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // With no starting node, the search starts at the first top-level node. When the
                // list node is shown, that is the list node, which is the only top-level node.
                if (startToFind == null)
                {
                    startToFind = Nodes[0];
                }
                // The start node is tested before its children, so the walk is depth-first
                // pre-order and a parent always wins over its descendants.
                TreeNode match = MatchNode(startToFind, text, type, matchCase, wholeWord);
                if (match != null && !skipList.Contains(match))
                {
                    return match;
                }
                // Each child subtree is searched in turn with the same skip list. The first
                // subtree that returns a node ends the search.
                foreach (TreeNode node in startToFind.Nodes)
                {
                    if ((match = Find(node, text, type, matchCase, wholeWord, skipList)) != null)
                    {
                        return match;
                    }
                }
            }
            // Reached only when the start node and every node below it fail to match or are in the
            // skip list.
            return null;
        }

        /// <summary>
        /// Get/Set ImageList.
        /// </summary>
        public ImageList ImageList
        {
            // Returns the base image list unchanged. The getter adds nothing.
            get
            {
                return base.ImageList;
            }
            set
            {
                // Null is never stored. It is replaced by a fresh list filled with the default
                // images, so the fixed image indexes used on nodes always point to a loaded image.
                if (value == null)
                {
                    base.ImageList = new ImageList();
                    GXDevicesTreeView.LoadDefaultImages(this.GetType().Assembly, base.ImageList.Images);
                }
                else
                {
                    base.ImageList = value;
                }
            }
        }

        /// <summary>
        /// Fills an image collection in a fixed order, and that order defines the image indexes the
        /// rest of the class uses: 1 list, 3 device group, 5 disconnected device, 6 connected, 7
        /// monitoring, 8 device error, 9 dirty, 10 reading, 11 writing, 15 category, 17 table, 19
        /// property, 20 property error, 21 property changed, 22 notifies. Inserting or removing an
        /// image shifts every index after it.
        /// </summary>
        public static void LoadDefaultImages(Assembly assembly, ImageList.ImageCollection images)
        {
            // Index 0 is added as it comes from the resources, without the transparency step that
            // every other image gets.
            images.Add(Quarinix.DeviceUICtrls.Properties.Resources.ActiveServerMask);
            Bitmap bp = Quarinix.DeviceUICtrls.Properties.Resources.DeviceList;
            // Each bitmap is made transparent before it is added, so its background does not show
            // behind the node text.
            bp.MakeTransparent();
            images.Add(bp);
            bp = Quarinix.DeviceUICtrls.Properties.Resources.DeviceListError;
            bp.MakeTransparent();
            images.Add(bp);
            bp = Quarinix.DeviceUICtrls.Properties.Resources.DeviceGroup;
            bp.MakeTransparent();
            images.Add(bp);
            bp = Quarinix.DeviceUICtrls.Properties.Resources.DeviceGroupError;
            bp.MakeTransparent();
            images.Add(bp);
            bp = Quarinix.DeviceUICtrls.Properties.Resources.DeviceDisconnect;
            bp.MakeTransparent();
            images.Add(bp);
            bp = Quarinix.DeviceUICtrls.Properties.Resources.DeviceConnected;
            bp.MakeTransparent();
            images.Add(bp);
            bp = Quarinix.DeviceUICtrls.Properties.Resources.DeviceMonitor;
            bp.MakeTransparent();
            images.Add(bp);
            bp = Quarinix.DeviceUICtrls.Properties.Resources.DeviceError;
            bp.MakeTransparent();
            images.Add(bp);
            bp = Quarinix.DeviceUICtrls.Properties.Resources.DeviceDirty;
            bp.MakeTransparent();
            images.Add(bp);
            bp = Quarinix.DeviceUICtrls.Properties.Resources.DeviceRead;
            bp.MakeTransparent();
            images.Add(bp);
            bp = Quarinix.DeviceUICtrls.Properties.Resources.DeviceWrite;
            bp.MakeTransparent();
            images.Add(bp);
            bp = Quarinix.DeviceUICtrls.Properties.Resources.ScheduleItemOn;
            bp.MakeTransparent();
            images.Add(bp);
            bp = Quarinix.DeviceUICtrls.Properties.Resources.ScheduleItemExecute;
            bp.MakeTransparent();
            images.Add(bp);
            bp = Quarinix.DeviceUICtrls.Properties.Resources.DeviceCategories;
            bp.MakeTransparent();
            images.Add(bp);
            bp = Quarinix.DeviceUICtrls.Properties.Resources.DeviceCategory;
            // The category image is the only one given an explicit key color, magenta, instead of
            // the default transparent color.
            bp.MakeTransparent(Color.FromArgb(255, 0, 255));
            images.Add(bp);
            bp = Quarinix.DeviceUICtrls.Properties.Resources.DeviceTables;
            bp.MakeTransparent();
            images.Add(bp);
            bp = Quarinix.DeviceUICtrls.Properties.Resources.DeviceTable;
            bp.MakeTransparent();
            images.Add(bp);
            bp = Quarinix.DeviceUICtrls.Properties.Resources.DeviceProperties;
            bp.MakeTransparent();
            images.Add(bp);
            bp = Quarinix.DeviceUICtrls.Properties.Resources.DeviceProperty;
            bp.MakeTransparent();
            images.Add(bp);
            bp = Quarinix.DeviceUICtrls.Properties.Resources.DevicePropertyError;
            bp.MakeTransparent();
            images.Add(bp);
            bp = Quarinix.DeviceUICtrls.Properties.Resources.DevicePropertyChanged2;
            bp.MakeTransparent();
            images.Add(bp);
            bp = Quarinix.DeviceUICtrls.Properties.Resources.DeviceNotifies;
            bp.MakeTransparent();
            images.Add(bp);
            bp = Quarinix.DeviceUICtrls.Properties.Resources.DatabaseItem;
            bp.MakeTransparent();
            images.Add(bp);
        }

        /// <summary>
        /// Show popup message on error.
        /// </summary>
        [Category("Behavior"), Description("Show popup message on error.")]
        public bool PopupErrorMessage
        {
            get
            {
                return m_PopupErrorMessage;
            }
            set
            {
                m_PopupErrorMessage = value;
            }
        }

        /// <summary>
        /// Adds a node for one property under the given node and registers it in the map. The icon,
        /// and the value text when values are shown, are then set by calling PropertyChanged
        /// directly with the property's current status.
        /// </summary>
        private void ShowAvailableProperty(GXProperty prop, TreeNode root)
        {
            int id = prop.ID;
            TreeNode node;
            // The value is added to the text only for properties outside tables. Example: a
            // property shown as "Voltage" whose value is 230 becomes "Voltage 230".
            if (m_ShowPropertyValue && prop.Table == null)
            {
                node = root.Nodes.Add(prop.DisplayName + " " + prop.GetValue(true));
            }
            else
            {
                node = root.Nodes.Add(prop.DisplayName);
            }
            node.Tag = prop;
            // The map entry must be in place before PropertyChanged runs, because that method
            // looks the node up by the property and returns without doing anything when no node is
            // found.
            m_ObjectSwapNode[prop] = node;
            // This is a direct, synchronous call. It runs on the thread that is building the tree,
            // and it uses the property's Status to pick icon 19, 20 or 21.
            PropertyChanged(this, new GXPropertyEventArgs(prop, prop.Status));
        }

        /// <summary>
        /// Show available properties.
        /// </summary>
        private void ShowAvailableProperties(GXPropertyCollection props, TreeNode root)
        {
            // Property nodes are built only when ShowProperties is on. The properties are still
            // skipped here rather than by the caller.
            if (!m_ShowProperties)
            {
                return;
            }
            foreach (GXProperty prop in props)
            {
                ShowAvailableProperty(prop, root);
            }
        }

        /// <summary>
        /// Adds a table node with icon 17 and registers it. Table properties get no nodes in this
        /// method.
        /// </summary>
        private void ShowAvailableTable(GXTable table, TreeNode root)
        {
            int id = table.ID;
            TreeNode node = root.Nodes.Add(table.DisplayName);
            node.Tag = table;
            node.SelectedImageIndex = node.ImageIndex = 17;
            m_ObjectSwapNode[table] = node;
        }

        private void ShowAvailableTables(GXTableCollection tables, TreeNode root)
        {
            // Tables are hidden together with categories under the single ShowPropertyGroups flag.
            if (!m_ShowPropertyGroups)
            {
                return;
            }
            foreach (GXTable table in tables)
            {
                ShowAvailableTable(table, root);
            }
        }

        /// <summary>
        /// Adds a category node with icon 15, registers it, and then adds the category's properties
        /// under it when ShowProperties is on.
        /// </summary>
        private void ShowAvailableCategory(GXCategory cat, TreeNode root)
        {            
            TreeNode node = root.Nodes.Add(cat.DisplayName);
            node.Tag = cat;
            int id = cat.ID;
            node.SelectedImageIndex = node.ImageIndex = 15;
            m_ObjectSwapNode[cat] = node;
            ShowAvailableProperties(cat.Properties, node);
        }

        private void ShowAvailableCategories(GXCategoryCollection cats, TreeNode root)
        {
            if (!m_ShowPropertyGroups)
            {
                return;
            }
            foreach (GXCategory cat in cats)
            {
                ShowAvailableCategory(cat, root);
            }
            // After all categories are added, the node that holds them (the device node or the
            // notifies node) is fully expanded, so its categories and properties are visible at
            // once.
            root.ExpandAll();
        }

        /// <summary>
        /// Show device.
        /// </summary>
        private TreeNode ShowAvailableDevice(GXDevice device, TreeNode root)
        {
            // Builds the device node with its categories and tables, and with an extra notifies
            // subtree when ShowNotifies is on. The device node gets no icon here. Its icon is set
            // later by the state refresh queued at the end of this method.
            TreeNode node = root.Nodes.Add(device.Name);
            node.Tag = device;
            m_ObjectSwapNode[device] = node;
            // Categories are added before tables, so category nodes always come first under a
            // device.
            ShowAvailableCategories(device.Categories, node);
            ShowAvailableTables(device.Tables, node);
            if (m_ShowNotifies)
            {
                // The notifies node holds the device's event categories and tables. It reuses the
                // same builders, so the ShowPropertyGroups and ShowProperties flags apply to it
                // too.
                node = node.Nodes.Add(Quarinix.DeviceUICtrls.Properties.Resources.NotifyCategoriesTxt);
                // Index 22 is the notifies image. It is set here because the shared builders only
                // set images for category and table nodes.
                node.SelectedImageIndex = node.ImageIndex = 22;
                // The node is mapped by the device's Events object, so OnPopup and the menu
                // handlers treat a selected notifies node as events (isNotify).
                node.Tag = device.Events;
                m_ObjectSwapNode[device.Events] = node;
                ShowAvailableCategories(device.Events.Categories, node);
                ShowAvailableTables(device.Events.Tables, node);
            }
            // Queues a state refresh for the device, which picks its connection icon. OnUpdated
            // queues it only when the window handle exists, so a device built before the handle
            // exists keeps the default image until a later event arrives.
            OnUpdated(this, new GXDeviceEventArgs(device, device.Status));
            return node;
        }

        /// <summary>
        /// Show device list.
        /// </summary>
        private void ShowAvailableDevices(GXDeviceCollection devs, TreeNode root)
        {
            // Devices are left out completely when ShowDevices is off, so the groups then show
            // only their subgroups.
            if (m_ShowDevices)
            {
                foreach (GXDevice dev in devs)
                {
                    ShowAvailableDevice(dev, root);
                }
            }
        }

        /// <summary>
        /// Show device group.
        /// </summary>
        private TreeNode ShowAvailableDeviceGroup(GXDeviceGroup group, TreeNodeCollection nodes, bool showDevices)
        {
            // Adds a group node with icon 3, registers it, adds its devices when asked, and then
            // recurses into its subgroups with the same showDevices value.
            TreeNode node = nodes.Add(group.Name);
            node.Tag = group;
            node.SelectedImageIndex = node.ImageIndex = 3;
            m_ObjectSwapNode[group] = node;
            if (showDevices)
            {
                ShowAvailableDevices(group.Devices, node);
            }
            // Subgroups are added after the group's devices, so under a group the device nodes
            // come before the subgroup nodes.
            ShowAvailableDeviceGroups(group.DeviceGroups, node.Nodes, showDevices);
            return node;
        }

        private void ShowAvailableDeviceGroups(GXDeviceGroupCollection groups, TreeNodeCollection nodes, bool showDevices)
        {
            foreach (GXDeviceGroup group in groups)
            {
                ShowAvailableDeviceGroup(group, nodes, showDevices);
            }
        }

        /// <summary>
        /// Collects the Tags of expanded nodes, descending only into nodes that are themselves
        /// expanded. A node that is expanded under a collapsed parent is therefore not remembered,
        /// and it comes back collapsed after a rebuild.
        /// </summary>
        private void GetExpandedItems(TreeNodeCollection nodes, System.Collections.ArrayList list)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.IsExpanded)
                {
                    list.Add(node.Tag);
                    GetExpandedItems(node.Nodes, list);
                }
            }
        }

        /// <summary>
        /// Update tree after new device is inserted or deleted.
        /// </summary>
        protected void UpdateTree(bool notifySelect)
        {
            // Rebuilds every node from m_List. It keeps expansion and selection by remembering
            // model objects rather than nodes, because all nodes are replaced. Any failure is
            // rethrown with a prefixed message after the update lock and the selection handler are
            // restored.
            try
            {
                if (m_List == null)
                {
                    return;
                }
                // The map is emptied here, and the rebuild below fills it again with the new
                // nodes. Old nodes must not stay reachable through the map.
                m_ObjectSwapNode.Clear();
                // BeginUpdate stops redrawing while the nodes are replaced. Every path out of this
                // method, the catch block included, calls EndUpdate.
                BeginUpdate();
                if (notifySelect)
                {
                    // While nodes are removed and re-selected, AfterSelect must not write the
                    // selection back to the list. Only callers that already have the handler
                    // attached pass true.
                    AfterSelect -= new TreeViewEventHandler(OnAfterSelect);
                }
                //Remember expanded items.
                ArrayList list = new ArrayList();
                TreeNode expanded = (TreeNode)m_ObjectSwapNode[m_List];
                TreeNodeCollection nodes = null;
                if (expanded != null)
                {
                    if (expanded.IsExpanded)
                    {
                        list.Add(expanded.Tag);
                    }
                    nodes = expanded.Nodes;

                }
                else
                {
                    nodes = Nodes;
                }
                // Expansion is read from the current nodes before they are cleared. The list holds
                // model objects, so it stays valid after the nodes are gone.
                GetExpandedItems(nodes, list);
                // Clearing the nodes also drops the current selection. The selection is restored
                // further down from the list's SelectedItem.
                Nodes.Clear();
                if (this.ShowDeviceList)
                {

                    // The list node uses image 1 both normally and when selected, and it holds the
                    // list itself as its Tag.
                    m_ListNode = new TreeNode(m_List.Name, 1, 1);
                    m_ListNode.Tag = m_List;
                    m_ObjectSwapNode[m_List] = m_ListNode;
                    //Add device groups and it's devices.
                    ShowAvailableDeviceGroups(m_List.DeviceGroups, m_ListNode.Nodes, true);
                    // The list node is added to the tree only after its whole subtree has been
                    // built under it.
                    Nodes.Add(m_ListNode);
                    // The list node is always expanded, whatever its state was before the rebuild.
                    m_ListNode.Expand();
                }
                else
                {
                    // With the list node hidden, groups go straight into the top level, so
                    // m_ListNode must be null for the rename handler.
                    m_ListNode = null;
                    //Add device groups and it's devices.
                    ShowAvailableDeviceGroups(m_List.DeviceGroups, Nodes, true);
                }

                //Expand old expanded nodes.            
                foreach (object it in list)
                {
                    // Each remembered object is looked up in the rebuilt map. Objects that no
                    // longer have a node are skipped.
                    expanded = (TreeNode)m_ObjectSwapNode[it];
                    if (expanded != null)
                    {
                        expanded.Expand();
                    }
                }
                // The selection is taken from the list and not from the old tree, so the list
                // stays the source of truth for what is selected.
                object si = m_List.SelectedItem;
                if (si != null)
                {
                    expanded = (TreeNode)m_ObjectSwapNode[si];
                    if (expanded != null)
                    {
                        this.SelectedNode = expanded;
                        // EnsureVisible expands parents and scrolls as needed, so the restored
                        // selection is on screen.
                        expanded.EnsureVisible();
                    }
                }
                // Redrawing resumes before AfterSelect is attached again, so the rebuild raises no
                // selection change toward the list.
                EndUpdate();
                if (notifySelect)
                {
                    AfterSelect += new TreeViewEventHandler(OnAfterSelect);
                }
            }
            catch (Exception ex)
            {
                // The catch block restores the same state as the normal path, so a failed rebuild
                // does not leave the control frozen or leave selection sync switched off.
                EndUpdate();
                if (notifySelect)
                {
                    AfterSelect += new TreeViewEventHandler(OnAfterSelect);
                }
                // The original exception is wrapped in a new exception that keeps only its
                // message. Callers see the "UpdateTree failed." text and lose the inner exception.
                throw new Exception("UpdateTree failed. " + ex.Message);
            }
        }

        /// <summary>
        /// Runs every time the context menu opens. It first resets all items to visible, then
        /// classifies the selected Tag and sets Visible and Enabled for each kind of selection:
        /// list, device-like item, group, device collection, events, or anything else.
        /// </summary>
        private void OnPopup(object sender, EventArgs e)
        {
            //Hide all menu items if context menu is not used.
            if (!m_ShowContextMenu)
            {
                // Hiding every item leaves an empty menu, so right-clicking shows nothing while
                // ShowContextMenu is off.
                foreach (MenuItem it in this.ContextMenu.MenuItems)
                {
                    it.Visible = false;
                }
                return;
            }
            // Items hidden for one kind of selection are made visible again first. Without this,
            // an item hidden on an earlier popup would stay hidden.
            foreach (MenuItem it in this.ContextMenu.MenuItems)
            {
                it.Visible = true;
            }
            object selected = null;
            if (this.SelectedNode != null)
            {
                selected = SelectedNode.Tag;
            }
            // AddDeviceGroupMnu.Enabled is assigned again further down, so in the end only the
            // list or a group can add a group. ResetCountersMnu keeps this value and is enabled
            // whenever a node is selected.
            ResetCountersMnu.Enabled = AddDeviceGroupMnu.Enabled = selected != null ? true : false;
            bool isList = selected != null && selected is GXDeviceList;
            // Adding a device is not offered on the list node, which has no device collection of
            // its own.
            AddMnu.Visible = !isList && selected != null;
            // Categories, tables and properties count as device items. Connect, read, write and
            // monitoring on them go to the transaction manager with that item as the target.
            bool isDevice = selected != null && (selected is GXDevice || selected is GXCategory ||
                selected is GXTable || selected is GXProperty);
            bool isGroup = selected != null && (selected is GXDeviceGroup);
            bool isDevices = selected != null && selected is GXDeviceCollection;
            bool isNotify = selected != null && selected is GXEvents;
            // Event nodes hide the separators around add/delete and around monitoring.
            SeparatorMnu3.Visible = SeparatorMnu.Visible = !isNotify;
            DeleteMnu.Enabled = isDevice ? true : isGroup ? true : false;
            // Expand and collapse are offered on nodes that have children, that is the list,
            // groups, devices and events.
            CollapseAllMnu.Enabled = ExpandAllMnu.Enabled = (isList || isGroup || selected is GXDevice || isNotify)
                && !isDevices;
            AddDeviceGroupMnu.Enabled = isList ? true : isGroup ? true : false;
            AddMnu.Enabled = isGroup || isDevices || selected is GXDevice;
            // Asked for every selection, but used only in the device branch below.
            bool isConnecting = m_TransactionManager.IsConnecting(selected);
            if (isDevice)
            {
                bool isConnected = m_TransactionManager.IsConnected(selected);
                bool isMonitoring = m_TransactionManager.IsMonitoring(selected);
                // Connect is shown only when the device is neither connecting nor connected.
                // Example: while a device is connecting, both Connect and Disconnect are hidden
                // and Read and Write are disabled.
                ConnectMnu.Visible = !isConnecting && !isConnected;
                // Read, Write and Disconnect depend on one flag, so a disconnected device cannot
                // be read or written from the menu.
                ReadMnu.Enabled = WriteMnu.Enabled = DisconnectMnu.Visible = isConnected;
                CancelTransactionMnu.Enabled = CloneMnu.Enabled = ConnectMnu.Enabled = DisconnectMnu.Enabled =
                    ResetPropertiesMnu.Enabled = ResetDeviceMnu.Enabled = ResetErrorsMnu.Enabled =
                    OptionsMnu.Enabled = StopMonitorMnu.Enabled = StartMonitorMnu.Enabled = true;
                // This assignment replaces the earlier DeleteMnu setting, so a device that is
                // connecting or monitoring cannot be deleted.
                DeleteMnu.Enabled = !isConnecting && !isMonitoring;
                //If there is table property.
                if (selected is GXProperty && ((GXProperty)selected).Table != null)
                {
                    // The options dialog is not offered for a property that belongs to a table.
                    OptionsMnu.Enabled = false;
                }
            }
            else if (isGroup)
            {
                // Groups offer all transaction commands, and both Connect and Disconnect are
                // visible, because a group stands for many devices that may be in different
                // states. Cloning applies only to single devices.
                CloneMnu.Enabled = false;
                CancelTransactionMnu.Enabled = ResetPropertiesMnu.Enabled = ResetDeviceMnu.Enabled =
                  ResetErrorsMnu.Enabled = DisconnectMnu.Visible = ConnectMnu.Visible = ReadMnu.Enabled =
                  WriteMnu.Enabled = OptionsMnu.Enabled = StopMonitorMnu.Enabled = StartMonitorMnu.Enabled =
                   true;
                StopMonitorMnu.Visible = true;
            }
            else if (isDevices)
            {
                // A device collection selection hides almost every command. Add remains available,
                // because AddMnu.Enabled was set true for collections above.
                DeleteMnu.Visible = SeparatorMnu2.Visible = SeparatorMnu3.Visible =
                SeparatorMnu4.Visible = SeparatorMnu5.Visible = SeparatorMnu6.Visible = false;
                OptionsMnu.Visible = CollapseAllMnu.Visible = ExpandAllMnu.Visible = ReadMnu.Visible =
                WriteMnu.Visible = false;
                CancelTransactionMnu.Visible = CloneMnu.Visible = ResetPropertiesMnu.Visible =
                ResetDeviceMnu.Visible = ResetErrorsMnu.Visible = StopMonitorMnu.Visible =
                StartMonitorMnu.Visible = false;
                ResetCountersMnu.Visible = AddDeviceGroupMnu.Visible = CancelTransactionMnu.Visible =
                    false;

            }
            else if (isNotify)
            {
                // Events offer no connection or transaction commands. Expand and collapse are
                // still enabled for them.
                DisconnectMnu.Visible = ConnectMnu.Visible = StopMonitorMnu.Visible = StartMonitorMnu.Visible = false;
                CancelTransactionMnu.Enabled = CloneMnu.Enabled = OptionsMnu.Enabled = ResetPropertiesMnu.Enabled = ResetDeviceMnu.Enabled =
                     ResetErrorsMnu.Enabled = DisconnectMnu.Enabled = ConnectMnu.Enabled = ReadMnu.Enabled =
                    WriteMnu.Enabled = StopMonitorMnu.Enabled = StartMonitorMnu.Enabled = false;
            }
            else
            {
                // This branch covers the list node and the case where nothing is selected.
                // Commands are enabled only when something is selected, and Options is enabled
                // only for the list.
                DisconnectMnu.Visible = ConnectMnu.Visible = StopMonitorMnu.Visible = StartMonitorMnu.Visible = true;
                ResetPropertiesMnu.Enabled = ResetDeviceMnu.Enabled =
                 ResetErrorsMnu.Enabled = DisconnectMnu.Enabled = ConnectMnu.Enabled = ReadMnu.Enabled =
                WriteMnu.Enabled = StopMonitorMnu.Enabled = StartMonitorMnu.Enabled = selected != null;
                CancelTransactionMnu.Enabled = CloneMnu.Enabled = false;
                OptionsMnu.Enabled = isList;
            }
        }

        /// <summary>
        /// Connect device.
        /// </summary>
        private void Connect(object sender, EventArgs e)
        {
            // The selected Tag is passed as it is. The transaction manager works out what
            // connecting means for a list, group, device or device part. Any failure, including
            // having no selected node, is shown as an error.
            try
            {
                m_TransactionManager.Connect(this.SelectedNode.Tag);
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Disconnect device.
        /// </summary>
        private void Disconnect(object sender, EventArgs e)
        {
            try
            {
                m_TransactionManager.Disconnect(this.SelectedNode.Tag);
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Collapse current item.
        /// </summary>
        private void OnCollapseAll(object sender, EventArgs e)
        {
            try
            {
                // Collapses only the selected node. The expand command further down uses ExpandAll
                // and opens the whole subtree.
                SelectedNode.Collapse();
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Expand all.
        /// </summary>
        private void OnExpandAll(object sender, EventArgs e)
        {
            try
            {
                SelectedNode.ExpandAll();
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// A list or a group resets itself, and a device resets itself. A table, category or
        /// property resets its owning device, so resetting any part of a device resets the whole
        /// device.
        /// </summary>
        private void ResetDevice(object sender, EventArgs e)
        {
            try
            {
                if (this.SelectedNode.Tag is GXDeviceList)
                {
                    m_List.Reset(ResetTypes.Device);
                }
                else if (this.SelectedNode.Tag is GXDeviceGroup)
                {
                    ((GXDeviceGroup)(this.SelectedNode.Tag)).Reset(ResetTypes.Device);
                }
                else if (this.SelectedNode.Tag is GXDevice)
                {
                    ((GXDevice)(this.SelectedNode.Tag)).Reset(ResetTypes.Device);
                }
                else if (this.SelectedNode.Tag is GXTable)
                {
                    ((GXTable)(this.SelectedNode.Tag)).Device.Reset(ResetTypes.Device);
                }
                else if (this.SelectedNode.Tag is GXCategory)
                {
                    ((GXCategory)(this.SelectedNode.Tag)).Device.Reset(ResetTypes.Device);
                }
                else if (this.SelectedNode.Tag is GXProperty)
                {
                    ((GXProperty)(this.SelectedNode.Tag)).Device.Reset(ResetTypes.Device);
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Here, unlike ResetDevice, a table or property resets only its own errors, and a category
        /// resets the errors of its properties. The device is not reset.
        /// </summary>
        private void ResetErrors(object sender, EventArgs e)
        {
            try
            {
                if (this.SelectedNode.Tag is GXDeviceList)
                {
                    m_List.Reset(ResetTypes.Errors);
                }
                else if (this.SelectedNode.Tag is GXDeviceGroup)
                {
                    ((GXDeviceGroup)(this.SelectedNode.Tag)).Reset(ResetTypes.Errors);
                }
                else if (this.SelectedNode.Tag is GXDevice)
                {
                    ((GXDevice)(this.SelectedNode.Tag)).Reset(ResetTypes.Errors);
                }
                else if (this.SelectedNode.Tag is GXTable)
                {
                    ((GXTable)(this.SelectedNode.Tag)).Reset(ResetTypes.Errors);
                }
                else if (this.SelectedNode.Tag is GXCategory)
                {
                    ((GXCategory)(this.SelectedNode.Tag)).Properties.Reset(ResetTypes.Errors);
                }
                else if (this.SelectedNode.Tag is GXProperty)
                {
                    ((GXProperty)(this.SelectedNode.Tag)).Reset(ResetTypes.Errors);
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Cancel current data transactions.
        /// </summary>
        private void CancelTransaction(object sender, EventArgs e)
        {
            // Cancelling is done by the same ResetTypes.Device reset as ResetDevice, and it
            // applies to the owning device for a category, table or property.
            try
            {
                if (this.SelectedNode.Tag is GXDeviceList)
                {
                    m_List.Reset(ResetTypes.Device);
                }
                else if (this.SelectedNode.Tag is GXDeviceGroup)
                {
                    ((GXDeviceGroup)(this.SelectedNode.Tag)).Reset(ResetTypes.Device);
                }
                else if (this.SelectedNode.Tag is GXDevice)
                {
                    ((GXDevice)(this.SelectedNode.Tag)).Reset(ResetTypes.Device);
                }
                else if (this.SelectedNode.Tag is GXCategory)
                {
                    ((GXCategory)(this.SelectedNode.Tag)).Device.Reset(ResetTypes.Device);
                }
                else if (this.SelectedNode.Tag is GXTable)
                {
                    ((GXTable)(this.SelectedNode.Tag)).Device.Reset(ResetTypes.Device);
                }
                else if (this.SelectedNode.Tag is GXProperty)
                {
                    ((GXProperty)(this.SelectedNode.Tag)).Device.Reset(ResetTypes.Device);
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Only a device can be cloned. Any other selection does nothing, and OnPopup disables the
        /// item for groups and events.
        /// </summary>
        private void Clone(object sender, EventArgs e)
        {
            try
            {
                if (this.SelectedNode.Tag is GXDevice)
                {
                    // The clone goes to the device properties dialog together with the original's
                    // Parent.Parent, the same object OnAdded uses to find a device's parent node,
                    // and the list.
                    GXDevice dev = ((GXDevice)(this.SelectedNode.Tag)).Clone();
                    DevicePropertiesDialog dlg = new DevicePropertiesDialog(
                        dev,
                        ((GXDevice)(this.SelectedNode.Tag)).Parent.Parent,
                        m_List);
                    dlg.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Reset device to its default state.
        /// </summary>
        private void ResetProperties(object sender, EventArgs e)
        {
            // Unlike the other reset handlers, this one has no branch for device groups, so
            // resetting the properties of a selected group does nothing.
            try
            {
                if (this.SelectedNode.Tag is GXDeviceList)
                {
                    m_List.Reset(ResetTypes.Properties);
                }
                else if (this.SelectedNode.Tag is GXDevice)
                {
                    ((GXDevice)(this.SelectedNode.Tag)).Reset(ResetTypes.Properties);
                }
                else if (this.SelectedNode.Tag is GXCategory)
                {
                    ((GXCategory)(this.SelectedNode.Tag)).Reset(ResetTypes.Properties);
                }
                else if (this.SelectedNode.Tag is GXTable)
                {
                    ((GXTable)(this.SelectedNode.Tag)).Reset(ResetTypes.Properties);
                }
                else if (this.SelectedNode.Tag is GXProperty)
                {
                    ((GXProperty)(this.SelectedNode.Tag)).Reset(ResetTypes.Properties);
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Inserts new device.
        /// </summary>
        private void AddNewDevice(object sender, EventArgs e)
        {
            // The selected Tag, or null when nothing is selected, is passed as the target that the
            // dialog manager places the new device under. The tree gets the device through the
            // list's OnAdded event.
            try
            {
                GXDialogManager mngr = new GXDialogManager(this.Parent);
                mngr.NewDevice(null, this.SelectedNode == null ? null : SelectedNode.Tag, m_List);
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Returns the group collection that a new group would join for a node's Tag. For a device
        /// or a device part, that is the subgroups of the group whose node is the parent of the
        /// device's node.
        /// </summary>
        private GXDeviceGroupCollection FindParentGroups(object target)
        {
            GXDevice dev = null;
            if (target is GXDeviceList)
            {
                return ((GXDeviceList)target).DeviceGroups;
            }
            if (target is GXDeviceGroupCollection)
            {
                return (GXDeviceGroupCollection)target;
            }
            if (target is GXDeviceGroup)
            {
                return ((GXDeviceGroup)target).DeviceGroups;
            }
            if (target is GXDevice)
            {
                dev = (GXDevice)target;
            }
            else if (target is GXTable)
            {
                dev = ((GXTable)target).Device;
            }
            else if (target is GXCategory)
            {
                dev = ((GXCategory)target).Device;
            }
            else if (target is GXProperty)
            {
                dev = ((GXProperty)target).Device;
            }
            else
            {
                // Event nodes, device collections and any other Tag kind cannot hold groups, so
                // they are rejected with the localized unknown-node error.
                throw new Exception(Quarinix.DeviceUICtrls.Properties.Resources.ErrUnknownNodeTxt);
            }

            if (dev != null)
            {
                // The parent group is found through the tree and not through the model, so the
                // device must have a node in the map.
                TreeNode node = (TreeNode)m_ObjectSwapNode[dev];
                if (node.Parent != null)
                {
                    return ((GXDeviceGroup)node.Parent.Tag).DeviceGroups;
                }
            }
            return null;
        }

        /// <summary>
        /// Public entry point for adding a group. The selected Tag is the target. Unlike
        /// AddNewDevice, it reads SelectedNode.Tag without a null check, so it needs a selected
        /// node.
        /// </summary>
        public void CreateNewDeviceGroup()
        {
            GXDialogManager mngr = new GXDialogManager(this.Parent);
            mngr.NewDeviceGroup(null, this.SelectedNode.Tag);
        }

        /// <summary>
        ///  Inserts new device group.
        /// </summary>
        private void AddNewDeviceGroup(object sender, EventArgs e)
        {
            try
            {
                // Failures from the dialog manager, including having no selection, are reported to
                // the user here and are not thrown.
                CreateNewDeviceGroup();
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        ///<summary>
        /// Read Items.
        /// </summary>
        private void ReadItem(object sender, EventArgs e)
        {
            // Reads the selected item through the transaction manager. OnPopup enables this item
            // only while a device item is connected, or for groups and the list.
            try
            {
                m_TransactionManager.Read(this.SelectedNode.Tag);
            }
            catch (Exception ex)
            {
                // Read and write errors can be silenced with PopupErrorMessage. They are then
                // swallowed, and nothing else in this handler reports them.
                if (m_PopupErrorMessage)
                {
                    GXCommon.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// Write data to the device.
        /// </summary>
        private void WriteItem(object sender, EventArgs e)
        {
            try
            {
                m_TransactionManager.Write(this.SelectedNode.Tag);
            }
            catch (Exception ex)
            {
                if (m_PopupErrorMessage)
                {
                    GXCommon.ShowError(ex);
                }
            }
        }

        ///<summary>
        /// Stop monitoring.
        /// </summary>
        private void StopMonitoring(object sender, EventArgs e)
        {
            try
            {
                // Monitoring is started and stopped on the selected Tag. OnPopup uses IsMonitoring
                // to block deleting a device while it is monitored.
                m_TransactionManager.StopMonitoring(this.SelectedNode.Tag);
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        ///<summary>
        /// Start monitoring.
        /// </summary>
        private void StartMonitoring(object sender, EventArgs e)
        {
            try
            {
                m_TransactionManager.StartMonitoring(this.SelectedNode.Tag);
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Show option dialog
        /// </summary>
        private void OnOptions(object sender, EventArgs e)
        {
            try
            {
                // Without a selected node there is nothing to edit, so the click is ignored.
                if (this.SelectedNode != null)
                {
                    GXDialogManager mngr = new GXDialogManager(this.Parent);
                    mngr.EditItem(SelectedNode.Tag);
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Delete selected item.
        /// </summary>
        private void DeleteDevice(object sender, EventArgs e)
        {
            try
            {
                GXDialogManager mngr = new GXDialogManager(this.Parent);
                // Delete and reset-counters act on the list's SelectedItem, not on the tree node.
                // OnAfterSelect keeps the two the same, and OnMouseDown selects the right-clicked
                // node before the menu opens.
                mngr.DeleteItem(this.m_List.SelectedItem);
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Reset value counters.
        /// </summary>
        private void ResetCounters(object sender, EventArgs e)
        {
            try
            {
                GXDialogManager mngr = new GXDialogManager(this.Parent);
                mngr.ResetValueCounters(this.m_List.SelectedItem);
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Show Device List.
        /// </summary>
        /// <param name="deviceList">Device list.</param>
        public void ShowDeviceListItems(GXDeviceList deviceList)
        {
            // Rebuilds the tree for the new list without attaching any of the list's events. Later
            // changes in the list reach the tree only through another rebuild, unlike with the
            // DeviceList setter.
            m_List = deviceList;
            UpdateTree(false);
        }

        /// <summary>
        /// Selected object.
        /// </summary>
        [Browsable(false)]
        public object SelectedObject
        {
            get
            {
                // Returns the model object behind the selected node, or null when nothing is
                // selected.
                return this.SelectedNode == null ? null : this.SelectedNode.Tag;
            }
            set
            {
                if (value != null)
                {
                    // The node is found through the map. An object that has no node yields null
                    // from the Hashtable, which clears the selection.
                    SelectedNode = (TreeNode)m_ObjectSwapNode[value];
                }
                else
                {
                    SelectedNode = null;
                }
            }
        }

        /// <summary>
        /// Device list.
        /// </summary>
        [Browsable(false)]
        public GXDeviceList DeviceList
        {
            get
            {
                return m_List;
            }
            set
            {
                // All handlers are detached from the old list first, so events from that list
                // cannot change this tree after the switch.
                if (this.m_List != null)
                {
                    this.m_List.OnAdded -= new ItemAddedEventHandler(OnAdded);
                    this.m_List.OnRemoved -= new ItemRemovedEventHandler(OnRemoved);
                    this.m_List.OnUpdated -= new ItemUpdatedEventHandler(OnUpdated);
                    this.m_List.OnSelectedItemChanged -= new SelectedItemChangedEventHandler(OnSelectedObjectChanged);
                    this.m_List.OnLocaleIdentifierChanged -= new LocaleIdentifierChangedEventHandler(OnLocaleIdentifierChanged);
                    this.m_List.OnLoadEnd -= new LoadEndEventHandler(OnLoadEnd);
                    this.AfterSelect -= new TreeViewEventHandler(OnAfterSelect);
                    m_List.OnUpdated -= new ItemUpdatedEventHandler(OnPropertyChanged);
                    m_List.OnClear -= new ItemClearEventHandler(OnClear);
                    this.m_List.OnUpdated -= new ItemUpdatedEventHandler(OnTableChanged);
                    this.m_List.OnDisplayTypeChanged -= new DisplayTypeChangedEventHandler(OnDisplayTypeChanged);
                }
                m_List = value;
                if (m_List != null)
                {
                    // The tree is built before any handlers are attached. Passing false leaves
                    // AfterSelect untouched, because it is attached only at the end of this block.
                    UpdateTree(false);
                    this.m_List.OnAdded += new ItemAddedEventHandler(OnAdded);
                    this.m_List.OnRemoved += new ItemRemovedEventHandler(OnRemoved);
                    this.m_List.OnUpdated += new ItemUpdatedEventHandler(OnUpdated);
                    this.m_List.OnSelectedItemChanged += new SelectedItemChangedEventHandler(OnSelectedObjectChanged);
                    this.m_List.OnLocaleIdentifierChanged += new LocaleIdentifierChangedEventHandler(OnLocaleIdentifierChanged);
                    this.m_List.OnLoadEnd += new LoadEndEventHandler(OnLoadEnd);
                    m_List.OnClear += new ItemClearEventHandler(OnClear);
                    // Three handlers listen to OnUpdated. OnUpdated refreshes device, category and
                    // group state, OnTableChanged refreshes table names, and OnPropertyChanged
                    // refreshes property icons and values.
                    this.m_List.OnUpdated += new ItemUpdatedEventHandler(OnTableChanged);
                    m_List.OnUpdated += new ItemUpdatedEventHandler(OnPropertyChanged);
                    this.m_List.OnDisplayTypeChanged += new DisplayTypeChangedEventHandler(OnDisplayTypeChanged);
                    // Attached last, so selecting nodes during the rebuild above did not push a
                    // selection back into the list.
                    this.AfterSelect += new TreeViewEventHandler(OnAfterSelect);
                    // When the list provides a settings service, this control is registered as a
                    // General settings item under the DeviceTreeTxt name. This lets the
                    // GXSettingItem-marked properties below be edited there.
                    GXSettingsService service = (GXSettingsService)m_List.GetService(typeof(GXSettingsService));
                    if (service != null)
                    {
                       service.Items.Add(ViewTypes.General, 
                           new GXSettingItem("GeneralTxt", "DeviceTreeTxt", this));
                    }
                }
            }
        }

        [Category("Behavior")]
        [GXLocalizedName("ShowContextMenuTxt")]
        [GXLocalizedDescription("ShowContextMenuTxt")]
        [GXSettingItem(GXSettingItemAttribute.VisibleType.General, true)]
        [DefaultValue(true)]
        public bool ShowContextMenu
        {
            get
            {
                return m_ShowContextMenu;
            }
            set
            {
                // Stored only. OnPopup reads it the next time the menu opens.
                m_ShowContextMenu = value;
            }
        }

        [GXLocalizedName("ShowDeviceListTxt")]
        [GXLocalizedDescription("ShowDeviceListTxt")]
        [GXSettingItem(GXSettingItemAttribute.VisibleType.General, true)]
        [DefaultValue(true)]
        [Category("Behavior")]
        public bool ShowDeviceList
        {
            get
            {
                return m_ShowDeviceList;
            }
            set
            {
                // Each of these view switches rebuilds the tree only when the value actually
                // changes, and it passes true so AfterSelect is detached during the rebuild.
                if (m_ShowDeviceList != value)
                {
                    m_ShowDeviceList = value;
                    UpdateTree(true);
                }
            }
        }

        [Category("Behavior")]
        [GXLocalizedName("ShowPropertiesTxt")]
        [GXLocalizedDescription("ShowPropertiesTxt")]
        [GXSettingItem(GXSettingItemAttribute.VisibleType.General, true)]
        [DefaultValue(false)]
        public bool ShowProperties
        {
            get
            {
                return m_ShowProperties;
            }
            set
            {
                if (m_ShowProperties != value)
                {
                    m_ShowProperties = value;
                    UpdateTree(true);
                }
            }
        }

        [Category("Behavior")]
        [GXLocalizedName("ShowPropertyGroupsTxt")]
        [GXLocalizedDescription("ShowPropertyGroupsDescriptionTxt")]
        [GXSettingItem(GXSettingItemAttribute.VisibleType.General, true)]
        [DefaultValue(true)]
        public bool ShowPropertyGroups
        {
            get
            {
                return m_ShowPropertyGroups;
            }
            set
            {
                if (m_ShowPropertyGroups != value)
                {
                    m_ShowPropertyGroups = value;
                    UpdateTree(true);
                }
            }
        }

        [Category("Behavior")]
        [GXLocalizedName("ShowPropertyValueTxt")]
        [GXLocalizedDescription("ShowPropertyValueTxt")]
        [GXSettingItem(GXSettingItemAttribute.VisibleType.General, true)]
        [DefaultValue(false)]
        public bool ShowPropertyValue
        {
            get
            {
                return m_ShowPropertyValue;
            }
            set
            {
                // Setting the same value returns early, so the handler is not attached a second
                // time.
                if (m_ShowPropertyValue == value)
                {
                    return;
                }
                m_ShowPropertyValue = value;
                // Errors from attaching or detaching are swallowed. With no list assigned, the +=
                // on a null m_List throws and is ignored here, and the rebuild below then returns
                // early because m_List is null.
                try
                {
                    if (m_ShowPropertyValue)
                    {
                        m_List.OnUpdated += new ItemUpdatedEventHandler(OnPropertyChanged);
                    }
                    else
                    {
                        m_List.OnUpdated -= new ItemUpdatedEventHandler(OnPropertyChanged);
                    }
                }
                catch { }
                // The rebuild applies the new text format to every property node, because each one
                // is created again by ShowAvailableProperty.
                UpdateTree(true);
            }
        }

        [Category("Behavior")]
        [GXLocalizedName("ShowNotifiesTxt")]
        [GXLocalizedDescription("ShowNotifiesTxt")]
        [GXSettingItem(GXSettingItemAttribute.VisibleType.General, true)]
        [DefaultValue(false)]
        public bool ShowNotifies
        {
            get
            {
                return m_ShowNotifies;
            }
            set
            {
                if (m_ShowNotifies != value)
                {
                    m_ShowNotifies = value;
                    UpdateTree(true);
                }
            }
        }

        [Category("Behavior")]
        [GXLocalizedName("ShowDeviceGroupsTxt")]
        [GXLocalizedDescription("ShowDeviceGroupsTxt")]
        [GXSettingItem(GXSettingItemAttribute.VisibleType.General, true)]
        [DefaultValue(true)]
        public bool ShowDeviceGroups
        {
            get
            {
                return m_ShowDeviceGroups;
            }
            set
            {
                if (m_ShowDeviceGroups != value)
                {
                    m_ShowDeviceGroups = value;
                    UpdateTree(true);
                }
            }
        }

        [Category("Behavior")]
        [GXLocalizedName("ShowDevicesTxt")]
        [GXLocalizedDescription("ShowDevicesTxt")]
        [GXSettingItem(GXSettingItemAttribute.VisibleType.General, true)]
        [DefaultValue(true)]
        public bool ShowDevices
        {
            get
            {
                return m_ShowDevices;
            }
            set
            {
                if (m_ShowDevices != value)
                {
                    m_ShowDevices = value;
                    UpdateTree(true);
                }
            }
        }
        /// <summary>
        /// Device state changed.
        /// </summary>
        private void DeviceStateChange(object sender, GXItemEventArgs e)
        {
            // Runs on the UI thread, queued through BeginInvoke. It looks up the node of the event
            // item and does nothing when the item has no node.
            TreeNode node = (TreeNode)m_ObjectSwapNode[e.Item];
            if (node == null)
            {
                return;
            }
            GXDeviceEventArgs args = e as GXDeviceEventArgs;
            GXDevice dev = e.Item as GXDevice;
            States changed = args.Status;
            // States.None only refreshes the node text and leaves the icon as it is. Every other
            // state picks one image, checked in order of priority: error, dirty, reading, writing,
            // monitoring, then plain connected. The event tells which states changed; the device
            // tells whether it is still reading or writing.
            if (changed == States.None)
            {
                // A None status is treated as a rename. The node is fetched again through the
                // device, which is the same object as e.Item in this path.
                TreeNode deviceNode = (TreeNode)m_ObjectSwapNode[dev];
                deviceNode.Text = dev.Name;
            }
            else if ((dev.Status & States.Connected) != 0)
            {
                //We are connected.
                if ((dev.Status & States.Error) != 0)
                {
                    // Example: a device whose status has Connected, Monitoring and Error set shows
                    // icon 8 and not 7, because errors are checked first.
                    node.SelectedImageIndex = node.ImageIndex = 8;
                }
                else if ((dev.Status & States.Dirty) != 0)
                {
                    node.SelectedImageIndex = node.ImageIndex = 9;
                }
                else if ((dev.Status & States.Reading) != 0 || (changed & States.ColumnDelete) != 0)
                {
                    // A column-delete change sent by Updated for one of the device's categories,
                    // tables or properties shows the reading icon 10 while the device is
                    // connected, even when the device itself is not reading.
                    node.SelectedImageIndex = node.ImageIndex = 10;
                }
                else if ((dev.Status & States.Writing) != 0)
                {
                    node.SelectedImageIndex = node.ImageIndex = 11;
                }
                else if ((dev.Status & States.Monitoring) != 0)
                {
                    // Monitoring (7) is reached only when the device is not in error, dirty,
                    // reading or writing.
                    node.SelectedImageIndex = node.ImageIndex = 7;
                }
                else
                {
                    // Index 6 is the plain connected icon. It is used when no other state flag
                    // applies.
                    node.SelectedImageIndex = node.ImageIndex = 6;
                }
            }
            else if ((dev.Status & States.HasError) != 0)
            {
                //We are not connected and there is error.
                node.SelectedImageIndex = node.ImageIndex = 8;
            }
            else
            {
                //We are not connected.
                node.SelectedImageIndex = node.ImageIndex = 5;
            }
        }

        /// <summary>
        /// Renames the list node only when it is shown. When it is hidden, the list name is not
        /// displayed anywhere in the tree.
        /// </summary>
        public virtual void OnDeviceListRenamedSync(string newName)
        {
            try
            {
                if (m_ListNode != null)
                {
                    m_ListNode.Text = newName;
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        private void OnDeviceGroupUpdated(object sender, EventArgs e)
        {
            try
            {
                // The sender must be the group itself. Any other sender is ignored.
                GXDeviceGroup group = sender as GXDeviceGroup;
                if (group != null)
                {
                    TreeNode node = (TreeNode)m_ObjectSwapNode[group];
                    node.Text = group.Name;
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Runs on the UI thread after OnUpdated. It handles list, category, table, group, property
        /// and device updates. For a category, table or property it replaces the event with a
        /// device event for the owning device, which then falls through to the device check and
        /// queues DeviceStateChange.
        /// </summary>
        private void Updated(object sender, GXItemEventArgs e)
        {
            //Update list if category is updated.
            if (e.Item is GXDeviceList)
            {
                // A change to the list itself rebuilds everything. UpdateTree clears the map as
                // well, so the map is empty before the rebuild either way.
                m_ObjectSwapNode.Clear();
                UpdateTree(false);
                return;
            }
            if (e.Item is GXCategory)
            {
                GXCategory category = e.Item as GXCategory;
                TreeNode node = (TreeNode)m_ObjectSwapNode[category];
                if (node != null)
                {
                    node.Text = category.DisplayName;
                }
                GXCategoryEventArgs st = (GXCategoryEventArgs)e;
                // The category name has already been refreshed. Without any category state flag
                // there is nothing more to do.
                if ((st.Status & CategoryStates.Any) == 0)
                {
                    return;
                }
                //device state is used when columns of the  GXView are updated.
                if ((st.Status & CategoryStates.ColumnDelete) != 0)
                {
                    // Example: a category event with ColumnDelete becomes a device event with
                    // States.ColumnDelete. It passes the device check further down and queues
                    // DeviceStateChange, which shows icon 10 when the device is connected.
                    e = new GXDeviceEventArgs(((GXCategory)e.Item).Device, States.ColumnDelete);
                }
                else if ((st.Status & CategoryStates.ColumnInsert) != 0)
                {
                    e = new GXDeviceEventArgs(((GXCategory)e.Item).Device, States.ColumnInsert);
                }
                else if ((st.Status & CategoryStates.ColumnChanged) != 0)
                {
                    e = new GXDeviceEventArgs(((GXCategory)e.Item).Device, States.ColumnChanged);
                }
                else if ((st.Status & CategoryStates.Changed) != 0)
                {
                    e = new GXDeviceEventArgs(((GXCategory)e.Item).Device, States.Changed);
                }
            }

            if (e.Item is GXTable)
            {
                GXTableEventArgs table = e as GXTableEventArgs;
                // Same translation as for categories, but for tables there is no name refresh
                // here. Table names are handled by OnTableChanged.
                if ((table.Status & TableStates.Any) == 0)
                {
                    return;
                }
                //device state is used when columns of the  GXView are updated.
                if ((table.Status & TableStates.ColumnDelete) != 0)
                {
                    e = new GXDeviceEventArgs(((GXTable)e.Item).Device, States.ColumnDelete);
                }
                else if ((table.Status & TableStates.ColumnInsert) != 0)
                {
                    e = new GXDeviceEventArgs(((GXTable)e.Item).Device, States.ColumnInsert);
                }
                else if ((table.Status & TableStates.ColumnChanged) != 0)
                {
                    e = new GXDeviceEventArgs(((GXTable)e.Item).Device, States.ColumnChanged);
                }
                else if ((table.Status & TableStates.Changed) != 0)
                {
                    e = new GXDeviceEventArgs(((GXTable)e.Item).Device, States.Changed);
                }
            }

            if (e.Item is GXDeviceGroup)
            {
                GXDeviceGroup group = e.Item as GXDeviceGroup;
                TreeNode node = (TreeNode)m_ObjectSwapNode[group];
                // Group updates only rename the node. Groups have no state icon to refresh.
                node.Text = group.Name;
                return;
            }

            if (e.Item is GXProperty)
            {
                GXPropertyEventArgs st = e as GXPropertyEventArgs;
                //If columns are not updated.
                if ((st.Status & (PropertyStates.ColumnDelete | PropertyStates.ColumnInsert |
                    PropertyStates.ColumnChanged | PropertyStates.Changed)) == 0)
                {
                    return;
                }
                //device state is used when columns of the  GXView are updated.
                if ((st.Status & PropertyStates.ColumnDelete) != 0)
                {
                    e = new GXDeviceEventArgs(((GXProperty)e.Item).Device, States.ColumnDelete);
                }
                else if ((st.Status & PropertyStates.ColumnInsert) != 0)
                {
                    e = new GXDeviceEventArgs(((GXProperty)e.Item).Device, States.ColumnInsert);
                }
                else if ((st.Status & PropertyStates.ColumnChanged) != 0)
                {
                    e = new GXDeviceEventArgs(((GXProperty)e.Item).Device, States.ColumnChanged);
                }
                else if ((st.Status & PropertyStates.Changed) != 0)
                {
                    e = new GXDeviceEventArgs(((GXProperty)e.Item).Device, States.Changed);
                }
            }

            if (e.Item is GXDevice)
            {
                GXDeviceEventArgs st = e as GXDeviceEventArgs;
                //If columns are added or removed.
                if ((st.Status & (States.ColumnsAdded | States.ColumnsRemoved)) != 0)
                {
                    return;
                }
            }

            if (this.IsHandleCreated && e.Item is GXDevice)
            {
                // Queued once more rather than called directly, so the device refresh runs after
                // this handler has returned.
                BeginInvoke(new ItemUpdatedEventHandler(DeviceStateChange), new object[2] { sender, e });
            }
        }

        /// <summary>
        /// IDevice has changed.
        /// </summary>
        private void OnUpdated(object sender, GXItemEventArgs e)
        {
            // Every OnUpdated event is marshalled to the UI thread before any node is touched. The
            // tree nodes may only be changed on the thread that owns the control. BeginInvoke
            // needs a window handle, so events before it exists are dropped.
            if (IsHandleCreated)
            {
                BeginInvoke(new ItemUpdatedEventHandler(Updated), new object[2] { sender, e });
            }
        }

        /// <summary>
        /// The list can veto a selection. A vetoed selection is cancelled before the base class
        /// raises BeforeSelect, so the selection never moves.
        /// </summary>
        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            try
            {
                if (m_List != null && !m_List.CanChangeSelectedItem(e.Node.Tag))
                {
                    e.Cancel = true;
                }
                else
                {
                    base.OnBeforeSelect(e);
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }


        /// <summary>
        /// Object selection changed.
        /// </summary>
        public virtual void OnSelectedObjectChanged(object sender, GXSelectedItemEventArgs e)
        {
            // Mirrors a selection made in the list onto the tree. AfterSelect is detached around
            // the change, so setting SelectedNode does not write the same item back to the list.
            try
            {
                AfterSelect -= new TreeViewEventHandler(OnAfterSelect);
                if (SelectedNode != e.NewItem)
                {
                    if (e.NewItem != null)
                    {
                        // An item without a node gives a null SelectedNode, which clears the tree
                        // selection.
                        TreeNode node = (TreeNode)m_ObjectSwapNode[e.NewItem];
                        SelectedNode = node;
                        if (node != null)
                        {
                            node.EnsureVisible();
                        }
                    }
                    else
                    {
                        SelectedNode = null;
                    }
                }
                // Attached again on the normal path only. If the body throws, the catch below
                // shows the error and the handler stays detached.
                AfterSelect += new TreeViewEventHandler(OnAfterSelect);
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// When object is selected.
        /// </summary>
        private void OnAfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                // This handler does nothing when the list already holds this item, which ends the
                // round trip when the list itself started the change.
                if (m_List.SelectedItem != e.Node.Tag)
                {
                    // The list handler is detached around the write, so the list's change event
                    // does not come back into OnSelectedObjectChanged and select the node again.
                    m_List.OnSelectedItemChanged -= new SelectedItemChangedEventHandler(OnSelectedObjectChanged);
                    m_List.SelectedItem = e.Node.Tag;
                    m_List.OnSelectedItemChanged += new SelectedItemChangedEventHandler(OnSelectedObjectChanged);
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        public virtual void OnAdded(object sender, GXItemEventArgs e)
        {
            try
            {
                // Before the control is created there are no nodes to extend, and the next rebuild
                // picks up the new item anyway. BeginInvoke also needs a window handle.
                if (!this.Created)
                {
                    return;
                }
                if (e.Item is GXProperty)
                {
                    // Properties, categories and tables are added through BeginInvoke on the UI
                    // thread. Devices and groups are added directly on the thread that raised the
                    // event.
                    BeginInvoke(new ItemAddedEventHandler(PropertyAdded), new object[2] { sender, e });
                    return;
                }
                if (e.Item is GXCategory)
                {
                    BeginInvoke(new ItemAddedEventHandler(CategoryAdded), new object[2] { sender, e });
                    return;
                }
                if (e.Item is GXTable)
                {
                    BeginInvoke(new ItemAddedEventHandler(TableAdded), new object[2] { sender, e });
                    return;
                }
                GXDevice dev = e.Item as GXDevice;
                if (dev != null)
                {
                    // The parent node is the node mapped to dev.Parent.Parent, the object that
                    // holds the device's collection.
                    TreeNode root = (TreeNode)m_ObjectSwapNode[dev.Parent.Parent];
                    // The device is added with its full subtree, and its icon is set by the state
                    // refresh that ShowAvailableDevice queues.
                    ShowAvailableDevice(dev, root);
                    return;
                }
                GXDeviceGroup group = e.Item as GXDeviceGroup;
                if (group != null)
                {
                    // The new group's node goes under the node of the object that owns its
                    // collection. When that object has no node, for example the list while the
                    // list node is hidden, the group goes to the top level.
                    GXDeviceGroupCollection groups = group.Parent;
                    TreeNode root = (TreeNode)m_ObjectSwapNode[groups.Parent];
                    TreeNodeCollection nodes = null;
                    if (root != null)
                    {
                        nodes = root.Nodes;
                    }
                    else
                    {
                        nodes = Nodes;
                    }
                    // Devices of a newly added group are not built here (showDevices is false).
                    // Its subgroups still are.
                    TreeNode node = ShowAvailableDeviceGroup((GXDeviceGroup)e.Item, nodes, false);
                    // The new group is selected and scrolled into view. Selecting it raises
                    // AfterSelect, which sets the group as the list's SelectedItem.
                    SelectedNode = node;
                    node.EnsureVisible();
                    return;
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        public virtual void OnRemoved(object sender, GXItemEventArgs e)
        {
            try
            {
                // Devices and groups are removed directly. Properties, categories and tables are
                // removed through BeginInvoke. In each case the node and its map entry are dropped
                // together, so the map holds no nodes that are no longer in the tree.
                GXDevice dev = e.Item as GXDevice;
                if (dev != null)
                {
                    TreeNode node = (TreeNode)m_ObjectSwapNode[dev];
                    if (node != null)
                    {
                        // The device's tables and categories are unregistered first, and their
                        // nodes removed, so that no map entries for them outlive the device node.
                        foreach (GXTable table in dev.Tables)
                        {
                            TableRemoved(sender, new GXItemEventArgs(table));
                        }
                        foreach (GXCategory cat in dev.Categories)
                        {
                            CategoryRemoved(sender, new GXItemEventArgs(cat));
                        }
                        // Removing the device node also takes away every child node still under
                        // it, such as the notifies node.
                        m_ObjectSwapNode.Remove(dev);
                        node.Remove();
                    }
                    return;
                }
                GXDeviceGroup group = e.Item as GXDeviceGroup;
                if (group != null)
                {
                    TreeNode node = (TreeNode)m_ObjectSwapNode[group];
                    if (node != null)
                    {
                        // Each device of the group is removed through this same method, so its
                        // parts are unregistered too, before the group node goes.
                        foreach (GXDevice dv in group.Devices)
                        {
                            OnRemoved(sender, new GXItemEventArgs(dv));
                        }
                        m_ObjectSwapNode.Remove(group);
                        node.Remove();
                    }
                    return;
                }
                if (e.Item is GXProperty)
                {
                    // Nodes for parts of a device are removed on the UI thread, queued after any
                    // add of the same part that is still pending.
                    BeginInvoke(new ItemRemovedEventHandler(PropertyRemoved), new object[2] { sender, e });
                    return;
                }
                if (e.Item is GXCategory)
                {
                    BeginInvoke(new ItemRemovedEventHandler(CategoryRemoved), new object[2] { sender, e });
                    return;
                }
                if (e.Item is GXTable)
                {
                    BeginInvoke(new ItemRemovedEventHandler(TableRemoved), new object[2] { sender, e });
                    return;
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// A change of display type rebuilds the whole tree. The new type itself is not read here.
        /// </summary>
        private void OnDisplayTypeChanged(Quarinix.Device.Editor.DisplayTypes displayType)
        {
            UpdateTree(true);
        }


        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Right-click selects the node under the cursor before the context menu opens, so
            // OnPopup and the menu handlers act on that node. A click on empty space clears the
            // selection.
            if (e.Button == MouseButtons.Right)
            {
                this.SelectedNode = this.GetNodeAt(e.X, e.Y);
            }

            base.OnMouseDown(e);
        }

        private void OnLocaleIdentifierChanged(System.Globalization.CultureInfo newLocaleIdentifier)
        {
            try
            {
                // Reloads every menu text from the resources after a locale change. The rebuild at
                // the end also renews node texts that come from resources, such as the notifies
                // node text.
                this.AddMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.AddDeviceTxt;
                AddDeviceGroupMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.AddDeviceGroupTxt;
                this.ReadMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.ReadTxt;
                this.WriteMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.WriteTxt;
                this.OptionsMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.OptionsTxt;
                this.DeleteMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.DeleteTxt;
                this.StartMonitorMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.StartMonitorTxt;
                this.StopMonitorMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.StopMonitorTxt;
                ResetPropertiesMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.ResetPropertiesTxt;
                ResetErrorsMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.ResetErrorsTxt;
                ResetDeviceMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.ResetDeviceTxt;
                CancelTransactionMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.CancelTransactionTxt;
                CloneMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.CloneTxt;
                ConnectMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.ConnectTxt;
                DisconnectMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.DisconnectTxt;
                ExpandAllMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.ExpandAllTxt;
                CollapseAllMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.CollapseAllTxt;
                ResetCountersMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.ResetCountersTxt;
                UpdateTree(true);
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        private void PropertyChanged(object sender, EventArgs e)
        {
            // Sets a property node's icon from the status in the event, and its text when values
            // are shown. It is called on the UI thread through OnPropertyChanged, or directly
            // while a property node is being built.
            GXPropertyEventArgs st = e as GXPropertyEventArgs;
            TreeNode node = (TreeNode)m_ObjectSwapNode[st.Item];
            if (node == null)
            {
                return;
            }
            GXProperty prop = st.Item;
            // The text is refreshed only for properties inside categories, and only when the value
            // changed or was updated. Table properties keep their display name alone, as
            // ShowAvailableProperty creates them.
            if (m_ShowPropertyValue && st.Item.Parent.Parent is GXCategory &&
                (st.Status & (PropertyStates.ValueChanged | PropertyStates.Updated)) != 0)
            {
                node.Text = prop.DisplayName + " " + prop.GetValue(true);
            }
            // A value change shows icon 21 even when an error flag is also set, because
            // ValueChanged is tested first. An error shows 20, and anything else shows the plain
            // property icon 19.
            if ((st.Status & PropertyStates.ValueChanged) != 0)
            {
                node.SelectedImageIndex = node.ImageIndex = 21;
            }
            else if ((st.Status & PropertyStates.Error) != 0)
            {
                node.SelectedImageIndex = node.ImageIndex = 20;
            }
            else
            {
                node.SelectedImageIndex = node.ImageIndex = 19;
            }
        }

        /// <summary>
        /// Filters property updates before they go to the UI thread. Column and change
        /// notifications are handled by Updated, which turns them into device refreshes.
        /// </summary>
        private void OnPropertyChanged(object sender, GXItemEventArgs e)
        {
            try
            {
                if (e.Item is GXProperty)
                {
                    GXPropertyEventArgs st = e as GXPropertyEventArgs;
                    if ((st.Status & (PropertyStates.ColumnDelete | PropertyStates.ColumnInsert |
                        PropertyStates.ColumnChanged | PropertyStates.Changed)) != 0)
                    {
                        return;
                    }
                    if (this.IsHandleCreated)
                    {
                        // Queued only when the window handle exists. Updates before that are
                        // dropped, and the next rebuild reads the current status anyway.
                        BeginInvoke(new ItemUpdatedEventHandler(PropertyChanged), new object[2] { sender, e });
                    }
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        private void UpdateLoadEnd(GXDeviceList deviceList)
        {
            // Called on the UI thread once the list has finished loading. It replaces all nodes in
            // one rebuild instead of following each add event.
            this.UpdateTree(true);
        }

        private void OnLoadEnd(GXDeviceList deviceList)
        {
            // Queued only after the control has been created. A load that ends earlier is shown
            // when the list is first assigned, which also rebuilds.
            if (this.Created)
            {
                BeginInvoke(new LoadEndEventHandler(UpdateLoadEnd), new object[1] { deviceList });
            }
        }

        private void PropertyAdded(object sender, GXItemEventArgs e)
        {
            try
            {
                GXProperty prop = e.Item as GXProperty;
                // The parent node is the node of the property's Parent.Parent, the same object
                // that PropertyChanged checks for being a category.
                TreeNode parent = (TreeNode)m_ObjectSwapNode[prop.Parent.Parent];
                // Properties are shown only when the tree shows them, as a rebuild does.
                if (m_ShowProperties)
                {
                    ShowAvailableProperty(prop, parent);
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        private void PropertyRemoved(object sender, GXItemEventArgs e)
        {
            try
            {
                // A property without a node, for example while ShowProperties is off, is simply
                // skipped.
                GXProperty prop = e.Item as GXProperty;
                TreeNode node = (TreeNode)m_ObjectSwapNode[prop];
                if (node != null)
                {
                    node.Remove();
                    m_ObjectSwapNode.Remove(prop);
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        private void OnClear(object sender, GXItemEventArgs e)
        {
            try
            {
                // Clearing the whole list rebuilds the tree. Clearing a collection removes each
                // member through OnRemoved, with the collection passed as the sender.
                if (e.Item is GXDeviceList)
                {
                    UpdateTree(true);
                    return;
                }
                GXDeviceCollection devs = e.Item as GXDeviceCollection;
                if (devs != null)
                {
                    // Devices and groups are removed at once. Tables, categories and properties
                    // are queued by OnRemoved.
                    foreach (GXDevice dev in devs)
                    {
                        OnRemoved(e.Item, new GXItemEventArgs(dev));
                    }
                    return;
                }
                GXDeviceGroupCollection groups = e.Item as GXDeviceGroupCollection;
                if (groups != null)
                {
                    foreach (GXDeviceGroup group in groups)
                    {
                        OnRemoved(e.Item, new GXItemEventArgs(group));
                    }
                    return;
                }
                GXTableCollection tables = e.Item as GXTableCollection;
                if (tables != null)
                {
                    foreach (GXTable table in tables)
                    {
                        OnRemoved(e.Item, new GXItemEventArgs(table));
                    }
                    return;
                }
                GXCategoryCollection cats = e.Item as GXCategoryCollection;
                if (cats != null)
                {
                    foreach (GXCategory cat in cats)
                    {
                        OnRemoved(e.Item, new GXItemEventArgs(cat));
                    }
                    return;
                }
                GXPropertyCollection props = e.Item as GXPropertyCollection;
                if (props != null)
                {
                    foreach (GXProperty prop in props)
                    {
                        OnRemoved(e.Item, new GXItemEventArgs(prop));
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        private void CategoryAdded(object sender, GXItemEventArgs e)
        {
            try
            {
                GXCategory cat = e.Item as GXCategory;
                // New categories go under the device node, whatever ShowPropertyGroups is set to.
                // The flag is applied only during a full rebuild.
                TreeNode parent = (TreeNode)m_ObjectSwapNode[cat.Device];
                ShowAvailableCategory(cat, parent);
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        private void CategoryRemoved(object sender, GXItemEventArgs e)
        {
            try
            {
                GXCategory cat = e.Item as GXCategory;
                // The properties of the category are unregistered before the category node is
                // removed, so the map keeps no entries for property nodes that are gone.
                TreeNode node = (TreeNode)m_ObjectSwapNode[cat];
                if (node != null)
                {
                    //Clear columns.
                    foreach (GXProperty it in cat.Properties)
                    {
                        PropertyRemoved(sender, new GXItemEventArgs(it));
                    }
                    node.Remove();
                    m_ObjectSwapNode.Remove(cat);
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        private void TableAdded(object sender, GXItemEventArgs e)
        {
            try
            {
                GXTable tbl = e.Item as GXTable;
                // Same as CategoryAdded: the new table node goes under the device node, whatever
                // ShowPropertyGroups is set to.
                TreeNode parent = (TreeNode)m_ObjectSwapNode[tbl.Device];
                ShowAvailableTable(tbl, parent);
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        private void OnTableChanged(object sender, GXItemEventArgs e)
        {
            if (e.Item is GXTable)
            {
                GXTableEventArgs st = e as GXTableEventArgs;
                // Only name changes are forwarded. Other table updates go through Updated as
                // device refreshes.
                if (this.IsHandleCreated && (st.Status & TableStates.Name) != 0)
                {
                    BeginInvoke(new ItemUpdatedEventHandler(TableChanged), new object[2] { sender, e });
                }
            }
        }

        private void TableChanged(object sender, GXItemEventArgs e)
        {
            try
            {
                GXTable table = e.Item as GXTable;
                // The table node text is updated to the table's current display name. A table
                // without a node is ignored.
                TreeNode node = (TreeNode)m_ObjectSwapNode[table];
                if (node != null)
                {
                    node.Text = table.DisplayName;
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        private void TableRemoved(object sender, GXItemEventArgs e)
        {
            try
            {
                GXTable tbl = e.Item as GXTable;
                // The node and its map entry are dropped together, so SelectedObject and the event
                // handlers no longer find a table that has been removed.
                TreeNode node = (TreeNode)m_ObjectSwapNode[tbl];
                if (node != null)
                {
                    node.Remove();
                    m_ObjectSwapNode.Remove(tbl);
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// A single tooltip for the whole control whose text follows the node under the mouse. The
        /// native per-node tooltips are switched off in CreateParams, so they do not appear on top
        /// of it.
        /// </summary>
        private ToolTip toolTip1;
        private void MouseMoved(object sender, MouseEventArgs e)
        {
            // Builds the tooltip text for the node under the cursor. Devices and properties show
            // their name and their read and write counts, and other nodes show their text.
            TreeNode node = this.GetNodeAt(e.X, e.Y);
            if (node != null)
            {
                if (node.Tag == null)
                {
                    // A node without a Tag shows its own text. Here the text is set without first
                    // comparing it to the current tooltip.
                    toolTip1.SetToolTip(this, node.Text);
                }
                else if (node.Tag is GXDevice)
                {
                    // Example: a device named Meter1 with 5 reads and 2 writes gets three lines:
                    // "Name: Meter1", "Read Count: 5" and "Write Count: 2".
                    string str = "Name: " + ((GXDevice)(node.Tag)).Name + Environment.NewLine;
                    str += "Read Count: " + ((GXDevice)(node.Tag)).Statistics.ReadCount.ToString() + Environment.NewLine;
                    str += "Write Count: " + ((GXDevice)(node.Tag)).Statistics.WriteCount.ToString();
                    // The new text is compared with the current one first, so moving inside the
                    // same node does not set the same text again on every mouse move.
                    if (str != toolTip1.GetToolTip(this))
                    {
                        toolTip1.SetToolTip(this, str);
                    }
                }
                else if (node.Tag is GXProperty)
                {
                    // Properties use Name here, not the DisplayName shown in the tree.
                    string str = "Name: " + ((GXProperty)(node.Tag)).Name + Environment.NewLine;
                    str += "Read Count: " + ((GXProperty)(node.Tag)).Statistics.ReadCount + Environment.NewLine;
                    str += "Write Count: " + ((GXProperty)(node.Tag)).Statistics.WriteCount;
                    if (str != toolTip1.GetToolTip(this))
                    {
                        toolTip1.SetToolTip(this, str);
                    }
                }
                else
                {
                    string str = node.Text;
                    if (str != toolTip1.GetToolTip(this))
                    {
                        toolTip1.SetToolTip(this, str);
                    }
                }
            }
            else
            {
                // Away from any node, the tooltip text is cleared.
                toolTip1.SetToolTip(this, "");
            }
        }

        /// <summary>
        /// Gets the collection of tree nodes.
        /// </summary>
        [Browsable(false)]
        public TreeNodeCollection Nodes
        {
            // Exposes the base node collection and hides it from the property grid. Nodes must
            // come from the device list, not from the designer.
            get
            {
                return base.Nodes;
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether the label text of the TreeView can be edited.
        /// </summary>
        [Browsable(false)]
        public bool LabelEdit
        {
            get
            {
                // LabelEdit and CheckBoxes are passed straight to the base control and hidden from
                // the property grid.
                return base.LabelEdit;
            }
            set
            {
                base.LabelEdit = value;
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether check boxes are displayed next to the tree nodes in the TreeView.
        /// </summary>
        [Browsable(false)]
        public bool CheckBoxes
        {
            get
            {
                return base.CheckBoxes;
            }
            set
            {
                base.CheckBoxes = value;
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                // TVS_NOTOOLTIPS is added to the native window style, so the tree control shows no
                // tooltips of its own and only toolTip1 appears.
                CreateParams cp = base.CreateParams;
                cp.Style |= GXDevicesTreeView.TVS_NOTOOLTIPS;
                return cp;
            }
        }

    }
}
