/*
 * Builds a tree of location items through the fluent ButtonLocationConfigurator: one command bar
 * at the root, menus nested under it, and buttons that name an action type. AddinReflector later
 * walks that tree to create the UI. Calls must start with UnderCommandBar, and each UnderMenu
 * nests one level deeper under the current menu or bar. PlaceButton adds to whatever is current,
 * so there is no way back up. For example,
 * UnderCommandBar("X").UnderMenu("A").PlaceButton<P>().UnderMenu("B") places B inside A.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.CommandBars;

namespace DeclarativeAddinCreator
{
    /// <summary>
    /// A node is either named (a bar or menu) or carries a button type, depending on which
    /// constructor built it.
    /// </summary>
    public class LocationConfigItem
    {
        private bool isButton = false;
        private Type buttonType;
        private string name;
               

        public LocationConfigItem()
        {
        }

        /// <summary>
        /// Button nodes have no Name; the reflector uses the type's Name instead.
        /// </summary>
        public LocationConfigItem(Type buttonType)
        {
            isButton = true;
            this.buttonType = buttonType;
        }

        public Type ButtonType
        {
            get { return buttonType; }
        }

        public LocationConfigItem(string name)
        {
            isButton = false;
            this.name = name;
        }
        
        public bool IsButton
        {
            get { return isButton; }
        }

        public string Name
        {
            get { return name; }
        }


        private List<LocationConfigItem> subitems = new List<LocationConfigItem>();

        public List<LocationConfigItem> Subitems
        {
            get { return subitems; }
        }

    }

    /// <summary>
    /// Only the runtime subtype tells the reflector what to do with a node, so these classes carry
    /// no extra behaviour.
    /// </summary>
    class MenuConfigItem : LocationConfigItem
    {
        public MenuConfigItem(string name) : base(name)
        { }
    }

    /// <summary>
    /// Visuals is settable after creation, and the reflector passes it through to IconUtils
    /// unchanged.
    /// </summary>
    class ButtonConfigItem : LocationConfigItem
    {
        private ButtonVisuals visuals;

        public ButtonVisuals Visuals
        {
            get { return visuals; }
            set { visuals = value; }
        }

        public ButtonConfigItem(Type buttonType, ButtonVisuals visuals)
            : base(buttonType)
        {
            Visuals = visuals;
        }        
    }

    class CommandBarConfigItem : LocationConfigItem
    {
        public CommandBarConfigItem(string name)
            : base(name)
        {
        }       
    }

    public class ButtonLocationConfigurator
    {
        /// <summary>
        /// The node that later menus and buttons attach to; it stays null until a command bar is
        /// chosen.
        /// </summary>
        private LocationConfigItem currentItem = null;
        private LocationConfigItem rootItem;

        public ButtonLocationConfigurator UnderCommandBar(string commandbarName)
        {
            if (currentItem != null)
            {
                // A second bar is refused, so the tree always has exactly one root.
                throw new Exception("Command bar already set eariler");
            }
            CommandBarConfigItem newCommandBar = new CommandBarConfigItem(commandbarName);
            rootItem = newCommandBar;
            currentItem = newCommandBar;
            return this;
        }

        public ButtonLocationConfigurator UnderMenu(string menuName)
        {
            MenuConfigItem menu = new MenuConfigItem(menuName);
            if (currentItem == null)
            {
                throw new Exception("Command bar not initialized yet");
            }
            // The new menu becomes current, so later calls nest inside it.
            currentItem.Subitems.Add(menu);
            currentItem = menu;
            return this;
        }

        public ButtonLocationConfigurator PlaceButton<T>()
        {
            return PlaceButton<T>(ButtonVisuals.None);
        }

        public ButtonLocationConfigurator PlaceButton<T>(ButtonVisuals visuals)
        {
            // Buttons never become current, so consecutive PlaceButton calls add siblings under
            // the same menu or bar.
            if (!(currentItem != null && (currentItem is MenuConfigItem || currentItem is CommandBarConfigItem)))
            {
                throw new Exception("menu not initialized yet");
            }
            ButtonConfigItem button = new ButtonConfigItem(typeof(T), visuals);
            currentItem.Subitems.Add(button);
            return this;
        }

        /// <summary>
        /// Null until UnderCommandBar has been called.
        /// </summary>
        public LocationConfigItem RootItem
        {
            get { return rootItem; }
        }      
    }

    /// <summary>
    /// Base class that will hook into the application.
    /// Usually you extend it with a simple class that has a declared
    /// name and iconName helps to button.
    /// Then all the Add-in chassis is created according to the configurator
    /// and all the buttons created are internally mapped to the actions you extended
    /// </summary>
    public abstract class AddinActionBase
    {
        /// <summary>
        /// Filled by AddinRegistry.SetRelatedAction right after the instance is created.
        /// </summary>
        private EnvDTE80.DTE2 applicationObject;
        private EnvDTE.AddIn addinInstance;
        private CommandBarButton relatedButton;

        /// <summary>
        /// The one method you need to implement is the action to execute.
        /// If you need to call a WebService please create a new thread to
        /// avoid blocking the UI
        /// </summary>
        public abstract void Execute();

        /// <summary>
        /// Implement this with cleanup code in case you need it
        /// </summary>
        public abstract void OnDisconnect();
        public EnvDTE80.DTE2 ApplicationObject
        {
            get { return applicationObject; }
            set { applicationObject = value; }
        }

        public EnvDTE.AddIn AddinInstance
        {
            get { return addinInstance; }
            set { addinInstance = value; }
        }

        public CommandBarButton RelatedButton
        {
            get { return relatedButton; }
            set { relatedButton = value; }
        }

        #region Common methods to use inside overriden classes

        /// <summary>
        /// Changes the caption of the live button this action was registered with, so the change
        /// shows at once.
        /// </summary>
        protected void SetButtonText(string newText)
        {
            RelatedButton.Caption = newText;
        }

        /// <summary>
        /// Uses the same loading and background replacement as at creation, resolved inside the
        /// icons directory. A missing file leaves the picture as it was.
        /// </summary>
        protected void SetButtonIcon(string iconFileNameWithoutPath)
        {
            string iconsDir = Helpers.AddinRegistry.GetIconsDirectory();
            string path = System.IO.Path.Combine(iconsDir, iconFileNameWithoutPath);
            Helpers.IconUtils.SetControlPicture(this.RelatedButton, path);
        }
        #endregion
    }
}
