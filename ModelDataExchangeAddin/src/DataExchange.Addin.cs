namespace Aveva.Addin.ModelDataExchangeAddin
{
    using System.ComponentModel;
    using System.Linq;
    using System.IO;
    using Aveva.ApplicationFramework;
    using Aveva.ApplicationFramework.Presentation;
    using System.Windows.Forms;
    using DataExchangeFacade;

    /// <summary>
    /// Registers one toolbar button that exports the current element to a 3D CAD file chosen by the
    /// user.
    /// </summary>
    public class DataExchangeAddin : Aveva.ApplicationFramework.IAddin
    {
        public string Description
        {
            get
            {
                // Summary:
                // Gets a description of the addin.
                return "AVEVA Model Data Exchange.";
            }
        }

        public string Name
        {
            get
            {
                // Summary:
                // Gets the addin name.
                return "ModelDataExchangeAddin";
            }
        }

        public void Stop()
        {
        }

        public void Start(Aveva.ApplicationFramework.ServiceManager serviceManager)
        {

            // Command Manager to register commands
            CommandManager commandManager = (CommandManager) serviceManager.GetService(typeof(CommandManager));
            // Command Bar Manager to add CommandBars and CommandBarTools
            CommandBarManager commandBarManager = (CommandBarManager)serviceManager.GetService(typeof(CommandBarManager));

            ModelExportCommand dataExchangeCommand = new ModelExportCommand();

            
            // The command is added before any tool refers to its Key, and the root button tool is
            // created before the command bar adds it by that Key.
            commandManager.Commands.Add(dataExchangeCommand);

            // Create a new command bar
            CommandBar lsCommandBar = commandBarManager.CommandBars.AddCommandBar("Model Export");

            // create a button tool with the command and add to root toolbar
            commandBarManager.RootTools.AddButtonTool(dataExchangeCommand.Key, "Model Export", null, dataExchangeCommand);

            // add the tool to CommandBar
            lsCommandBar.Tools.AddTool(dataExchangeCommand.Key);
        }
    }

    class ModelExportCommand : Aveva.ApplicationFramework.Presentation.Command
    {
        public ModelExportCommand()
        {
            // Key is the only link between the command, the root button tool and the command bar
            // entry.
            this.Key = "ModelExportCommand";            
            this.Value = "ModelExportCommand";
        }

        // override "Execute" Method of the command
        public override void Execute()
        {
            // Get the current element
            Aveva.Pdms.Database.DbElement aModelElement = Aveva.Pdms.Database.DbElement.GetElement("CE");
            
            // Create a SaveFileDialog object.
            SaveFileDialog SaveDialog = new SaveFileDialog();

            // Setting the filters
            SaveDialog.Filter = "IGES Files(*.iges)|*.iges|STL Files(*.stl)|*.stl|STEP Files(*.step)|*.step|3DS Files(*.3ds)|*.3ds";
            // FilterIndex is 1-based, so IGES is the default format.
            SaveDialog.FilterIndex = 1;
            SaveDialog.RestoreDirectory = true;
            SaveDialog.FileName = aModelElement.ToString();


            // On cancel nothing is built and no file is written.
            if (SaveDialog.ShowDialog() == DialogResult.OK)
            {
            // create a instance 
                ModelFactory mf = new ModelFactory();

                // get a instance of the export facade class
                DataExchangeFacade.occDataExchange occ = new DataExchangeFacade.occDataExchange();
                occ.setFileName(SaveDialog.FileName);
                // The format follows the extension of the chosen name, passed with its leading dot
                // (".stl"), not the filter index.
                occ.setFileSuffix(Path.GetExtension(SaveDialog.FileName));

            // use the model element to initialize model factory
                mf.initFactory(aModelElement);

            // build the model data
                mf.buildModel();

            // set model data to facade class
                occ.setRootElement(mf.getRoot());

            // create the 3d cad file from the model data
                occ.perform();
            }
            SaveDialog.Dispose();
        }
    }
}
