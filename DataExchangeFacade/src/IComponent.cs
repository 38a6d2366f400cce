/*
 * Abstract base of every node in the component tree. It stores descriptive metadata, a position
 * and an orientation array, and an optional native TopoDS_Shape that it owns and frees on Dispose.
 * Its child methods describe a node with no children, and Composite overrides them; accept is left
 * to each subclass so it can call the matching visitor overload.
 */
using System;
using System.Runtime.InteropServices;

namespace DataExchangeFacade
{
    public abstract partial class IComponent : IDisposable
    {
        private string mName;
        private string mType;
        private string mDescription;
        /// <summary>
        /// Position and orientation keep the caller's array reference, so later changes to that
        /// array show through the getters.
        /// </summary>
        private double[] mPosition;
        private double[] mOrientation;
        /// <summary>
        /// Native shape owned by this component; null means there is none.
        /// </summary>
        private unsafe TopoDS_Shape* mShape;

        public abstract void accept(ComponentVisitor v);

        [DllImport(NativeMethods.Library)]
        private static extern unsafe void TopoDS_Shape_Dispose(TopoDS_Shape* shape);
      
        public unsafe IComponent()
        {
            mShape = null;
        }

        private void destroy()
        {
            release();
        }

        private unsafe void release()
        {
            // Because of the null check, repeated Dispose calls, and setShape on a component with
            // no shape, free nothing.
            if (mShape != null)
            {
                TopoDS_Shape_Dispose(mShape);
                mShape = null;
            }
        }

        /// <summary>
        /// Frees only this component's shape; Composite does not override this method, so disposing
        /// a parent leaves the shapes of its children alive.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                destroy();
            }
            else
            {
                release();
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Ignores the argument; only subclasses that override it, such as Composite, keep
        /// children.
        /// </summary>
        public virtual void addChild(IComponent comp)
        {

        }

        public virtual int countChild()
        {
            return 0;
        }

        public virtual IComponent getChild(int index)
        {
            // Returns null for any index, consistent with a countChild of 0.
            return null;
        }

        public void setName(string name)
        {
            mName = name;
        }

        public void setType(string type)
        {
            mType = type;
        }

        public void setDescription(string desc)
        {
            mDescription = desc;
        }

        public void setPosition(double[] pos)
        {
            mPosition = pos;
        }

        public void setOrientation(double[] ori)
        {
            mOrientation = ori;
        }

        public string getName()
        {
            return mName;
        }

        public string getType()
        {
            return mType;
        }

        public string getDescription()
        {
            return mDescription;
        }

        public double[] getPosition()
        {
            return mPosition;
        }

        public double[] getOrientation()
        {
            return mOrientation;
        }

        /// <summary>
        /// Takes ownership: the shape is disposed together with this component, or when another
        /// shape is set in its place.
        /// </summary>
        public unsafe void setShape(TopoDS_Shape* shape)
        {
            release();
            mShape = shape;
        }

        public unsafe TopoDS_Shape* getShape()
        {
            return mShape;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
