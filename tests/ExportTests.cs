/*
 * Builds component trees in code, exports them through occDataExchange and reads the files back
 * with MeshFile to check where each solid lands, how large it is and how negative parts are cut.
 * Part sets a primitive's position and orientation, the test fills in its sizes, and Export hangs
 * the parts under one Composite root and writes a new temporary file for the suffix. Checks
 * compare bounding boxes and volumes within a tolerance, as curved faces come back as triangles.
 * The last test instead builds its tree from a host model with ModelFactory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aveva.Addin.ModelDataExchangeAddin;
using Aveva.Pdms.Database;
using DataExchangeFacade;
using Xunit;

namespace ModelDataExchange.Tests
{
    public class ExportTests
    {
        private static readonly double[] Up = { 0, 0, 1 };

        [Theory]
        [InlineData(".stl")]
        [InlineData(".3ds")]
        [InlineData(".step")]
        [InlineData(".iges")]
        public void Perform_WritesTheTreesSolidsInPlace(string suffix)
        {
            Box box = Part(new Box(), 1000, 0, 0, Up);
            box.setLength(100);
            box.setWidth(200);
            box.setHeight(300);
            Cylinder cylinder = Part(new Cylinder(), 0, 500, 0, new double[] { 1, 0, 0 });
            cylinder.setRadius(50);
            cylinder.setHeight(400);
            // Boxes are centred on their position with length along X, width along Y and height
            // along Z, so 100 x 200 x 300 at 1000 0 0 spans 950 to 1050 in x; the cylinder, 400
            // long along X, is centred on 0 500 0 the same way.
            double[] boxBounds = { 950, -100, -150, 1050, 100, 150 };
            double[] cylinderBounds = { -200, 450, -50, 200, 550, 50 };

            string file = Export(suffix, box, cylinder);

            if (suffix == ".stl")
            {
                // An STL file holds all triangles together, so only the union of both boxes can be
                // checked.
                Assert.True(MeshFile.Near(MeshFile.Bounds(MeshFile.Stl(file)), new double[] { -200, -100, -150, 1050, 550, 150 }, 0.5));
            }
            else if (suffix == ".3ds")
            {
                List<List<double[][]>> meshes = MeshFile.ThreeDs(file);
                // One mesh per solid, in the order the parts were added to the root.
                Assert.Equal(2, meshes.Count);
                Assert.True(MeshFile.Near(MeshFile.Bounds(meshes[0]), boxBounds, 0.5));
                Assert.True(MeshFile.Near(MeshFile.Bounds(meshes[1]), cylinderBounds, 0.5));
            }
            else if (suffix == ".step")
            {
                Assert.Equal(2, MeshFile.Count(file, "MANIFOLD_SOLID_BREP("));
            }
            else
            {
                // Each entity has two directory lines, both starting with its type: 186 is a solid.
                Assert.Equal(4, File.ReadLines(file).Count(line => line.Length >= 73 && line[72] == 'D' && line.Substring(0, 8).Trim() == "186"));
            }
        }

        [Fact]
        public void Perform_WithAnotherSuffix_WritesNothing()
        {
            Box box = Part(new Box(), 0, 0, 0, Up);
            box.setLength(10);
            box.setWidth(10);
            box.setHeight(10);
            // The suffix must match exactly, so upper-case .STL writes no file.
            Assert.False(File.Exists(Export(".STL", box)));
        }

        [Fact]
        public void Perform_CutsNegativePartsOutOfTheirOwners()
        {
            Box box = Part(new Box(), 0, 0, 0, Up);
            box.setLength(100);
            box.setWidth(100);
            box.setHeight(100);
            NegativeBox hole = Part(new NegativeBox(), 0, 0, 0, Up);
            hole.setLength(20);
            hole.setWidth(30);
            hole.setHeight(200);
            box.addChild(hole);
            Cylinder cylinder = Part(new Cylinder(), 500, 0, 0, Up);
            cylinder.setRadius(50);
            cylinder.setHeight(100);
            NegativeCylinder bore = Part(new NegativeCylinder(), 500, 0, 0, Up);
            bore.setRadius(25);
            bore.setHeight(200);
            cylinder.addChild(bore);

            List<double[][]> triangles = MeshFile.Stl(Export(".stl", box, cylinder));

            // The 200-high hole passes through the whole 100-high box and removes 20 x 30 x 100;
            // the bore does the same in the cylinder. Total: 1,000,000 - 60,000 + pi x 1,875 x
            // 100, about 1,529,049, allowed 1 % for faceting.
            double expected = 100 * 100 * 100 - 20 * 30 * 100 + Math.PI * (50 * 50 - 25 * 25) * 100;
            Assert.Equal(expected, MeshFile.Volume(triangles), expected * 0.01);
        }

        [Fact]
        public void Perform_FollowsTheGeometryConventionsOfEachPrimitive()
        {
            Cone cone = Part(new Cone(), 0, 0, 0, Up);
            cone.setBottomRadius(100);
            cone.setTopRadius(50);
            cone.setHeight(200);
            Dish cap = Part(new Dish(), 1000, 0, 0, Up);
            cap.setDiameter(400);
            cap.setHeight(100);
            Dish dish = Part(new Dish(), 2000, 0, 0, Up);
            dish.setDiameter(400);
            dish.setHeight(100);
            dish.setRadius(30);
            CircularTorus torus = Part(new CircularTorus(), 0, 2000, 0, Up);
            torus.setInsideRadius(100);
            torus.setOutsideRadius(300);
            torus.setAngle(90);
            Pyramid pyramid = Part(new Pyramid(), 3000, 0, 0, Up);
            pyramid.setXBottom(200);
            pyramid.setYBottom(100);
            pyramid.setXTop(100);
            pyramid.setYTop(40);
            pyramid.setXOffset(100);
            pyramid.setHeight(100);
            // Pointing north, the snout's height 300 runs along Y centred on its position, and its
            // top, diameter 100, sits 100 along local X, so z reaches 100 + 50 = 150.
            Snout snout = Part(new Snout(), 5000, 0, 0, new double[] { 0, 1, 0 });
            snout.setBottomDiameter(200);
            snout.setTopDiameter(100);
            snout.setXOffset(100);
            snout.setHeight(300);

            List<List<double[][]>> meshes = MeshFile.ThreeDs(Export(".3ds", cone, cap, dish, torus, pyramid, snout));

            Assert.Equal(6, meshes.Count);
            // The cone is centred on its position; both dishes stand on it and rise 100 with or
            // without a radius; the 90-degree torus sweeps from +X to +Y with tube radius (300 -
            // 100) / 2 = 100; the pyramid's 100-wide top, offset 100 along X, reaches x = 3000 +
            // 100 + 50.
            double[][] expected =
            {
                new double[] { -100, -100, -100, 100, 100, 100 },
                new double[] { 800, -200, 0, 1200, 200, 100 },
                new double[] { 1800, -200, 0, 2200, 200, 100 },
                new double[] { 0, 2000, -100, 300, 2300, 100 },
                new double[] { 2900, -50, -50, 3150, 50, 50 },
                // Along north, local X is up.
                new double[] { 4900, -150, -100, 5100, 150, 150 },
            };
            for (int i = 0; i < expected.Length; i++)
            {
                Assert.True(MeshFile.Near(MeshFile.Bounds(meshes[i]), expected[i], 1.5), "part " + i);
            }
            // A spherical cap with base radius a = 200 and height h = 100 holds pi h (3a² + h²) /
            // 6, about 6.81e6; the dish with no radius set is expected to match it within 2 %.
            double capVolume = Math.PI * 100 * (3 * 200 * 200 + 100 * 100) / 6;
            Assert.Equal(capVolume, MeshFile.Volume(meshes[1]), capVolume * 0.02);
        }

        [Fact]
        public void Perform_ExtrudesAFilletedLoop()
        {
            Extrusion extrusion = Part(new Extrusion(), 0, 0, 0, new double[] { 0, 1, 0 });
            extrusion.setHeight(50);
            extrusion.addChild(Loop(20));

            // The loop lies in the XZ plane and is extruded 50 along north; the radius-20 fillet
            // swaps one 20 x 20 corner for a quarter disc, taking 400 - 100 pi, about 85.8, from
            // the 10,000 square, about 495,708 in all.
            double expected = (100 * 100 - (20 * 20 - Math.PI * 20 * 20 / 4)) * 50;
            Assert.Equal(expected, MeshFile.Volume(MeshFile.Stl(Export(".stl", extrusion))), expected * 0.002);
        }

        [Fact]
        public void Perform_TurnsALoopAboutItsAxis()
        {
            Revolution revolution = Part(new Revolution(), 0, 0, 0, Up);
            revolution.setAngle(90);
            revolution.addChild(Loop(0));

            List<double[][]> triangles = MeshFile.Stl(Export(".stl", revolution));

            // The square lies 100 to 200 from the Z axis and 0 to 100 high, so a quarter turn
            // sweeps pi / 4 x (200² - 100²) x 100, about 2.36e6, staying where x and y are not
            // negative.
            double expected = Math.PI / 4 * (200 * 200 - 100 * 100) * 100;
            Assert.Equal(expected, MeshFile.Volume(triangles), expected * 0.01);
            Assert.True(MeshFile.Near(MeshFile.Bounds(triangles), new double[] { 0, 0, 0, 200, 200, 100 }, 0.5));
        }

        [Fact]
        public void Perform_PlacesCatalogueGeometryOnItsNozzleAndTubesOnTheirBranch()
        {
            // With ORI E the nozzle's local Z points east, so P1 and P2 run east from 100 0 0 and
            // PARAM 1 = 40 is the cylinder's diameter; the flange and tube start from the branch
            // at 0 1000 0, the tube running 300 from 20 0 0 along HDIR E with radius 114.3 / 2 =
            // 57.15.
            MeshFile.LoadModel(@"<WORL>
  <SITE NAME='/SITE'>
    <EQUI NAME='/E'>
      <NOZZ NAME='/N' POS='100 0 0' ORI='E' CATR='/NS' HEIG='50' />
    </EQUI>
    <BRAN NAME='/B' POS='0 1000 0' HDIR='E'>
      <FLAN NAME='/F' ORI='E' LDIR='E' CATR='/FS' />
      <TUBI NAME='/T' POS='20 0 0' ITLE='300' CATR='/PS' />
    </BRAN>
  </SITE>
  <CATA>
    <SPCO NAME='/NS' CATR='/NSC' />
    <SCOM NAME='/NSC' PARA='40' GMRE='/NG' PTRE='/NP' />
    <GMSE NAME='/NG'>
      <SCYL PAXI='P1' PDIS='0' PHEI='DDHEIGHT' PDIA='PARAM 1' />
      <SBOX PX='10' PY='0' PZ='0' PXLE='2' PYLE='4' PZLE='6' />
      <SCTO PAAX='P2' PBAX='P3' PDIA='10' />
      <LSNO PAAX='P1' PBAX='X' PBDI='50' PTDI='80' PBDM='40' PTDM='20' POFF='30' />
      <SDSH PAXI='-P1' PDIS='0' PDIA='40' PHEI='10' PRAD='0' />
    </GMSE>
    <PTSE NAME='/NP'>
      <PTAX NUMB='1' PAXI='Z' PDIS='0' />
      <PTAX NUMB='2' PAXI='Z' PDIS='DDHEIGHT' />
      <PTCA NUMB='3' PX='30' PY='0' PZ='80' PTCD='X' />
    </PTSE>
    <SPCO NAME='/FS' CATR='/FSC' />
    <SCOM NAME='/FSC' PARA='100 200 20' GMRE='/FG' />
    <GMSE NAME='/FG'>
      <LCYL PAXI='Z' PBDI='0' PTDI='PARAM 3' PDIA='PARAM 2' />
    </GMSE>
    <SCOM NAME='/PS' PARA='100 114.3' />
  </CATA>
</WORL>");
            ModelFactory factory = new ModelFactory();
            factory.initFactory(DbElement.GetElement("/SITE"));
            factory.buildModel();
            occDataExchange occ = new occDataExchange();
            string file = Path.GetTempFileName() + ".3ds";
            occ.setFileName(file);
            occ.setFileSuffix(".3ds");
            occ.setRootElement(factory.getRoot());
            occ.perform();

            List<double[]> bounds = MeshFile.ThreeDs(file).Select(MeshFile.Bounds).ToList();
            File.Delete(file);

            // On the nozzle, local X is up, local Y south and local Z east.
            double[][] expected =
            {
                new double[] { 20, 942.85, -57.15, 320, 1057.15, 57.15 },
                new double[] { 100, -20, -20, 150, 20, 20 },
                new double[] { 97, -2, 9, 103, 2, 11 },
                new double[] { 150, -5, -5, 185, 5, 30 },
                new double[] { 150, -20, -20, 180, 20, 40 },
                new double[] { 90, -20, -20, 100, 20, 20 },
                new double[] { 0, 900, -100, 20, 1100, 100 },
            };
            // Seven solids: the tube, the flange and the nozzle's five shapes; each expected box
            // may match any mesh, so the mesh order is free.
            Assert.Equal(expected.Length, bounds.Count);
            foreach (double[] part in expected)
            {
                // For example, the torus bends from P2, 50 east of the nozzle heading east, to P3
                // at local 30 0 80 heading up, so with diameter 10 it spans x 150 to 185 and z -5
                // to 30; the snout's top, diameter 20, sits POFF 30 up, giving z 20 to 40.
                Assert.Contains(bounds, b => MeshFile.Near(b, part, 1.5));
            }
        }

        [Fact]
        public void Dispose_Twice_FreesEachNativeObjectOnce()
        {
            Box box = Part(new Box(), 0, 0, 0, Up);
            box.setLength(10);
            box.setWidth(10);
            box.setHeight(10);
            ExportVisitor visitor = new ExportVisitor();
            box.accept(visitor);
            AxisDirection axis = new AxisDirection();
            // Each object appears twice, so each gets a second Dispose; the test passes when none
            // of these calls throws, the box having been visited first.
            foreach (IDisposable owner in new IDisposable[] { box, visitor, axis, box, visitor, axis })
            {
                owner.Dispose();
            }
        }

        private static T Part<T>(T part, double x, double y, double z, double[] orientation) where T : IComponent
        {
            part.setPosition(new[] { x, y, z });
            part.setOrientation(orientation);
            return part;
        }

        /// <summary>
        /// A loop of the square from (100, 0, 0) to (200, 0, 100) in the XZ plane, with the fillet
        /// radius at its first corner.
        /// </summary>
        private static Loop Loop(double radius)
        {
            Loop loop = new Loop();
            double[][] corners = { new double[] { 100, 0, 0 }, new double[] { 200, 0, 0 }, new double[] { 200, 0, 100 }, new double[] { 100, 0, 100 } };
            foreach (double[] corner in corners)
            {
                Vertex vertex = Part(new Vertex(), corner[0], corner[1], corner[2], Up);
                // Comparing by reference picks out the first corner, 100 0 0, so only it gets the
                // radius.
                vertex.setFilletRadius(corner == corners[0] ? radius : 0);
                loop.addChild(vertex);
            }
            return loop;
        }

        /// <summary>
        /// Exports the parts under one root to a new file of that suffix and returns its name.
        /// </summary>
        private static string Export(string suffix, params IComponent[] parts)
        {
            Composite root = new Composite();
            foreach (IComponent part in parts)
            {
                root.addChild(part);
            }
            occDataExchange occ = new occDataExchange();
            // A GUID name gives each export its own file, whatever the suffix.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + suffix);
            occ.setFileName(file);
            occ.setFileSuffix(suffix);
            occ.setRootElement(root);
            occ.perform();
            return file;
        }
    }
}
