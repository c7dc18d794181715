// Stands in for Visual Studio: the IDE's commands and command bars, only the members that the
// add-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.CommandBars;

namespace VisualStudio
{
    /// <summary>
    /// The application object handed to OnConnection. It starts with one bar, "MenuBar", holding a
    /// "Tools" popup.
    /// </summary>
    public class Dte : StandIn
    {
        private readonly BarSet bars = new BarSet();
        private readonly CommandSet commands;
        private readonly Debugger debugger = new Debugger();

        public Dte()
            : base(typeof(EnvDTE80.DTE2), typeof(EnvDTE.DTE))
        {
            commands = new CommandSet(bars);
            Bar menuBar = bars.Add("MenuBar");
            menuBar.Visible = true;
            menuBar.Insert(new BarControl("Tools", new Bar("Tools")), 1);
        }

        public object CommandBars
        {
            get { return bars.Proxy; }
        }

        public object Commands
        {
            get { return commands.Proxy; }
        }

        public object Debugger
        {
            get { return debugger.Proxy; }
        }

        public IEnumerable<Bar> Bars
        {
            get { return bars.All; }
        }
    }

    /// <summary>
    /// The add-in as the host knows it; its ProgID is the full name of its Connect class.
    /// </summary>
    public class AddIn : StandIn
    {
        public AddIn(string progId)
            : base(typeof(EnvDTE.AddIn))
        {
            ProgID = progId;
        }

        public string ProgID { get; private set; }
    }

    public class CommandSet : StandIn
    {
        private readonly BarSet bars;
        private readonly List<Command> commands = new List<Command>();

        public CommandSet(BarSet bars)
            : base(typeof(EnvDTE80.Commands2), typeof(EnvDTE.Commands))
        {
            this.bars = bars;
        }

        public object Item(object index, int id)
        {
            // The id argument is ignored and only a full-name match is found, whereas the real
            // Commands.Item uses id to pick a command when index is a command-group GUID.
            Command command = commands.FirstOrDefault(c => c.Name == (string)index);
            if (command == null)
                throw new ArgumentException("No command is named " + index);
            return command.Proxy;
        }

        public object AddNamedCommand2(object addIn, string name, string buttonText, string tooltip, bool msoButton,
            object bitmap, object[] contextUIGuids, int status, int style, object controlType)
        {
            // Bitmap, style, status and control type are ignored, and a second command with the
            // same name is added without complaint, whereas the real AddNamedCommand2 throws
            // ArgumentException for a name already in use.
            Command command = new Command(((EnvDTE.AddIn)addIn).ProgID + "." + name, buttonText, tooltip, commands);
            commands.Add(command);
            return command.Proxy;
        }

        public object AddCommandBar(string name, object type, object parent, int position)
        {
            // Type, parent and position are ignored, so every new bar is a plain top-level bar
            // rather than the menu, toolbar or popup under the given parent that Visual Studio
            // creates.
            return bars.Add(name).Proxy;
        }
    }

    public class Command : StandIn
    {
        private readonly List<Command> owner;
        private readonly List<Bar> bars = new List<Bar>();

        public Command(string name, string buttonText, string tooltip, List<Command> owner)
            : base(typeof(EnvDTE.Command))
        {
            Name = name;
            ButtonText = buttonText;
            Tooltip = tooltip;
            this.owner = owner;
        }

        public string Name { get; private set; }

        public string ButtonText { get; private set; }

        public string Tooltip { get; private set; }

        public void Delete()
        {
            owner.Remove(this);
            foreach (Bar bar in bars)
                bar.RemoveControlsOf(this);
        }

        public object AddControl(object bar, int position)
        {
            Bar target = Dispatcher.Target<Bar>(bar);
            BarControl button = new BarControl(this);
            target.Insert(button, position);
            bars.Add(target);
            return button.Proxy;
        }
    }

    public class BarSet : StandIn
    {
        private readonly List<Bar> bars = new List<Bar>();

        public BarSet()
            : base(typeof(CommandBars))
        {
        }

        public object this[object index]
        {
            get
            {
                Bar bar = bars.FirstOrDefault(b => b.Name == (string)index);
                if (bar == null)
                    throw new ArgumentException("No command bar is named " + index);
                return bar.Proxy;
            }
        }

        public IEnumerable<Bar> All
        {
            get { return bars; }
        }

        public Bar Add(string name)
        {
            Bar bar = new Bar(name);
            bars.Add(bar);
            return bar;
        }
    }

    /// <summary>
    /// A command bar. Its controls are found by 1-based position or by caption.
    /// </summary>
    public class Bar : StandIn
    {
        private readonly List<BarControl> controls = new List<BarControl>();
        private readonly ControlList controlList;

        public Bar(string name)
            : base(typeof(CommandBar))
        {
            Name = name;
            controlList = new ControlList(controls);
        }

        public string Name { get; private set; }

        public bool Visible { get; set; }

        public object Controls
        {
            get { return controlList.Proxy; }
        }

        public IEnumerable<BarControl> All
        {
            get { return controls; }
        }

        public void Insert(BarControl control, int position)
        {
            controls.Insert(Math.Min(Math.Max(position, 1), controls.Count + 1) - 1, control);
        }

        public void RemoveControlsOf(Command command)
        {
            controls.RemoveAll(c => c.Command == command);
        }
    }

    public class ControlList : StandIn
    {
        private readonly List<BarControl> controls;

        public ControlList(List<BarControl> controls)
            : base(typeof(CommandBarControls))
        {
            this.controls = controls;
        }

        public object this[object index]
        {
            get
            {
                BarControl control;
                if (index is int)
                {
                    int position = (int)index;
                    if (position < 1 || position > controls.Count)
                        throw new ArgumentException("No control at position " + position);
                    control = controls[position - 1];
                }
                else
                {
                    control = controls.FirstOrDefault(c => c.Caption == (string)index);
                    if (control == null)
                        throw new ArgumentException("No control has the caption " + index);
                }
                return control.Proxy;
            }
        }
    }

    /// <summary>
    /// A button made for a command, or a popup with a bar of its own.
    /// </summary>
    public class BarControl : StandIn
    {
        private readonly Bar popupBar;

        public BarControl(Command command)
            : base(typeof(CommandBarButton), typeof(CommandBarControl))
        {
            Command = command;
            Caption = command.ButtonText;
            TooltipText = command.Tooltip;
        }

        public BarControl(string caption, Bar popupBar)
            : base(typeof(CommandBarPopup), typeof(CommandBarControl))
        {
            Caption = caption;
            this.popupBar = popupBar;
        }

        public Command Command { get; private set; }

        public string Caption { get; set; }

        public string TooltipText { get; set; }

        public bool BeginGroup { get; set; }

        public MsoButtonStyle Style { get; set; }

        public object Picture { get; set; }

        public object CommandBar
        {
            get { return popupBar.Proxy; }
        }

        public Bar PopupBar
        {
            get { return popupBar; }
        }
    }
}
