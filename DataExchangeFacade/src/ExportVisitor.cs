/*
 * Turns a component tree into native solids for export. A tree walk calls one apply overload per
 * node. Fittings and nozzles pass their position and orientation down to their direct children.
 * Primitive parts call a native builder with dimensions taken from the part, and append cuts away
 * any negative children whose shapes are already set before storing the result. The solids gather
 * in one native list, which a caller reads afterwards through init, more, current and next, in
 * that order. The visitor holds the list and iterator pointers from construction until Dispose or
 * finalization.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace DataExchangeFacade
{
    /// <summary>
    /// Builds the solid of each part with dimensions in the current element's coordinates, sets it
    /// on the part and appends it to a native shape list, which init, more, current and next walk.
    /// Negative parts are cut out of the part that owns them and are not appended themselves.
    /// Nozzles and fittings give their direct children their position and orientation first. The
    /// list and iterator pointers are released by Dispose or the finalizer.
    /// </summary>
    public class ExportVisitor : ComponentVisitor, IDisposable
    {
        private int mShapeIndex;

        /// <summary>
        /// Native list that every appended solid goes into. It is created in the constructor and
        /// set to null in Release, so it must not be used after Dispose.
        /// </summary>
        private unsafe TopoDS_ListOfShape* mShapes;

        /// <summary>
        /// Native iterator over mShapes. Its results only mean something after init has bound it to
        /// the list.
        /// </summary>
        private unsafe TopoDS_ListIteratorOfListOfShape* mShapeItr;

        /// <summary>
        /// The local origin, where Box and NegativeBox are centred.
        /// </summary>
        private static readonly double[] Origin = new double[3];

        /// <summary>
        /// Both native objects are created here, so the only setup a caller needs before reading
        /// shapes is the walk itself and then init.
        /// </summary>
        public unsafe ExportVisitor()
        {
            mShapes = NativeMethods.TopoDS_ListOfShape_New();
            mShapeItr = NativeMethods.TopoDS_ListIteratorOfListOfShape_New();
        }

        ~ExportVisitor()
        {
            // The finalizer reaches the same Release as explicit disposal, so a visitor that was
            // never disposed still has its pointers freed.
            Dispose(false);
        }

        [DebuggerNonUserCode]
        private void Destroy()
        {
            Release();
        }

        [DebuggerNonUserCode]
        private unsafe void Release()
        {
            // The null check, together with nulling the field afterwards, makes a second Release
            // skip freeing the list again.
            if (mShapes != null)
            {
                NativeMethods.TopoDS_ListOfShape_Dispose(mShapes);
                mShapes = null;
            }
            NativeMethods.TopoDS_ListIteratorOfListOfShape_Dispose(mShapeItr);
            mShapeItr = null;
        }

        /// <summary>
        /// Binds the iterator to mShapes. Call this before more, next or current.
        /// </summary>
        public unsafe void init()
        {
            NativeMethods.TopoDS_ListIteratorOfListOfShape_Initialize(mShapeItr, mShapes);
        }

        /// <summary>
        /// Marshalled as a one-byte boolean. The native flag counts as true only when it equals
        /// exactly 1, so any other value ends a read loop.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool more()
        {
            return NativeMethods.TopoDS_ListIteratorOfListOfShape_More(mShapeItr) == 1u;
        }

        public unsafe void next()
        {
            // Advances the iterator by one element. The export loop calls it after current, so
            // each shape is read once.
            NativeMethods.TopoDS_ListIteratorOfListOfShape_Next(mShapeItr);
        }

        public unsafe TopoDS_Shape* current()
        {
            // Reads the shape at the iterator's position. The export loop calls it only while more
            // returns true.
            return NativeMethods.TopoDS_ListIteratorOfListOfShape_Value(mShapeItr);
        }

        /// <summary>
        /// Copies the cap's position and orientation onto each direct child; deeper descendants are
        /// not touched here. A cap with no children is left unchanged. The other part overloads
        /// follow the same rule.
        /// </summary>
        public override void apply(Cap cap)
        {
            for (int i = 0; i < cap.countChild(); i++)
            {
                cap.getChild(i).setPosition(cap.getPosition());
                cap.getChild(i).setOrientation(cap.getOrientation());
            }
        }

        public override void apply(Weld weld)
        {
            for (int i = 0; i < weld.countChild(); i++)
            {
                weld.getChild(i).setPosition(weld.getPosition());
                weld.getChild(i).setOrientation(weld.getOrientation());
            }
        }

        public override void apply(Reducer reducer)
        {
            for (int i = 0; i < reducer.countChild(); i++)
            {
                reducer.getChild(i).setPosition(reducer.getPosition());
                reducer.getChild(i).setOrientation(reducer.getOrientation());
            }
        }

        public override void apply(Elbow elbow)
        {
            for (int i = 0; i < elbow.countChild(); i++)
            {
                elbow.getChild(i).setPosition(elbow.getPosition());
                elbow.getChild(i).setOrientation(elbow.getOrientation());
            }
        }

        public override void apply(Valve valve)
        {
            for (int i = 0; i < valve.countChild(); i++)
            {
                valve.getChild(i).setPosition(valve.getPosition());
                valve.getChild(i).setOrientation(valve.getOrientation());
            }
        }

        public override void apply(Tee tee)
        {
            for (int i = 0; i < tee.countChild(); i++)
            {
                tee.getChild(i).setPosition(tee.getPosition());
                tee.getChild(i).setOrientation(tee.getOrientation());
            }
        }

        public override void apply(Flange flange)
        {
            for (int i = 0; i < flange.countChild(); i++)
            {
                flange.getChild(i).setPosition(flange.getPosition());
                flange.getChild(i).setOrientation(flange.getOrientation());
            }
        }

        public override void apply(Nozzle nozzle)
        {
            for (int i = 0; i < nozzle.countChild(); i++)
            {
                nozzle.getChild(i).setPosition(nozzle.getPosition());
                nozzle.getChild(i).setOrientation(nozzle.getOrientation());
            }
        }

        /// <summary>
        /// Snout children are not repositioned by this visitor.
        /// </summary>
        public override unsafe void apply(Snout snout)
        {
            // The offset carries the snout's X and Y offsets with a zero Z component. With height
            // 8, the bottom and top passed are -4 and 4, symmetric about zero, and each radius is
            // half the matching diameter.
            double[] offset = new double[3] { snout.getXOffset(), snout.getYOffset(), 0.0 };
            append(snout, BRepOffsetAPI_ThruSections_Frustum(snout.getPosition(), snout.getOrientation(), null,
                -snout.getHeight() / 2, snout.getBottomDiameter() / 2, snout.getHeight() / 2, snout.getTopDiameter() / 2, offset));
        }

        public override unsafe void apply(Box box)
        {
            // Box is centred at the all-zero Origin, so a 2 by 4 by 6 box spans -1 to 1, -2 to 2
            // and -3 to 3 locally.
            append(box, BRepPrimAPI_MakeBox_Shape(box.getPosition(), box.getOrientation(), Origin,
                box.getLength(), box.getWidth(), box.getHeight()));
        }

        public override unsafe void apply(NegativeBox box)
        {
            // A negative box is only built and stored on itself and is never appended. It reaches
            // the export only as a cut in the part whose append finds it among its children.
            box.setShape(BRepPrimAPI_MakeBox_Shape(box.getPosition(), box.getOrientation(), Origin,
                box.getLength(), box.getWidth(), box.getHeight()));
        }

        public override unsafe void apply(Cylinder cylinder)
        {
            // The start distance is minus half the height, so a height of 10 starts at -5 and runs
            // 10 along the local Z axis (null axis). This puts the cylinder symmetric about the
            // local origin, like the box.
            append(cylinder, BRepPrimAPI_MakeCylinder_Shape(cylinder.getPosition(), cylinder.getOrientation(), null,
                -cylinder.getHeight() / 2, cylinder.getRadius(), cylinder.getHeight()));
        }

        public override unsafe void apply(NegativeCylinder cylinder)
        {
            // Same geometry as Cylinder, but only stored on the part so that its owner's append
            // can cut it.
            cylinder.setShape(BRepPrimAPI_MakeCylinder_Shape(cylinder.getPosition(), cylinder.getOrientation(), null,
                -cylinder.getHeight() / 2, cylinder.getRadius(), cylinder.getHeight()));
        }

        public override unsafe void apply(Cone cone)
        {
            // Unlike Snout, the cone's radii are passed unhalved and its offset is the all-zero
            // Origin. Height 6 with radii 3 and 1 gives a bottom of -3 with radius 3 and a top of
            // 3 with radius 1.
            append(cone, BRepOffsetAPI_ThruSections_Frustum(cone.getPosition(), cone.getOrientation(), null,
                -cone.getHeight() / 2, cone.getBottomRadius(), cone.getHeight() / 2, cone.getTopRadius(), Origin));
        }

        public override unsafe void apply(Dish dish)
        {
            // Dish uses the local Z axis (null) and a distance of 0, whereas Sdish takes both from
            // its own axis.
            append(dish, BRepPrimAPI_MakeRevol_Dish(dish.getPosition(), dish.getOrientation(), null, 0.0,
                dish.getDiameter(), dish.getHeight(), dish.getRadius()));
        }

        public override unsafe void apply(CircularTorus torus)
        {
            // Inside radius 2 and outside radius 6 give a centre radius of 4 (their mean) and a
            // tube radius of 2 (half their difference). The angle is passed unchanged.
            append(torus, BRepPrimAPI_MakeTorus_Shape(torus.getPosition(), torus.getOrientation(),
                (torus.getInsideRadius() + torus.getOutsideRadius()) / 2,
                (torus.getOutsideRadius() - torus.getInsideRadius()) / 2, torus.getAngle()));
        }

        public override unsafe void apply(Pyramid pyramid)
        {
            // Every pyramid dimension is passed straight through; unlike the centred parts, no
            // value is halved here.
            append(pyramid, BRepOffsetAPI_ThruSections_Pyramid(pyramid.getPosition(), pyramid.getOrientation(),
                pyramid.getXBottom(), pyramid.getYBottom(), pyramid.getXTop(), pyramid.getYTop(),
                pyramid.getXOffset(), pyramid.getYOffset(), pyramid.getHeight()));
        }

        public override unsafe void apply(Sbox box)
        {
            // Sbox is placed at its own X, Y and Z instead of Origin, so an X of 5 moves its
            // centre five units along local X.
            double[] centre = new double[3] { box.getX(), box.getY(), box.getZ() };
            append(box, BRepPrimAPI_MakeBox_Shape(box.getPosition(), box.getOrientation(), centre,
                box.getLength(), box.getWidth(), box.getHeight()));
        }

        public override unsafe void apply(Scylinder cylinder)
        {
            // The diameter is halved to a radius. getDistance is passed as the start distance
            // along the axis, and axisOf turns a missing axis into null.
            append(cylinder, BRepPrimAPI_MakeCylinder_Shape(cylinder.getPosition(), cylinder.getOrientation(),
                axisOf(cylinder.getAxis()), cylinder.getDistance(), cylinder.getDiameter() / 2, cylinder.getHeight()));
        }

        public override unsafe void apply(Lcylinder cylinder)
        {
            // The height is the span between the two distances: bottom 2 and top 7 give a start of
            // 2 and a height of 5. A top below the bottom gives a negative height, which is passed
            // on unchanged.
            append(cylinder, BRepPrimAPI_MakeCylinder_Shape(cylinder.getPosition(), cylinder.getOrientation(),
                axisOf(cylinder.getAxis()), cylinder.getBottomDistance(), cylinder.getDiameter() / 2,
                cylinder.getTopDistance() - cylinder.getBottomDistance()));
        }

        public override unsafe void apply(Sctorus torus)
        {
            // Both axes go through axisOf, so either may reach the native call as null. The
            // diameter is the only size passed.
            append(torus, BRepPrimAPI_MakeTorus_Arc(torus.getPosition(), torus.getOrientation(),
                axisOf(torus.getAxisA()), axisOf(torus.getAxisB()), torus.getDiameter()));
        }

        public override unsafe void apply(Sdish dish)
        {
            append(dish, BRepPrimAPI_MakeRevol_Dish(dish.getPosition(), dish.getOrientation(), axisOf(dish.getAxis()),
                dish.getDistance(), dish.getDiameter(), dish.getHeight(), dish.getRadius()));
        }

        public override unsafe void apply(Lsnout snout)
        {
            double[] offset = new double[3];
            // The null test sits in the loop condition, so without a B axis the offset stays all
            // zeros. A direction of (0, 1, 0) with offset 5 gives (0, 5, 0).
            for (int i = 0; snout.getAxisB() != null && i < 3; i++)
            {
                offset[i] = snout.getAxisB().getDirection()[i] * snout.getOffset();
            }
            // Bottom and top distances are passed as given, rather than derived from a height as
            // they are for Snout and Cone.
            append(snout, BRepOffsetAPI_ThruSections_Frustum(snout.getPosition(), snout.getOrientation(),
                axisOf(snout.getAxisA()), snout.getBottomDistance(), snout.getBottomDiameter() / 2,
                snout.getTopDistance(), snout.getTopDiameter() / 2, offset));
        }

        /// <summary>
        /// The tube starts at its position and runs its length along its orientation.
        /// </summary>
        public override unsafe void apply(Tubing tubing)
        {
            append(tubing, BRepPrimAPI_MakeCylinder_Shape(tubing.getPosition(), tubing.getOrientation(), null, 0.0,
                tubing.getOutsideDiameter() / 2, tubing.getLength()));
        }

        public override unsafe void apply(Extrusion extrusion)
        {
            double[] points;
            double[] radii;
            // loopOf flattens all loops into one point array and one radius array. radii.Length is
            // the vertex count handed to the native builder.
            loopOf(extrusion, out points, out radii);
            // Only the orientation and height go to the builder; the extrusion's position is not
            // passed.
            append(extrusion, BRepPrimAPI_MakePrism_Loop(points, radii, radii.Length, extrusion.getOrientation(),
                extrusion.getHeight()));
        }

        public override unsafe void apply(Revolution revolution)
        {
            double[] points;
            double[] radii;
            loopOf(revolution, out points, out radii);
            // Unlike Extrusion, the revolution also passes its position, along with its sweep
            // angle.
            append(revolution, BRepPrimAPI_MakeRevol_Loop(points, radii, radii.Length, revolution.getPosition(),
                revolution.getOrientation(), revolution.getAngle()));
        }

        /// <summary>
        /// The positions (x, y, z each) and fillet radii of the vertices of the part's loops.
        /// </summary>
        private static void loopOf(Composite part, out double[] points, out double[] radii)
        {
            List<double> pointList = new List<double>();
            List<double> radiusList = new List<double>();
            // The inner loop condition skips children that are not Loop, and the null test skips
            // loop children that are not Vertex, so both arrays hold only vertices.
            for (int i = 0; i < part.countChild(); i++)
            {
                IComponent loop = part.getChild(i);
                for (int j = 0; loop is Loop && j < loop.countChild(); j++)
                {
                    Vertex vertex = loop.getChild(j) as Vertex;
                    if (vertex != null)
                    {
                        // Points and radii stay in step, loop by loop in child order. Two loops of
                        // four vertices give 8 radii and, at three coordinates per vertex, 24
                        // point values.
                        pointList.AddRange(vertex.getPosition());
                        radiusList.Add(vertex.getFilletRadius());
                    }
                }
            }
            points = pointList.ToArray();
            radii = radiusList.ToArray();
        }

        /// <summary>
        /// The native axis, or null (the local Z axis) where the part has none.
        /// </summary>
        private static unsafe gp_Ax1* axisOf(AxisDirection axis)
        {
            return axis == null ? null : axis.getAxis();
        }

        /// <summary>
        /// Cuts the shapes of the part's negative children out of its shape, sets it on the part and
        /// appends it to the list. A shape that could not be built (null) is left out.
        /// </summary>
        private unsafe void append(IComponent part, TopoDS_Shape* shape)
        {
            // A null shape from a native builder stops here. The part's shape is not set and
            // nothing is added to the list.
            if (shape == null)
            {
                return;
            }
            for (int i = 0; i < part.countChild(); i++)
            {
                IComponent child = part.getChild(i);
                // A negative child is cut only if its shape is already set when this runs; a child
                // not yet visited is passed over. Cuts are applied to the same shape pointer, in
                // child order.
                if ((child is NegativeBox || child is NegativeCylinder) && child.getShape() != null)
                {
                    BRepAlgoAPI_Cut_Shape(shape, child.getShape());
                }
            }
            // The part and the list hold the same pointer, so reads through either one reach the
            // same shape.
            part.setShape(shape);
            NativeMethods.TopoDS_ListOfShape_Append(mShapes, shape);
        }

        /// <summary>
        /// Declared void, so after the cut the caller keeps using its own shape pointer.
        /// </summary>
        [DllImport(NativeMethods.Library)]
        private static extern unsafe void BRepAlgoAPI_Cut_Shape(TopoDS_Shape* shape, TopoDS_Shape* tool);

        [DllImport(NativeMethods.Library)]
        private static extern unsafe TopoDS_Shape* BRepPrimAPI_MakeBox_Shape(double[] pos, double[] ori, double[] centre,
            double length, double width, double height);

        /// <summary>
        /// A null axis pointer is passed wherever a part has no axis of its own.
        /// </summary>
        [DllImport(NativeMethods.Library)]
        private static extern unsafe TopoDS_Shape* BRepPrimAPI_MakeCylinder_Shape(double[] pos, double[] ori, gp_Ax1* axis,
            double distance, double radius, double height);

        [DllImport(NativeMethods.Library)]
        private static extern unsafe TopoDS_Shape* BRepOffsetAPI_ThruSections_Frustum(double[] pos, double[] ori, gp_Ax1* axis,
            double bottom, double bottomRadius, double top, double topRadius, double[] offset);

        [DllImport(NativeMethods.Library)]
        private static extern unsafe TopoDS_Shape* BRepOffsetAPI_ThruSections_Pyramid(double[] pos, double[] ori,
            double xBottom, double yBottom, double xTop, double yTop, double xOffset, double yOffset, double height);

        [DllImport(NativeMethods.Library)]
        private static extern unsafe TopoDS_Shape* BRepPrimAPI_MakeTorus_Shape(double[] pos, double[] ori,
            double centreRadius, double tubeRadius, double angle);

        [DllImport(NativeMethods.Library)]
        private static extern unsafe TopoDS_Shape* BRepPrimAPI_MakeTorus_Arc(double[] pos, double[] ori, gp_Ax1* a,
            gp_Ax1* b, double diameter);

        [DllImport(NativeMethods.Library)]
        private static extern unsafe TopoDS_Shape* BRepPrimAPI_MakePrism_Loop(double[] points, double[] radii, int count,
            double[] ori, double height);

        [DllImport(NativeMethods.Library)]
        private static extern unsafe TopoDS_Shape* BRepPrimAPI_MakeRevol_Loop(double[] points, double[] radii, int count,
            double[] pos, double[] ori, double angle);

        [DllImport(NativeMethods.Library)]
        private static extern unsafe TopoDS_Shape* BRepPrimAPI_MakeRevol_Dish(double[] pos, double[] ori, gp_Ax1* axis,
            double distance, double diameter, double height, double radius);

        [DebuggerNonUserCode]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches reach Release, so explicit disposal and finalization free the same
            // native pointers.
            if (disposing)
            {
                Destroy();
            }
            else
            {
                Release();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Release has already run, so the finalizer is kept from running it again on the same
            // pointers.
            GC.SuppressFinalize(this);
        }
    }
}
