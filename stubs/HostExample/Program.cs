// Host example, a stand-in for the host application: it loads a model file, makes the named
// element current, starts the add-in and presses its "Model Export" button.
using System;
using System.Linq;
using Aveva.Addin.ModelDataExchangeAddin;
using Aveva.ApplicationFramework;
using Aveva.ApplicationFramework.Presentation;
using Aveva.Pdms.Database;

namespace HostExample
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: HostExample.exe MODEL.xml /ELEMENT");
                return 2;
            }
            DbElement.Load(args[0]);
            DbElement element = DbElement.GetElement(args[1]);
            if (!element.IsValid)
            {
                Console.Error.WriteLine("No element " + args[1] + " in " + args[0]);
                return 1;
            }
            DbElement.SetCurrentElement(element);

            CommandManager commandManager = new CommandManager();
            CommandBarManager commandBarManager = new CommandBarManager();
            ServiceManager serviceManager = new ServiceManager();
            serviceManager.AddService(typeof(CommandManager), commandManager);
            serviceManager.AddService(typeof(CommandBarManager), commandBarManager);
            new DataExchangeAddin().Start(serviceManager);

            CommandBar bar = commandBarManager.CommandBars.First(b => b.Name == "Model Export");
            commandBarManager.RootTools[bar.Tools[0].Key].Command.Execute();
            return 0;
        }
    }
}
