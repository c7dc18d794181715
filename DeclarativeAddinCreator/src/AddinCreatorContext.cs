/*
 * Bundles the host objects needed while building buttons (the DTE application, the add-in
 * instance, its command collection and the command bars) with a settable Tag. AddinReflector uses
 * the Tag to point at the bar or menu popup currently being filled.
 */
using Microsoft.VisualStudio.CommandBars;

namespace DeclarativeAddinCreator
{
    public class AddinCreatorContext
    {
        private EnvDTE80.DTE2 applicationObject;

        public EnvDTE80.DTE2 ApplicationObject
        {
            get { return applicationObject; }
        }
        private EnvDTE.AddIn addInInstance;

        public EnvDTE.AddIn AddInInstance
        {
            get { return addInInstance; }
        }
        private EnvDTE80.Commands2 commands;

        public EnvDTE80.Commands2 Commands
        {
            get { return commands; }
        }
        private CommandBars bars;

        public CommandBars Bars
        {
            get { return bars; }
        }

        public AddinCreatorContext(EnvDTE80.DTE2 applicationObject, EnvDTE.AddIn addInInstance, EnvDTE80.Commands2 commands, CommandBars bars, object tag)
        {
            this.applicationObject = applicationObject;
            this.addInInstance = addInInstance;
            this.commands = commands;
            this.bars = bars;
            this.Tag = tag;
        }

        /// <summary>
        /// During the tree walk this holds a CommandBar, a CommandBarPopup or whatever control a
        /// menu name was looked up as.
        /// </summary>
        private object tag;

        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        /// <summary>
        /// Leaves Tag null; the reflector assigns it once it reaches a command bar item.
        /// </summary>
        public AddinCreatorContext(EnvDTE80.DTE2 applicationObject, EnvDTE.AddIn addInInstance, EnvDTE80.Commands2 commands, CommandBars bars)
        {
            this.applicationObject = applicationObject;
            this.addInInstance = addInInstance;
            this.commands = commands;
            this.bars = bars;
        }

        /// <summary>
        /// The new context shares the same host objects and starting Tag, so a child visit can
        /// reassign its Tag without changing the parent's.
        /// </summary>
        public AddinCreatorContext Copy()
        {
            return new AddinCreatorContext(applicationObject, addInInstance, commands, bars, Tag);
        }
    }
}
