using System;
using System.Linq;
using Aveva.Addin.ModelDataExchangeAddin;
using Aveva.ApplicationFramework;
using Aveva.ApplicationFramework.Presentation;
using Aveva.Pdms.Database;
using DataExchangeFacade;
using Xunit;

namespace ModelDataExchange.Tests
{
    public class AddinTests
    {
        /// <summary>
        /// /S gives PARAM 1 to 3 as 100, 150 and 20 and refers to the point set /PT; /N gives
        /// DDHEIGHT 200, DDANGLE 30, DDRADIUS 15 and IPARAM 1 = 7, while /N2 gives none of these.
        /// </summary>
        private const string Points = @"<WORL>
  <NOZZ NAME='/N' HEIG='200' ANGL='30' RADI='15' IPAR='7' />
  <NOZZ NAME='/N2' />
  <SCOM NAME='/S' PARA='100 150 20' PTRE='/PT' />
  <PTSE NAME='/PT'>
    <PTAX NUMB='1' PAXI='Z' PDIS='PARAM 3' />
    <PTCA NUMB='2' PX='10' PY='20' PZ='30' PTCD='X' />
    <PTMI NUMB='3' PX='1' PY='2' PZ='3' PAXI='X DDANGLE Y' />
    <PTPOS NUMB='4' PX='4' PY='5' PZ='6' PTCD='-Y' />
  </PTSE>
</WORL>";

        [Fact]
        public void Start_RegistersTheCommandTheBarAndTheButtonJoinedByOneKey()
        {
            // The add-in receives only the service manager, so the managers it fills must be
            // registered there before Start; the test then inspects these same instances.
            CommandManager commandManager = new CommandManager();
            CommandBarManager commandBarManager = new CommandBarManager();
            ServiceManager serviceManager = new ServiceManager();
            serviceManager.AddService(typeof(CommandManager), commandManager);
            serviceManager.AddService(typeof(CommandBarManager), commandBarManager);

            new DataExchangeAddin().Start(serviceManager);

            Command command = Assert.Single(commandManager.Commands);
            CommandBar bar = Assert.Single(commandBarManager.CommandBars);
            Assert.Equal("Model Export", bar.Name);
            Assert.Equal(command.Key, Assert.Single(bar.Tools).Key);
            Tool button = Assert.Single(commandBarManager.RootTools);
            Assert.Equal(command.Key, button.Key);
            Assert.Equal("Model Export", button.Caption);
            Assert.Same(command, button.Command);
        }

        [Fact]
        public void BuildModel_ConvertsTheHierarchyWithTheTubesOnTheRoot()
        {
            // The expected positions add up down the tree from the start element without its own
            // POS: /E's 1000 0 0 plus /B's 0 0 50 gives 1000 0 50, /NB adds 1 2 3 for 1001 2 53,
            // and /Z's 100 0 0 never counts.
            MeshFile.LoadModel(@"<WORL>
  <ZONE NAME='/Z' POS='100 0 0'>
    <EQUI NAME='/E' POS='1000 0 0'>
      <BOX NAME='/B' POS='0 0 50' XLEN='10' YLEN='20' ZLEN='30'>
        <NBOX NAME='/NB' POS='1 2 3' XLEN='1' YLEN='1' ZLEN='1' />
      </BOX>
      <CYLI NAME='/C' POS='0 100 0' ORI='E' DIAM='40' HEIG='10' />
    </EQUI>
    <PIPE NAME='/P'>
      <BRAN NAME='/BR' HDIR='N'>
        <TUBI NAME='/T' POS='5 0 0' ITLE='250' LBOR='50' CATR='/PS' />
      </BRAN>
    </PIPE>
  </ZONE>
  <SCOM NAME='/PS' PARA='50 60.3' />
</WORL>");
            ModelFactory factory = new ModelFactory();
            factory.initFactory(DbElement.GetElement("/Z"));
            factory.buildModel();

            IComponent root = factory.getRoot();
            // The tube is lifted onto the root ahead of the zone, yet it also stays under /P and
            // /BR, as the last assertion shows.
            Assert.Equal(2, root.countChild());
            Tubing tube = Assert.IsType<Tubing>(root.getChild(0));
            // Nominal bore is PARA 1 of /PS (50) and outside diameter PARA 2 (60.3); the direction
            // north comes from the branch's HDIR.
            Assert.Equal(new[] { 250.0, 60.3, 50.0 }, new[] { tube.getLength(), tube.getOutsideDiameter(), tube.getNominalBore() });
            Assert.Equal(new[] { 5.0, 0, 0 }, tube.getPosition());
            Assert.Equal(new[] { 0.0, 1, 0 }, tube.getOrientation());

            IComponent zone = root.getChild(1);
            Assert.Equal(new[] { "/Z", "ZONE" }, new[] { zone.getName(), zone.getType() });
            Assert.Equal(new[] { 0.0, 0, 0 }, zone.getPosition());
            IComponent equipment = zone.getChild(0);
            Assert.Equal(new[] { "/E", "/P" }, new[] { equipment.getName(), zone.getChild(1).getName() });
            Box box = Assert.IsType<Box>(equipment.getChild(0));
            Assert.Equal(new[] { 1000.0, 0, 50 }, box.getPosition());
            NegativeBox hole = Assert.IsType<NegativeBox>(box.getChild(0));
            Assert.Equal(new[] { 1001.0, 2, 53 }, hole.getPosition());
            Cylinder cylinder = Assert.IsType<Cylinder>(equipment.getChild(1));
            Assert.Equal(new[] { "/C", "CYLI" }, new[] { cylinder.getName(), cylinder.getType() });
            Assert.Equal(20.0, cylinder.getRadius());
            Assert.Equal(new[] { 1.0, 0, 0 }, cylinder.getOrientation());
            Assert.Equal("TUBI", zone.getChild(1).getChild(0).getChild(0).getType());
        }

        /// <summary>
        /// DIFFERENCE 5 PARAM 1 gives 100 - 5, the second operand less the first; the /N2 row gives
        /// 100 + 0, so a missing IPAR counts as zero.
        /// </summary>
        [Theory]
        [InlineData("/N", "DDHEIGHT", 200)]
        [InlineData("/N", "(DDANGLE * 2)", 60)]
        [InlineData("/N", "DDRADIUS", 15)]
        [InlineData("/N", "(PARAM 2 + IPARAM 1)", 157)]
        [InlineData("/N2", "(PARAM 1 + IPARAM 1)", 100)]
        [InlineData("/N", "SUM PARAM 1 5", 105)]
        [InlineData("/N", "DIFFERENCE 5 PARAM 1", 95)]
        [InlineData("/N", "TIMES PARAM 3 2", 40)]
        [InlineData("/N", "TANF PARAM 1 90", 100)]
        public void EvalDouble_FillsPlaceholdersAndWords(string element, string expression, double expected)
        {
            Assert.Equal(expected, Utilities(element).EvalDouble(expression), 9);
        }

        /// <summary>
        /// A leading minus reverses only the direction; P3 turns X by DDANGLE = 30 degrees toward
        /// Y, giving cos 30, sin 30, 0; the undefined P9 falls back to the origin pointing up, the
        /// same result as Y turned 90 degrees toward Z.
        /// </summary>
        [Theory]
        [InlineData("P1", 0, 0, 20, 0, 0, 1)]
        [InlineData("-P1", 0, 0, 20, 0, 0, -1)]
        [InlineData("-P2", 10, 20, 30, -1, 0, 0)]
        [InlineData("P3", 1, 2, 3, 0.8660254037844387, 0.5, 0)]
        [InlineData("-P3", 1, 2, 3, -0.8660254037844387, -0.5, 0)]
        [InlineData("P4", 4, 5, 6, 0, -1, 0)]
        [InlineData("P9", 0, 0, 0, 0, 0, 1)]
        [InlineData("Y 90 Z", 0, 0, 0, 0, 0, 1)]
        public void EvalAxisDirection_PlacesEachKindOfPoint(string text, double x, double y, double z, double dx, double dy, double dz)
        {
            using (AxisDirection axis = Utilities("/N").EvalAxisDirection(text))
            {
                Assert.True(MeshFile.Near(axis.getLocation().Concat(axis.getDirection()).ToArray(), new[] { x, y, z, dx, dy, dz }, 1e-9));
            }
        }

        /// <summary>
        /// Reloads Points on every call so each case starts from the same model; DD words and
        /// IPARAM read the model element, PARAM reads the component /S.
        /// </summary>
        private static CategoryUtilities Utilities(string element)
        {
            MeshFile.LoadModel(Points);
            CategoryUtilities utilities = new CategoryUtilities();
            utilities.setComponent(DbElement.GetElement("/S"));
            utilities.setModelElement(DbElement.GetElement(element));
            return utilities;
        }
    }
}
