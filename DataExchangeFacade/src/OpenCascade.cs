using System.Runtime.InteropServices;

namespace DataExchangeFacade
{
    /// <summary>
    /// OpenCASCADE's point, laid out as it is natively (X, Y, Z).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct gp_Pnt
    {
        private double mX;
        private double mY;
        private double mZ;

        public double X() { return mX; }

        public double Y() { return mY; }

        public double Z() { return mZ; }
    }

    /// <summary>
    /// OpenCASCADE's unit direction, laid out as it is natively (X, Y, Z).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct gp_Dir
    {
        private double mX;
        private double mY;
        private double mZ;

        public double X() { return mX; }

        public double Y() { return mY; }

        public double Z() { return mZ; }
    }

    /// <summary>
    /// Native OpenCASCADE objects, handled only through pointers returned by the native library.
    /// </summary>
    public struct gp_Ax1 { }

    public struct TopoDS_Shape { }

    public struct TopoDS_ListOfShape { }

    public struct TopoDS_ListIteratorOfListOfShape { }

    /// <summary>
    /// The shape list and its iterator in the native library (libDataExchangeNative.so).
    /// </summary>
    public static unsafe class NativeMethods
    {
        public const string Library = "DataExchangeNative";

        [DllImport(Library)]
        public static extern TopoDS_ListOfShape* TopoDS_ListOfShape_New();

        [DllImport(Library)]
        public static extern void TopoDS_ListOfShape_Append(TopoDS_ListOfShape* list, TopoDS_Shape* shape);

        [DllImport(Library)]
        public static extern TopoDS_ListIteratorOfListOfShape* TopoDS_ListIteratorOfListOfShape_New();

        /// <summary>
        /// Frees the list.
        /// </summary>
        [DllImport(Library)]
        public static extern void TopoDS_ListOfShape_Dispose(TopoDS_ListOfShape* list);

        /// <summary>
        /// Frees the iterator.
        /// </summary>
        [DllImport(Library)]
        public static extern void TopoDS_ListIteratorOfListOfShape_Dispose(TopoDS_ListIteratorOfListOfShape* iterator);

        /// <summary>
        /// Binds the iterator to the start of the list.
        /// </summary>
        [DllImport(Library)]
        public static extern void TopoDS_ListIteratorOfListOfShape_Initialize(TopoDS_ListIteratorOfListOfShape* iterator,
            TopoDS_ListOfShape* list);

        /// <summary>
        /// 1 while the iterator has a current shape, else 0.
        /// </summary>
        [DllImport(Library)]
        public static extern uint TopoDS_ListIteratorOfListOfShape_More(TopoDS_ListIteratorOfListOfShape* iterator);

        /// <summary>
        /// Steps the iterator to the next shape.
        /// </summary>
        [DllImport(Library)]
        public static extern void TopoDS_ListIteratorOfListOfShape_Next(TopoDS_ListIteratorOfListOfShape* iterator);

        /// <summary>
        /// The iterator's current shape, owned by the list.
        /// </summary>
        [DllImport(Library)]
        public static extern TopoDS_Shape* TopoDS_ListIteratorOfListOfShape_Value(
            TopoDS_ListIteratorOfListOfShape* iterator);
    }
}
