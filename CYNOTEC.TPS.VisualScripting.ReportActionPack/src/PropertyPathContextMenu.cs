/*
 * Builds a context menu of nested property names from a `PropertyPath`'s root type and reports the
 * chain the user clicks. The top-level items and their children are created up front. Deeper
 * levels are created one level ahead as submenus open, so each item already knows whether it has
 * children. A click walks the `ParentMenu` links back to the root and replaces `SelectedPath`,
 * then raises `PropertyChanged`.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
    /// <summary>
    /// Menu item that remembers its property and the item it was nested under, so a clicked item
    /// can rebuild its full chain of properties from the root.
    /// </summary>
    public class MenuItemEx : MenuItem
    {
        public MenuItemEx(PropertyInfoEx pinfo, MenuItemEx parentMenu)
        {
            PropertyInfo = pinfo;
            Header = pinfo.Name;
            ParentMenu = parentMenu;
        }

        public PropertyInfoEx PropertyInfo { get; private set; }
        public MenuItemEx ParentMenu { get; private set; }
        /// <summary>
        /// Set once this item's children have had their own children created, so reopening the
        /// submenu does not add them twice.
        /// </summary>
        public bool SubMenuComplete { get; set; }
        /// <summary>
        /// Marks the extra entry at the top of a submenu that stands for the submenu's own property
        /// rather than for a child of it.
        /// </summary>
        public bool IsParentSelectorItem { get; set; }
    }

    public class PropertyPathContextMenu : ContextMenu
    {
        public PropertyPathContextMenu(PropertyPath path)
        {
            m_path = path;
            AddMenuItems(null, Items, PropertyPath.GetAvailableProperties(path.RootType, PropertyPath.SearchFilter.RemoveCollections));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        PropertyPath m_path;

        /// <summary>
        /// Fills `items` with one entry per property. Only at top level (`parentMenu` null) does it
        /// also create each entry's children. Deeper entries get their children later in
        /// `OnSubmenuOpened`. Entries without children are the only ones wired to `Click`.
        /// </summary>
        void AddMenuItems(MenuItemEx parentMenu, ItemCollection items, IEnumerable<PropertyInfoEx> properties)
        {
            // A non-collection parent gets a leading copy of itself, hung under the parent's own
            // parent. For a root with `Customer` > `Name`, that copy yields the path [`Customer`]
            // and `Name` yields [`Customer`, `Name`].
            if (parentMenu != null && !parentMenu.PropertyInfo.IsTypeIEnumerable)
            {
                MenuItemEx mi = new MenuItemEx(parentMenu.PropertyInfo, parentMenu.ParentMenu);
                mi.IsParentSelectorItem = true;
                mi.Click += OnMenuItemClick;
                items.Add(mi);
                items.Add(new Separator());
            }

            foreach (var pi in properties)
            {
                MenuItemEx mi = new MenuItemEx(pi, parentMenu);
                mi.SubmenuOpened += OnSubmenuOpened;
                items.Add(mi);

                if (parentMenu == null)
                {
                    var subProps = PropertyPath.GetAvailableProperties(pi, PropertyPath.SearchFilter.RemoveCollections);
                    if (subProps.Any())
                        AddMenuItems(mi, mi.Items, subProps);
                    else
                        mi.Click += OnMenuItemClick;
                }
            }
        }

        /// <summary>
        /// On first opening, creates children for each child item, so the next level shows its
        /// submenu arrows before it is opened. Selector items are skipped because they are leaves.
        /// </summary>
        void OnSubmenuOpened(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItemEx mi)
            {
                if (!mi.SubMenuComplete)
                {
                    mi.SubMenuComplete = true;
                    var dummy = mi.Items;

                    foreach (var subMenu in mi.Items.OfType<MenuItemEx>())
                    {
                        if (!subMenu.IsParentSelectorItem)
                        {
                            var subProps = PropertyPath.GetAvailableProperties(subMenu.PropertyInfo, PropertyPath.SearchFilter.RemoveCollections);
                            if (subProps.Any())
                                AddMenuItems(subMenu, subMenu.Items, subProps);
                            else
                                subMenu.Click += OnMenuItemClick;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the path by prepending each ancestor's property while following `ParentMenu`.
        /// The result is ordered root first.
        /// </summary>
        void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            List<PropertyInfoEx> path = new List<PropertyInfoEx>();

            if (sender is MenuItemEx mi)
            {
                path.Insert(0, mi.PropertyInfo);
                while (mi.ParentMenu != null)
                {
                    mi = mi.ParentMenu;
                    path.Insert(0, mi.PropertyInfo);
                }
            }

            // The root type is kept from the previous path; only the property chain is replaced.
            m_path = new PropertyPath(m_path.RootType, path);

            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(SelectedPath)));
        }

        public PropertyPath SelectedPath { get { return m_path; } }
    }
}
