/*
 * Exports a component tree to a file whose format is chosen by suffix. Callers set the file name,
 * suffix and root element, then call perform. perform first walks the tree with a ModelVisitor and
 * then, for a known suffix, walks it again with an ExportVisitor. export copies the visitor's
 * solids into a fresh native list, hands that list and the file name to one of four native
 * writers, and frees the list before the visitor is disposed. No native memory is held between
 * calls, so Release has nothing to free.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace DataExchangeFacade
{
    public partial class occDataExchange : IDisposable
    {
        /// <summary>
        /// Passed unchanged to the native writer; a null or empty name is not checked here.
        /// </summary>
        private string mFileName;

        /// <summary>
        /// Compared by exact string equality in perform, so ".STEP" or "step" exports nothing.
        /// </summary>
        private string mFileSuffix;

        /// <summary>
        /// Walked once by buildModel and, for a known suffix, once more by export on each perform.
        /// </summary>
        private IComponent mRootElement;

        public occDataExchange()
        {
        }

        ~occDataExchange()
        {
            Dispose(false);
        }

        [DebuggerNonUserCode]
        private void Destroy()
        {
            Release();
        }

        public void setFileName(string fileName)
        {
            mFileName = fileName;
        }

        public void setFileSuffix(string suffix)
        {
            mFileSuffix = suffix;
        }

        public void setRootElement(IComponent root)
        {
            mRootElement = root;
        }

        /// <summary>
        /// A new ModelVisitor is built on every call. This throws NullReferenceException if no root
        /// was set with setRootElement.
        /// </summary>
        public void buildModel()
        {
            ModelVisitor modelVisitor = new ModelVisitor();
            mRootElement.accept(modelVisitor);
        }

        /// <summary>
        /// The model is always built before any export. The suffix must match exactly, in lower
        /// case with its leading dot. Any other suffix, or null, builds the model but exports
        /// nothing and raises no error.
        /// </summary>
        public void perform()
        {
            buildModel();
            if (mFileSuffix == ".iges")
            {
                exportIges();
                return;
            }
            if (mFileSuffix == ".step")
            {
                exportStep();
                return;
            }
            if (mFileSuffix == ".stl")
            {
                exportStl();
                return;
            }
            if (mFileSuffix == ".3ds")
            {
                export3ds();
            }
        }

        private unsafe void exportIges()
        {
            export(IGESControl_Writer_Write);
        }

        private unsafe void exportStep()
        {
            export(STEPControl_Writer_Write);
        }

        private unsafe void exportStl()
        {
            export(StlAPI_Writer_Write);
        }

        private unsafe void export3ds()
        {
            export(Lib3dsFile_Save);
        }

        /// <summary>
        /// All four native writers share this signature, so one export method serves every format.
        /// The int they return is not inspected.
        /// </summary>
        private unsafe delegate int Writer(TopoDS_ListOfShape* shapes, string fileName);

        /// <summary>
        /// Builds every solid of the tree with an ExportVisitor and has the writer put them all in
        /// the file.
        /// </summary>
        private unsafe void export(Writer writer)
        {
            using (ExportVisitor exportVisitor = new ExportVisitor())
            {
                mRootElement.accept(exportVisitor);
                // A second list is filled from the visitor's iterator, so the writer gets a list
                // the visitor does not hold. It is freed right after the writer returns, before
                // the using block releases the visitor's own list.
                TopoDS_ListOfShape* shapes = NativeMethods.TopoDS_ListOfShape_New();
                // init binds the iterator before more, current and next are used, as the visitor
                // requires.
                for (exportVisitor.init(); exportVisitor.more(); exportVisitor.next())
                {
                    NativeMethods.TopoDS_ListOfShape_Append(shapes, exportVisitor.current());
                }
                writer(shapes, mFileName);
                NativeMethods.TopoDS_ListOfShape_Dispose(shapes);
            }
        }

        [DllImport(NativeMethods.Library)]
        private static extern unsafe int IGESControl_Writer_Write(TopoDS_ListOfShape* shapes, string fileName);

        [DllImport(NativeMethods.Library)]
        private static extern unsafe int STEPControl_Writer_Write(TopoDS_ListOfShape* shapes, string fileName);

        [DllImport(NativeMethods.Library)]
        private static extern unsafe int StlAPI_Writer_Write(TopoDS_ListOfShape* shapes, string fileName);

        [DllImport(NativeMethods.Library)]
        private static extern unsafe int Lib3dsFile_Save(TopoDS_ListOfShape* shapes, string fileName);

        /// <summary>
        /// Empty because the class keeps only managed fields, so neither disposal path has anything
        /// native to free.
        /// </summary>
        private void Release()
        {
        }

        [DebuggerNonUserCode]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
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
            GC.SuppressFinalize(this);
        }
    }
}
