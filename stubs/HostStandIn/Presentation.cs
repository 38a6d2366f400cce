// Stand-in for the host application's commands, command bars and tools: it keeps what the add-in
// registers, so that the host example can find the button and execute its command.
using System.Collections.Generic;
using System.Linq;

namespace Aveva.ApplicationFramework.Presentation
{
    public class Command
    {
        public string Key { get; set; }

        public object Value { get; set; }

        public virtual void Execute()
        {
        }
    }

    public class CommandManager
    {
        public List<Command> Commands { get; } = new List<Command>();
    }

    public class CommandBarManager
    {
        public CommandBarCollection CommandBars { get; } = new CommandBarCollection();

        /// <summary>
        /// The tools that hold commands; a command bar refers to them by Key.
        /// </summary>
        public ToolCollection RootTools { get; } = new ToolCollection();
    }

    public class CommandBarCollection : List<CommandBar>
    {
        public CommandBar AddCommandBar(string name)
        {
            CommandBar bar = new CommandBar(name);
            Add(bar);
            return bar;
        }
    }

    public class CommandBar
    {
        public CommandBar(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public ToolCollection Tools { get; } = new ToolCollection();
    }

    public class Tool
    {
        public string Key { get; set; }

        public string Caption { get; set; }

        public Command Command { get; set; }
    }

    public class ToolCollection : List<Tool>
    {
        public Tool AddButtonTool(string key, string caption, object image, Command command)
        {
            Tool tool = new Tool { Key = key, Caption = caption, Command = command };
            Add(tool);
            return tool;
        }

        /// <summary>
        /// Adds an entry for the root tool of that Key.
        /// </summary>
        public Tool AddTool(string key)
        {
            Tool tool = new Tool { Key = key };
            Add(tool);
            return tool;
        }

        public Tool this[string key]
        {
            get { return this.First(tool => tool.Key == key); }
        }
    }
}
