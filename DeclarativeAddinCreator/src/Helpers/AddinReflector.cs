/*
 * Walks the tree built by ButtonLocationConfigurator and creates the matching Visual Studio UI. A
 * command bar item finds or creates a toolbar, and a menu item looks up a named control on the
 * current bar or popup. Each button item reads the caption and icon attributes of its action type
 * and hands them to IconUtils. The context's Tag carries the current container down the tree,
 * while a static counter gives each button its 1-based position within that container.
 */
using System;
using Microsoft.VisualStudio.CommandBars;
using System.IO;
using EnvDTE;

namespace DeclarativeAddinCreator.Helpers
{
    public class AddinReflector
    {
        /// <summary>
        /// Shared across the whole walk. It is reset to 1 on entering a bar or menu, then read and
        /// incremented per button, so the first three buttons of a menu land at positions 1, 2 and
        /// 3.
        /// </summary>
        private static int buttonInsertLocation = 1;

        public static void LoadButtonsByConfiguration(ButtonLocationConfigurator configurator, AddinCreatorContext creatorContext)
        {
            VisitAndConfigureButtonsBasedOn(configurator.RootItem, creatorContext);
        }

        private static void VisitAndConfigureButtonsBasedOn(LocationConfigItem item, AddinCreatorContext creatorContext)
        {

            if (item is CommandBarConfigItem)
            {
                try
                {
                    // Indexing a bar that does not exist throws, which falls through to creating a
                    // visible toolbar of that name.
                    creatorContext.Tag = creatorContext.Bars[item.Name];
                }
                catch
                {
                    creatorContext.Tag = creatorContext.ApplicationObject.Commands.AddCommandBar(item.Name, vsCommandBarType.vsCommandBarTypeToolbar, null, 0);
                    ((CommandBar)creatorContext.Tag).Visible = true;
                }
                buttonInsertLocation = 1;
            }

            if (item is MenuConfigItem)
            {
                // Inside another menu the Tag is that menu's popup, whose own bar holds this one.
                CommandBarPopup parentMenu = creatorContext.Tag as CommandBarPopup;
                // At the root the Tag is a plain CommandBar, so the menu is looked up among that
                // bar's controls.
                CommandBar bar = parentMenu == null ? creatorContext.Tag as Microsoft.VisualStudio.CommandBars.CommandBar : parentMenu.CommandBar;
                creatorContext.Tag = bar.Controls[item.Name];
                buttonInsertLocation = 1;
            }

            if (item is ButtonConfigItem)
            {
                // Post-increment passes the current position and leaves the next one ready for a
                // following sibling button.
                LoadButtonForType((ButtonConfigItem)item, creatorContext, buttonInsertLocation++);
            }

            foreach (LocationConfigItem subitem in item.Subitems)
            {
                // Each child gets its own copy, so a Tag set while inside one submenu does not
                // leak to that submenu's siblings.
                VisitAndConfigureButtonsBasedOn(subitem, creatorContext.Copy());
            }
        }


        private static void LoadButtonForType(ButtonConfigItem buttonDesc, AddinCreatorContext creatorContext, int location)
        {
            string iconName = "";
            string caption = "";
            string desc = "";

            //found atirubtes
            GetButtonPropertiesFromTypeAttributes(buttonDesc.ButtonType, out caption, out desc, out iconName);

            // The Tag is either a popup, whose CommandBar holds its items, or a bar itself.
            CommandBarPopup popup = creatorContext.Tag as CommandBarPopup;
            CommandBar parentBar;
            if (popup == null)
                parentBar = creatorContext.Tag as CommandBar;
            else
                parentBar = popup.CommandBar;

            // A null icon name yields the icons directory itself; SetControlPicture finds no file
            // at that path and leaves the button without a picture.
            string buttonIconFullPath = Path.Combine(AddinRegistry.GetIconsDirectory(), iconName ?? "");
            // The action type's short name becomes the command name, so two action types sharing a
            // Name would collide.
            IconUtils.AddCommandActionWithicon(parentBar, buttonDesc.ButtonType.Name, caption, desc, buttonIconFullPath, buttonDesc.ButtonType, creatorContext, location, buttonDesc.Visuals);
        }


        private static void GetButtonPropertiesFromTypeAttributes(Type type, out string ButtonCaption, out string CommandDescription, out string iconName)
        {
            AddinButtonCaptionAttribute captionAttr = GetAttrib<AddinButtonCaptionAttribute>(type);
            ButtonCaption = captionAttr.Caption;
            CommandDescription = captionAttr.Desc;

            AddinButtonIconNameAttribute iconNameAttr = GetAttrib<AddinButtonIconNameAttribute>(type);
            iconName = iconNameAttr.IconName;
        }

        /// <summary>
        /// Returns the first matching attribute, inherited ones included, or null when the type
        /// carries none.
        /// </summary>
        private static T GetAttrib<T>(Type type) where T : class
        {
            object[] attribs = type.GetCustomAttributes(typeof(T), true);

            if (attribs.Length == 0) return null;

            return attribs[0] as T;
        }
    }
}
