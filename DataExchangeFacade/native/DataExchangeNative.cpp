// Native half of the DataExchangeFacade: extern "C" functions over OpenCASCADE and lib3ds,
// called through DllImport. Lengths are in millimetres, angles in degrees. A part is built in
// its local frame (local Z along its orientation, local X as gp_Ax2 picks it) and then placed at
// its position and orientation. A maker returns null where OpenCASCADE cannot build the solid.
#include <BRepAlgoAPI_Cut.hxx>
#include <BRepBuilderAPI_MakeEdge.hxx>
#include <BRepBuilderAPI_MakeFace.hxx>
#include <BRepBuilderAPI_MakePolygon.hxx>
#include <BRepBuilderAPI_MakeVertex.hxx>
#include <BRepBuilderAPI_MakeWire.hxx>
#include <BRepBuilderAPI_Transform.hxx>
#include <BRepFilletAPI_MakeFillet2d.hxx>
#include <BRepMesh_IncrementalMesh.hxx>
#include <BRepOffsetAPI_ThruSections.hxx>
#include <BRepPrimAPI_MakeBox.hxx>
#include <BRepPrimAPI_MakeCylinder.hxx>
#include <BRepPrimAPI_MakePrism.hxx>
#include <BRepPrimAPI_MakeRevol.hxx>
#include <BRepPrimAPI_MakeTorus.hxx>
#include <BRep_Builder.hxx>
#include <BRep_Tool.hxx>
#include <GC_MakeArcOfCircle.hxx>
#include <IGESControl_Controller.hxx>
#include <IGESControl_Writer.hxx>
#include <STEPControl_Writer.hxx>
#include <StlAPI_Writer.hxx>
#include <TopExp_Explorer.hxx>
#include <TopoDS.hxx>
#include <TopoDS_Compound.hxx>
#include <TopoDS_ListIteratorOfListOfShape.hxx>
#include <gp_Ax1.hxx>
#include <gp_Ax3.hxx>
#include <gp_Circ.hxx>
#include <lib3ds/file.h>
#include <lib3ds/mesh.h>
#include <cstdio>
#include <cmath>

#define EXPORT extern "C" __attribute__((visibility("default")))
#define TRY(expr) try { return expr; } catch (const Standard_Failure&) { return nullptr; }

static gp_Pnt point(const double* p) { return gp_Pnt(p[0], p[1], p[2]); }

static gp_Dir direction(const double* d) { return gp_Dir(d[0], d[1], d[2]); }

// A null axis is the local Z axis through the local origin.
static gp_Ax1 axisOf(const gp_Ax1* axis) { return axis ? *axis : gp_Ax1(gp::Origin(), gp::DZ()); }

// The frame whose origin lies distance along the axis from the axis's location.
static gp_Ax2 frameOf(const gp_Ax1* axis, double distance)
{
    gp_Ax1 a = axisOf(axis);
    return gp_Ax2(a.Location().Translated(gp_Vec(a.Direction()) * distance), a.Direction());
}

static TopoDS_Shape* placed(const TopoDS_Shape& local, const double* pos, const double* ori)
{
    gp_Trsf trsf;
    trsf.SetDisplacement(gp::XOY(), gp_Ax3(gp_Ax2(point(pos), direction(ori))));
    return new TopoDS_Shape(BRepBuilderAPI_Transform(local, trsf, true).Shape());
}

EXPORT gp_Ax1* gp_Ax1_New() { return new gp_Ax1(gp::Origin(), gp::DZ()); }

EXPORT void gp_Ax1_Dispose(gp_Ax1* axis) { delete axis; }

EXPORT const gp_Pnt* gp_Ax1_Location(const gp_Ax1* axis) { return &axis->Location(); }

EXPORT const gp_Dir* gp_Ax1_Direction(const gp_Ax1* axis) { return &axis->Direction(); }

EXPORT void gp_Ax1_SetLocation(gp_Ax1* axis, const double* p) { axis->SetLocation(point(p)); }

// A zero vector gives no direction and leaves the axis as it was.
EXPORT void gp_Ax1_SetDirection(gp_Ax1* axis, const double* d)
{
    try { axis->SetDirection(direction(d)); } catch (const Standard_Failure&) { }
}

EXPORT void gp_Ax1_Translate(gp_Ax1* axis, double d) { axis->Translate(gp_Vec(axis->Direction()) * d); }

EXPORT void TopoDS_Shape_Dispose(TopoDS_Shape* shape) { delete shape; }

EXPORT TopoDS_ListOfShape* TopoDS_ListOfShape_New() { return new TopoDS_ListOfShape(); }

EXPORT void TopoDS_ListOfShape_Dispose(TopoDS_ListOfShape* list) { delete list; }

EXPORT void TopoDS_ListOfShape_Append(TopoDS_ListOfShape* list, const TopoDS_Shape* shape) { list->Append(*shape); }

EXPORT TopoDS_ListIteratorOfListOfShape* TopoDS_ListIteratorOfListOfShape_New() { return new TopoDS_ListIteratorOfListOfShape(); }

EXPORT void TopoDS_ListIteratorOfListOfShape_Dispose(TopoDS_ListIteratorOfListOfShape* it) { delete it; }

EXPORT void TopoDS_ListIteratorOfListOfShape_Initialize(TopoDS_ListIteratorOfListOfShape* it, const TopoDS_ListOfShape* list)
{
    it->Initialize(*list);
}

EXPORT unsigned int TopoDS_ListIteratorOfListOfShape_More(const TopoDS_ListIteratorOfListOfShape* it) { return it->More() ? 1u : 0u; }

EXPORT void TopoDS_ListIteratorOfListOfShape_Next(TopoDS_ListIteratorOfListOfShape* it) { it->Next(); }

EXPORT TopoDS_Shape* TopoDS_ListIteratorOfListOfShape_Value(TopoDS_ListIteratorOfListOfShape* it) { return &it->Value(); }

// Replaces the shape by the shape less the tool; it stays as it was where the cut fails.
EXPORT void BRepAlgoAPI_Cut_Shape(TopoDS_Shape* shape, const TopoDS_Shape* tool)
{
    try
    {
        BRepAlgoAPI_Cut cut(*shape, *tool);
        if (cut.IsDone()) *shape = cut.Shape();
    }
    catch (const Standard_Failure&) { }
}

// A box of length (local X), width (Y) and height (Z) centred on the local point centre.
EXPORT TopoDS_Shape* BRepPrimAPI_MakeBox_Shape(const double* pos, const double* ori, const double* centre,
                                               double length, double width, double height)
{
    gp_Pnt corner(centre[0] - length / 2, centre[1] - width / 2, centre[2] - height / 2);
    TRY(placed(BRepPrimAPI_MakeBox(corner, length, width, height).Shape(), pos, ori))
}

// A cylinder that starts distance along the axis and runs height along it.
EXPORT TopoDS_Shape* BRepPrimAPI_MakeCylinder_Shape(const double* pos, const double* ori, const gp_Ax1* axis,
                                                    double distance, double radius, double height)
{
    if (height < 0) { distance += height; height = -height; }
    TRY(placed(BRepPrimAPI_MakeCylinder(frameOf(axis, distance), radius, height).Shape(), pos, ori))
}

static void addSection(BRepOffsetAPI_ThruSections& loft, const gp_Ax2& frame, double radius)
{
    if (radius > 0)
        loft.AddWire(BRepBuilderAPI_MakeWire(BRepBuilderAPI_MakeEdge(gp_Circ(frame, radius))));
    else
        loft.AddVertex(BRepBuilderAPI_MakeVertex(frame.Location()));
}

// A ruled solid from the circle at bottom along the axis to the circle at top along it, the top
// moved by the local vector offset. A radius of 0 is a point.
EXPORT TopoDS_Shape* BRepOffsetAPI_ThruSections_Frustum(const double* pos, const double* ori, const gp_Ax1* axis,
                                                        double bottom, double bottomRadius, double top,
                                                        double topRadius, const double* offset)
{
    try
    {
        gp_Ax2 topFrame = frameOf(axis, top);
        topFrame.Translate(gp_Vec(offset[0], offset[1], offset[2]));
        BRepOffsetAPI_ThruSections loft(true, true);
        addSection(loft, frameOf(axis, bottom), bottomRadius);
        addSection(loft, topFrame, topRadius);
        return placed(loft.Shape(), pos, ori);
    }
    catch (const Standard_Failure&) { return nullptr; }
}

static void addRectangle(BRepOffsetAPI_ThruSections& loft, double x, double y, double z, double cx, double cy)
{
    if (x <= 0 && y <= 0)
    {
        loft.AddVertex(BRepBuilderAPI_MakeVertex(gp_Pnt(cx, cy, z)));
        return;
    }
    BRepBuilderAPI_MakePolygon polygon(gp_Pnt(cx - x / 2, cy - y / 2, z), gp_Pnt(cx + x / 2, cy - y / 2, z),
                                       gp_Pnt(cx + x / 2, cy + y / 2, z), gp_Pnt(cx - x / 2, cy + y / 2, z), true);
    loft.AddWire(polygon.Wire());
}

// A ruled solid from the bottom rectangle at -height/2 to the top one at +height/2, the top
// centred on (xOffset, yOffset).
EXPORT TopoDS_Shape* BRepOffsetAPI_ThruSections_Pyramid(const double* pos, const double* ori, double xBottom,
                                                        double yBottom, double xTop, double yTop,
                                                        double xOffset, double yOffset, double height)
{
    try
    {
        BRepOffsetAPI_ThruSections loft(true, true);
        addRectangle(loft, xBottom, yBottom, -height / 2, 0, 0);
        addRectangle(loft, xTop, yTop, height / 2, xOffset, yOffset);
        return placed(loft.Shape(), pos, ori);
    }
    catch (const Standard_Failure&) { return nullptr; }
}

// A torus about local Z, swept by angle from local X.
EXPORT TopoDS_Shape* BRepPrimAPI_MakeTorus_Shape(const double* pos, const double* ori, double centreRadius,
                                                 double tubeRadius, double angle)
{
    TRY(placed(BRepPrimAPI_MakeTorus(gp_Ax2(), centreRadius, tubeRadius, angle * M_PI / 180).Shape(), pos, ori))
}

// The circular arc of tube diameter from axis a's location to axis b's location, tangent to each
// axis's direction there.
EXPORT TopoDS_Shape* BRepPrimAPI_MakeTorus_Arc(const double* pos, const double* ori, const gp_Ax1* a,
                                               const gp_Ax1* b, double diameter)
{
    try
    {
        gp_Pnt pa = a->Location(), pb = b->Location();
        gp_Vec normal = gp_Vec(a->Direction()).Crossed(gp_Vec(b->Direction()));
        gp_Vec towardsCentre = normal.Crossed(gp_Vec(a->Direction()));
        double s = -gp_Vec(pb, pa).Dot(gp_Vec(b->Direction())) / towardsCentre.Dot(gp_Vec(b->Direction()));
        gp_Pnt centre = pa.Translated(towardsCentre * s);
        gp_Vec ca(centre, pa), cb(centre, pb);
        gp_Ax2 frame(centre, gp_Dir(ca.Crossed(cb)), gp_Dir(ca));
        return placed(BRepPrimAPI_MakeTorus(frame, ca.Magnitude(), diameter / 2, ca.Angle(cb)).Shape(), pos, ori);
    }
    catch (const Standard_Failure&) { return nullptr; }
}

// The point u along the frame's X direction and v along its main direction.
static gp_Pnt at(const gp_Ax2& frame, double u, double v)
{
    return frame.Location().Translated(gp_Vec(frame.XDirection()) * u + gp_Vec(frame.Direction()) * v);
}

// The arc about (cu, cv) from (u1, v1) to (u2, v2), less than half a circle, in the frame's XZ plane.
static TopoDS_Edge arc(const gp_Ax2& frame, double cu, double cv, double u1, double v1, double u2, double v2)
{
    double radius = std::hypot(u1 - cu, v1 - cv);
    double mu = (u1 + u2) / 2 - cu, mv = (v1 + v2) / 2 - cv, m = std::hypot(mu, mv);
    return BRepBuilderAPI_MakeEdge(GC_MakeArcOfCircle(at(frame, u1, v1), at(frame, cu + mu * radius / m, cv + mv * radius / m),
                                                      at(frame, u2, v2)).Value());
}

// A dish whose base circle of diameter is centred distance along the axis and which rises height
// along it: a spherical cap, its rim rounded with radius where radius is above 0.
EXPORT TopoDS_Shape* BRepPrimAPI_MakeRevol_Dish(const double* pos, const double* ori, const gp_Ax1* axis,
                                                double distance, double diameter, double height, double radius)
{
    try
    {
        gp_Ax2 frame = frameOf(axis, distance);
        double a = diameter / 2, r = radius > 0 ? radius : 0;
        double crown = ((a - r) * (a - r) + height * height - r * r) / (2 * (height - r));
        double cv = height - crown, ku = a - r, kd = std::hypot(ku, -cv);
        double tu = r > 0 ? ku + r * ku / kd : a, tv = r > 0 ? r * -cv / kd : 0;
        BRepBuilderAPI_MakeWire wire;
        wire.Add(BRepBuilderAPI_MakeEdge(at(frame, 0, 0), at(frame, 0, height)));
        wire.Add(arc(frame, 0, cv, 0, height, tu, tv));
        if (r > 0) wire.Add(arc(frame, ku, 0, tu, tv, a, 0));
        wire.Add(BRepBuilderAPI_MakeEdge(at(frame, a, 0), at(frame, 0, 0)));
        TopoDS_Face face = BRepBuilderAPI_MakeFace(wire.Wire(), true);
        return placed(BRepPrimAPI_MakeRevol(face, gp_Ax1(frame.Location(), frame.Direction())).Shape(), pos, ori);
    }
    catch (const Standard_Failure&) { return nullptr; }
}

// The face through count points (x, y, z each), the corner at a point with a radius above 0
// rounded with that radius.
static TopoDS_Face loopFace(const double* points, const double* radii, int count)
{
    BRepBuilderAPI_MakePolygon polygon;
    for (int i = 0; i < count; ++i) polygon.Add(point(points + 3 * i));
    polygon.Close();
    TopoDS_Face face = BRepBuilderAPI_MakeFace(polygon.Wire(), true);
    BRepFilletAPI_MakeFillet2d fillet(face);
    bool rounded = false;
    for (int i = 0; i < count; ++i)
    {
        if (radii[i] <= 0) continue;
        for (TopExp_Explorer ex(face, TopAbs_VERTEX); ex.More(); ex.Next())
        {
            const TopoDS_Vertex& vertex = TopoDS::Vertex(ex.Current());
            if (BRep_Tool::Pnt(vertex).Distance(point(points + 3 * i)) < Precision::Confusion())
            {
                fillet.AddFillet(vertex, radii[i]);
                rounded = true;
                break;
            }
        }
    }
    return rounded ? TopoDS::Face(fillet.Shape()) : face;
}

EXPORT TopoDS_Shape* BRepPrimAPI_MakePrism_Loop(const double* points, const double* radii, int count,
                                                const double* ori, double height)
{
    TRY(new TopoDS_Shape(BRepPrimAPI_MakePrism(loopFace(points, radii, count), gp_Vec(direction(ori)) * height).Shape()))
}

EXPORT TopoDS_Shape* BRepPrimAPI_MakeRevol_Loop(const double* points, const double* radii, int count,
                                                const double* pos, const double* ori, double angle)
{
    TRY(new TopoDS_Shape(BRepPrimAPI_MakeRevol(loopFace(points, radii, count), gp_Ax1(point(pos), direction(ori)),
                                               angle * M_PI / 180).Shape()))
}

static void mesh(const TopoDS_Shape& shape) { BRepMesh_IncrementalMesh(shape, 0.01, true, 0.2); }

// Writers: each writes every shape of the list to the file and returns 1 where it wrote it.
EXPORT int IGESControl_Writer_Write(const TopoDS_ListOfShape* shapes, const char* fileName)
{
    try
    {
        IGESControl_Controller::Init();
        IGESControl_Writer writer("MM", 1);
        for (TopoDS_ListIteratorOfListOfShape it(*shapes); it.More(); it.Next()) writer.AddShape(it.Value());
        writer.ComputeModel();
        return writer.Write(fileName) ? 1 : 0;
    }
    catch (const Standard_Failure&) { return 0; }
}

EXPORT int STEPControl_Writer_Write(const TopoDS_ListOfShape* shapes, const char* fileName)
{
    try
    {
        STEPControl_Writer writer;
        for (TopoDS_ListIteratorOfListOfShape it(*shapes); it.More(); it.Next()) writer.Transfer(it.Value(), STEPControl_AsIs);
        return writer.Write(fileName) == IFSelect_RetDone ? 1 : 0;
    }
    catch (const Standard_Failure&) { return 0; }
}

EXPORT int StlAPI_Writer_Write(const TopoDS_ListOfShape* shapes, const char* fileName)
{
    try
    {
        BRep_Builder builder;
        TopoDS_Compound compound;
        builder.MakeCompound(compound);
        for (TopoDS_ListIteratorOfListOfShape it(*shapes); it.More(); it.Next()) builder.Add(compound, it.Value());
        mesh(compound);
        return StlAPI_Writer().Write(compound, fileName) ? 1 : 0;
    }
    catch (const Standard_Failure&) { return 0; }
}

// One 3DS mesh a shape, from the triangulation of its faces.
EXPORT int Lib3dsFile_Save(const TopoDS_ListOfShape* shapes, const char* fileName)
{
    Lib3dsFile* file = lib3ds_file_new();
    int index = 0;
    try
    {
        for (TopoDS_ListIteratorOfListOfShape it(*shapes); it.More(); it.Next())
        {
            mesh(it.Value());
            Standard_Integer nodes = 0, triangles = 0;
            for (TopExp_Explorer ex(it.Value(), TopAbs_FACE); ex.More(); ex.Next())
            {
                TopLoc_Location location;
                Handle(Poly_Triangulation) t = BRep_Tool::Triangulation(TopoDS::Face(ex.Current()), location);
                if (t.IsNull()) continue;
                nodes += t->NbNodes();
                triangles += t->NbTriangles();
            }
            char name[16];
            std::snprintf(name, sizeof name, "SHAPE%d", ++index);
            Lib3dsMesh* m = lib3ds_mesh_new(name);
            lib3ds_mesh_new_point_list(m, nodes);
            lib3ds_mesh_new_face_list(m, triangles);
            Standard_Integer node = 0, triangle = 0;
            for (TopExp_Explorer ex(it.Value(), TopAbs_FACE); ex.More(); ex.Next())
            {
                TopLoc_Location location;
                const TopoDS_Face& face = TopoDS::Face(ex.Current());
                Handle(Poly_Triangulation) t = BRep_Tool::Triangulation(face, location);
                if (t.IsNull()) continue;
                for (Standard_Integer i = 1; i <= t->NbNodes(); ++i)
                {
                    gp_Pnt p = t->Node(i).Transformed(location.Transformation());
                    m->pointL[node + i - 1].pos[0] = (float) p.X();
                    m->pointL[node + i - 1].pos[1] = (float) p.Y();
                    m->pointL[node + i - 1].pos[2] = (float) p.Z();
                }
                for (Standard_Integer i = 1; i <= t->NbTriangles(); ++i, ++triangle)
                {
                    Standard_Integer n1, n2, n3;
                    t->Triangle(i).Get(n1, n2, n3);
                    if (face.Orientation() == TopAbs_REVERSED) std::swap(n2, n3);
                    m->faceL[triangle].points[0] = (Lib3dsWord) (node + n1 - 1);
                    m->faceL[triangle].points[1] = (Lib3dsWord) (node + n2 - 1);
                    m->faceL[triangle].points[2] = (Lib3dsWord) (node + n3 - 1);
                    m->faceL[triangle].flags = LIB3DS_FACE_FLAG_VIS_AC | LIB3DS_FACE_FLAG_VIS_BC | LIB3DS_FACE_FLAG_VIS_AB;
                }
                node += t->NbNodes();
            }
            lib3ds_file_insert_mesh(file, m);
        }
    }
    catch (const Standard_Failure&) { lib3ds_file_free(file); return 0; }
    int saved = lib3ds_file_save(file, fileName) ? 1 : 0;
    lib3ds_file_free(file);
    return saved;
}
