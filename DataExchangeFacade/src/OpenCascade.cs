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
    public static unsafe class Module1
    {
        public const string Library = "DataExchangeNative";

        [DllImport(Library, EntryPoint = "TopoDS_ListOfShape_New")]
        public static extern TopoDS_ListOfShape* TopoDS_ListOfShape_New();

        [DllImport(Library, EntryPoint = "TopoDS_ListOfShape_Append")]
        public static extern void TopoDS_ListOfShape_Append(TopoDS_ListOfShape* list, TopoDS_Shape* shape);

        [DllImport(Library, EntryPoint = "TopoDS_ListIteratorOfListOfShape_New")]
        public static extern TopoDS_ListIteratorOfListOfShape* TopoDS_ListIteratorOfListOfShape_New();

        /// <summary>
        /// Frees the list.
        /// </summary>
        [DllImport(Library, EntryPoint = "TopoDS_ListOfShape_Dispose")]
        public static extern void sk(void* list, uint flags);

        /// <summary>
        /// Frees the iterator.
        /// </summary>
        [DllImport(Library, EntryPoint = "TopoDS_ListIteratorOfListOfShape_Dispose")]
        public static extern void vs(void* iterator);

        /// <summary>
        /// Binds the iterator to the start of the list.
        /// </summary>
        [DllImport(Library, EntryPoint = "TopoDS_ListIteratorOfListOfShape_Initialize")]
        public static extern void aku(TopoDS_ListIteratorOfListOfShape* iterator, TopoDS_ListOfShape* list);

        /// <summary>
        /// 1 while the iterator has a current shape, else 0.
        /// </summary>
        [DllImport(Library, EntryPoint = "TopoDS_ListIteratorOfListOfShape_More")]
        public static extern uint vq(TopoDS_ListIteratorOfListOfShape* iterator);

        /// <summary>
        /// Steps the iterator to the next shape.
        /// </summary>
        [DllImport(Library, EntryPoint = "TopoDS_ListIteratorOfListOfShape_Next")]
        public static extern void akt(TopoDS_ListIteratorOfListOfShape* iterator);

        /// <summary>
        /// The iterator's current shape, owned by the list.
        /// </summary>
        [DllImport(Library, EntryPoint = "TopoDS_ListIteratorOfListOfShape_Value")]
        public static extern TopoDS_Shape* aks(TopoDS_ListIteratorOfListOfShape* iterator);
    }
}
