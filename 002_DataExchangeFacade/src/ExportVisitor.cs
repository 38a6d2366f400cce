using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace DataExchangeFacade
{
    /// <summary>
    /// Gives each part's direct children the part's position and orientation. It holds native shape
    /// list and iterator pointers, which Dispose or the finalizer releases.
    /// </summary>
    public class ExportVisitor : ComponentVisitor, IDisposable
    {
        private int mShapeIndex;

        private unsafe TopoDS_ListOfShape* mShapes;

        private unsafe TopoDS_ListIteratorOfListOfShape* mShapeItr;

        ~ExportVisitor()
        {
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
            TopoDS_ListOfShape* a = mShapes;
            checked
            {
                if (a != null)
                {
                    Module1.sk((void*)a, 1u);
                }
                Module1.vs((void*)mShapeItr);
            }
        }

        /// <summary>
        /// Binds the iterator to mShapes. Call this before more, next or current.
        /// </summary>
        public unsafe void init()
        {
            Module1.aku(mShapeItr, mShapes);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool more()
        {
            return Module1.vq(mShapeItr) == 1u;
        }

        public unsafe void next()
        {
            Module1.akt(mShapeItr);
        }

        public unsafe TopoDS_Shape* current()
        {
            return Module1.aks(mShapeItr);
        }

        /// <summary>
        /// Copies the cap's position and orientation onto each direct child; deeper descendants are
        /// not touched here. A cap with no children is left unchanged. The other part overloads
        /// follow the same rule.
        /// </summary>
        public override void apply(Cap cap)
        {
            checked
            {
                for (int i = 0; i < ((Composite)cap).countChild(); i++)
                {
                    ((Composite)cap).getChild(i).setPosition(cap.getPosition());
                    ((Composite)cap).getChild(i).setOrientation(cap.getOrientation());
                }
            }
        }

        public override void apply(Weld weld)
        {
            checked
            {
                for (int i = 0; i < ((Composite)weld).countChild(); i++)
                {
                    ((Composite)weld).getChild(i).setPosition(weld.getPosition());
                    ((Composite)weld).getChild(i).setOrientation(weld.getOrientation());
                }
            }
        }

        public override void apply(Reducer reducer)
        {
            checked
            {
                for (int i = 0; i < ((Composite)reducer).countChild(); i++)
                {
                    ((Composite)reducer).getChild(i).setPosition(reducer.getPosition());
                    ((Composite)reducer).getChild(i).setOrientation(reducer.getOrientation());
                }
            }
        }

        public override void apply(Elbow elbow)
        {
            checked
            {
                for (int i = 0; i < ((Composite)elbow).countChild(); i++)
                {
                    ((Composite)elbow).getChild(i).setPosition(elbow.getPosition());
                    ((Composite)elbow).getChild(i).setOrientation(elbow.getOrientation());
                }
            }
        }

        public override void apply(Valve valve)
        {
            checked
            {
                for (int i = 0; i < ((Composite)valve).countChild(); i++)
                {
                    ((Composite)valve).getChild(i).setPosition(valve.getPosition());
                    ((Composite)valve).getChild(i).setOrientation(valve.getOrientation());
                }
            }
        }

        public override void apply(Tee tee)
        {
            checked
            {
                for (int i = 0; i < ((Composite)tee).countChild(); i++)
                {
                    ((Composite)tee).getChild(i).setPosition(tee.getPosition());
                    ((Composite)tee).getChild(i).setOrientation(tee.getOrientation());
                }
            }
        }

        public override void apply(Flange flange)
        {
            checked
            {
                for (int i = 0; i < ((Composite)flange).countChild(); i++)
                {
                    ((Composite)flange).getChild(i).setPosition(flange.getPosition());
                    ((Composite)flange).getChild(i).setOrientation(flange.getOrientation());
                }
            }
        }

        public override void apply(Nozzle nozzle)
        {
            checked
            {
                for (int i = 0; i < ((Composite)nozzle).countChild(); i++)
                {
                    ((Composite)nozzle).getChild(i).setPosition(nozzle.getPosition());
                    ((Composite)nozzle).getChild(i).setOrientation(nozzle.getOrientation());
                }
            }
        }

        /// <summary>
        /// Snout children are not repositioned by this visitor.
        /// </summary>
        public override void apply(Snout snout)
        {
        }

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
