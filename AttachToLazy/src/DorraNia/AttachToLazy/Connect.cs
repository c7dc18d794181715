using System;
using System.Windows.Forms;
using Extensibility;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;
using DeclarativeAddinCreator.Helpers;
using DorraNia.AttachToLazy.CustomActions;
using DeclarativeAddinCreator;

namespace DorraNia.AttachToLazy
{
    /// <summary>The object for implementing an Add-in.</summary>
    /// <seealso class='IDTExtensibility2' />
    public class Connect : IDTExtensibility2, IDTCommandTarget
    {
        const string ToolbarName = "AttachToLazy";
        private DTE2 applicationObject;
        private AddIn addInInstance;
        /// <summary>
        /// Reports every command as supported and enabled, whatever its name.
        /// </summary>
        public void QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
        {
            status = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
        }

        /// <summary>
        /// Only the default execute option is handled; handled stays false for other options so the
        /// host can route the command elsewhere.
        /// </summary>
        public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
        {
            handled = false;
            if (executeOption == vsCommandExecOption.vsCommandExecOptionDoDefault)
            {
                // The command name is resolved to its registered action; a name with no registered
                // action is not handled here.
                AddinActionBase action = AddinRegistry.GetActionByName(commandName);
                action.Execute();
                handled = true;
            }
        }

        /// <summary>Implements the constructor for the Add-in object. Place your initialization code within this method.</summary>
        public Connect()
        {
        }
        
        /// <summary>Implements the OnConnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being loaded.</summary>
        /// <param term='application'>Root object of the host application.</param>
        /// <param term='connectMode'>Describes how the Add-in is being loaded.</param>
        /// <param term='addInInst'>Object representing this Add-in.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
        {
            applicationObject = (DTE2)application;
            addInInstance = (AddIn)addInInst;
            // Buttons are created only during UI setup or startup, not for other connect modes.
            if (connectMode == ext_ConnectMode.ext_cm_UISetup || connectMode == ext_ConnectMode.ext_cm_Startup)
            {
                try
                {
                    CommandBars commandBars = (CommandBars)applicationObject.CommandBars;
                    Commands2 commands = (Commands2)applicationObject.Commands;
                    AddinCreatorContext ctx = new AddinCreatorContext(applicationObject, addInInstance, commands, commandBars);

                    ButtonLocationConfigurator config = new ButtonLocationConfigurator();
                    // Buttons appear on the command bar in the order they are placed here.
                    config
                        .UnderCommandBar("AttachToProcess")
                        .PlaceButton<AttachManagedAction>()
                        .PlaceButton<AttachNativeAction>()
                        .PlaceButton<AttachNativeAndManagedAction>()
                        .PlaceButton<WaitAndAttachManagedAction>()
                        .PlaceButton<WaitAndAttachNativeAction>()
                        .PlaceButton<WaitAndAttachNativeAndManagedAction>()
                        .PlaceButton<OptionsAction>(default(ButtonVisuals));
                    
                    AddinReflector.LoadButtonsByConfiguration(config, ctx);                    
                }
                catch (Exception e)
                {
                    // Shows the error to the user before rethrowing, so a failed toolbar setup is
                    // visible and the exception still reaches the host.
                    System.Windows.Forms.MessageBox.Show(e.Message + " " + e.StackTrace + " " + e.Source);
                    throw;
                }
                
            }
        }

        /// <summary>Implements the OnDisconnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being unloaded.</summary>
        /// <param term='disconnectMode'>Describes how the Add-in is being unloaded.</param>
        /// <param term='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref System.Array custom)
        {
            // No cleanup is done on unload, whatever the disconnect mode.
            if (disconnectMode == ext_DisconnectMode.ext_dm_UserClosed)
            {
                
            }
        }
        
        /// <summary>Implements the OnAddInsUpdate method of the IDTExtensibility2 interface. Receives notification when the collection of Add-ins has changed.</summary>
        /// <param term='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />		
        public void OnAddInsUpdate(ref System.Array custom)
        {
        }
        
        /// <summary>Implements the OnStartupComplete method of the IDTExtensibility2 interface. Receives notification that the host application has completed loading.</summary>
        /// <param term='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnStartupComplete(ref System.Array custom)
        {
        }
        
        /// <summary>Implements the OnBeginShutdown method of the IDTExtensibility2 interface. Receives notification that the host application is being unloaded.</summary>
        /// <param term='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnBeginShutdown(ref System.Array custom)
        {
        }        
    }
}
