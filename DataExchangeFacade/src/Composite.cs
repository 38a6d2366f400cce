/*
 * Defines the container node of the component tree and the primitives built on it. Composite keeps
 * its children in a list, and accept walks them depth-first, visiting every child before the node
 * itself, so a visitor sees inner parts before their parent. Each primitive repeats that loop in
 * its own accept so that v.apply(this) binds to the overload for its own class. Apart from that,
 * the primitives only store dimensions, which start at zero and are kept exactly as given, with no
 * range checks.
 */
using System.Collections.Generic;

namespace DataExchangeFacade
{
    public class Composite : IComponent
    {
        /// <summary>
        /// Children in insertion order; protected so subclasses share it. addChild accepts null and
        /// repeated entries.
        /// </summary>
        protected List<IComponent> mElements;

        public Composite()
        {
            mElements = new List<IComponent>();
        }

        /// <summary>
        /// Post-order: a Composite holding a Box that holds a Cone calls apply(Cone), apply(Box),
        /// then apply(Composite). A null child throws NullReferenceException here.
        /// </summary>
        public override void accept(ComponentVisitor v)
        {
            // countChild is read again on every pass, so a child added to this node during the
            // walk is also visited.
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
            v.apply(this);
        }

        /// <summary>
        /// Appends without checks; the base version in IComponent ignores its argument, so only
        /// Composite types keep children.
        /// </summary>
        public override void addChild(IComponent comp)
        {
            mElements.Add(comp);
        }

        /// <summary>
        /// Counts direct children only, not the whole subtree.
        /// </summary>
        public override int countChild()
        {
            return mElements.Count;
        }

        /// <summary>
        /// Indexes the list directly, so an index outside 0..countChild()-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override IComponent getChild(int index)
        {
            return mElements[index];
        }
    }

    /// <summary>
    /// Holds length, width and height, all starting at 0.0 and stored as given.
    /// </summary>
    public class Box : Composite
    {
        private double mLength;
        private double mWidth;
        private double mHeight;

        public Box()
        {
            mLength = 0.0;
            mWidth = 0.0;
            mHeight = 0.0;
        }

        /// <summary>
        /// Same post-order walk as Composite.accept, repeated so that this has static type Box and
        /// the call binds to apply(Box); inheriting the base method would reach apply(Composite)
        /// instead.
        /// </summary>
        public override void accept(ComponentVisitor v)
        {
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
            v.apply(this);
        }

        #region public interfaces

        public void setLength(double l)
        {
            mLength = l;
        }

        public void setWidth(double w)
        {
            mWidth = w;
        }

        public void setHeight(double h)
        {
            mHeight = h;
        }

        public double getLength()
        {
            return mLength;
        }

        public double getWidth()
        {
            return mWidth;
        }

        public double getHeight()
        {
            return mHeight;
        }

        #endregion
    }

    /// <summary>
    /// There are no initialisers, but height and radius still start at 0.0, the default for double
    /// fields.
    /// </summary>
    public class Cylinder : Composite
    {
        private double mHeight;
        private double mRadius;

        public Cylinder()
        {
        }

        public override void accept(ComponentVisitor v)
        {
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
            v.apply(this);
        }

        #region public interfaces

        public void setHeight(double h)
        {
            mHeight = h;
        }

        public void setRadius(double r)
        {
            mRadius = r;
        }

        public double getHeight()
        {
            return mHeight;
        }

        public double getRadius()
        {
            return mRadius;
        }

        #endregion
    }

    /// <summary>
    /// Top and bottom radius are independent; nothing requires either one to be the larger or to be
    /// nonzero.
    /// </summary>
    public class Cone : Composite
    {
        private double mHeight;
        private double mBottomRadius;
        private double mTopRadius;

        public Cone()
        {
            mHeight = 0.0;
            mBottomRadius = 0.0;
            mTopRadius = 0.0;
        }

        public override void accept(ComponentVisitor v)
        {
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
            v.apply(this);
        }

        #region public interfaces

        public void setHeight(double h)
        {
            mHeight = h;
        }

        public void setBottomRadius(double br)
        {
            mBottomRadius = br;
        }

        public void setTopRadius(double tr)
        {
            mTopRadius = tr;
        }

        public double getHeight()
        {
            return mHeight;
        }

        public double getBottomRadius()
        {
            return mBottomRadius;
        }

        public double getTopRadius()
        {
            return mTopRadius;
        }

        #endregion
    }

    /// <summary>
    /// Diameter and radius are stored separately and never derived from each other, so setting one
    /// leaves the other unchanged.
    /// </summary>
    public class Dish : Composite
    {
        private double mDiameter;
        private double mHeight;
        private double mRadius;

        public Dish()
        {
            mDiameter = 0.0;
            mHeight = 0.0;
            mRadius = 0.0;
        }

        public override void accept(ComponentVisitor v)
        {
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
            v.apply(this);
        }

        #region public interfaces

        public void setDiameter(double d)
        {
            mDiameter = d;
        }

        public void setHeight(double h)
        {
            mHeight = h;
        }

        public void setRadius(double r)
        {
            mRadius = r;
        }

        public double getDiameter()
        {
            return mDiameter;
        }

        public double getHeight()
        {
            return mHeight;
        }

        public double getRadius()
        {
            return mRadius;
        }

        #endregion
    }

    /// <summary>
    /// The angle is stored without conversion, and nothing here fixes its unit.
    /// </summary>
    public class CircularTorus : Composite
    {
        private double mInsideRadius;
        private double mOutsideRadius;
        private double mAngle;

        public CircularTorus()
        {
            mInsideRadius = 0.0;
            mOutsideRadius = 0.0;
            mAngle = 0.0;
        }

        public override void accept(ComponentVisitor v)
        {
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
            v.apply(this);
        }

        #region public interfaces

        public void setInsideRadius(double ri)
        {
            mInsideRadius = ri;
        }

        public void setOutsideRadius(double ro)
        {
            mOutsideRadius = ro;
        }

        public void setAngle(double a)
        {
            mAngle = a;
        }

        public double getInsideRadius()
        {
            return mInsideRadius;
        }

        public double getOutsideRadius()
        {
            return mOutsideRadius;
        }

        public double getAngle()
        {
            return mAngle;
        }

        #endregion
    }

    /// <summary>
    /// Stores top and bottom X and Y values, an X and Y offset and a height as seven independent
    /// fields, all starting at 0.0.
    /// </summary>
    public class Pyramid : Composite
    {
        private double mXTop;
        private double mYTop;
        private double mXBottom;
        private double mYBottom;
        private double mXOffset;
        private double mYOffset;
        private double mHeight;

        public Pyramid()
        {
            mXTop = 0.0;
            mYTop = 0.0;
            mXBottom = 0.0;
            mYBottom = 0.0;
            mXOffset = 0.0;
            mYOffset = 0.0;
            mHeight = 0.0;
        }

        public override void accept(ComponentVisitor v)
        {
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
            v.apply(this);
        }

        #region public interfaces

        public void setXTop(double xt)
        {
            mXTop = xt;
        }

        public void setYTop(double yt)
        {
            mYTop = yt;
        }

        public void setXBottom(double xb)
        {
            mXBottom = xb;
        }

        public void setYBottom(double yb)
        {
            mYBottom = yb;
        }

        public void setXOffset(double xo)
        {
            mXOffset = xo;
        }

        public void setYOffset(double yo)
        {
            mYOffset = yo;
        }

        public void setHeight(double h)
        {
            mHeight = h;
        }

        public double getXTop()
        {
            return mXTop;
        }

        public double getYTop()
        {
            return mYTop;
        }

        public double getXBottom()
        {
            return mXBottom;
        }

        public double getYBottom()
        {
            return mYBottom;
        }

        public double getXOffset()
        {
            return mXOffset;
        }

        public double getYOffset()
        {
            return mYOffset;
        }

        public double getHeight()
        {
            return mHeight;
        }

        #endregion
    }

    /// <summary>
    /// Like Pyramid, but with top and bottom diameters in place of the X and Y pairs; the offsets
    /// default to 0.0.
    /// </summary>
    public class Snout : Composite
    {
        private double mTopDiameter;
        private double mBottomDiameter;
        private double mXOffset;
        private double mYOffset;
        private double mHeight;

        public Snout()
        {
            mTopDiameter = 0.0;
            mBottomDiameter = 0.0;
            mXOffset = 0.0;
            mYOffset = 0.0;
            mHeight = 0.0;
        }

        public override void accept(ComponentVisitor v)
        {
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
            v.apply(this);
        }

        #region public interfaces

        public void setTopDiameter(double td)
        {
            mTopDiameter = td;
        }

        public void setBottomDiameter(double bd)
        {
            mBottomDiameter = bd;
        }

        public void setXOffset(double xo)
        {
            mXOffset = xo;
        }

        public void setYOffset(double yo)
        {
            mYOffset = yo;
        }

        public void setHeight(double h)
        {
            mHeight = h;
        }

        public double getTopDiameter()
        {
            return mTopDiameter;
        }

        public double getBottomDiameter()
        {
            return mBottomDiameter;
        }

        public double getXOffset()
        {
            return mXOffset;
        }

        public double getYOffset()
        {
            return mYOffset;
        }

        public double getHeight()
        {
            return mHeight;
        }

        #endregion
    }

    /// <summary>
    /// Holds only a height; any children are visited before apply(Extrusion), so a visitor can
    /// gather them first and use them when the parent arrives.
    /// </summary>
    public class Extrusion : Composite
    {
        private double mHeight;

        public Extrusion()
        {
            mHeight = 0.0;
        }

        public override void accept(ComponentVisitor v)
        {
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
            v.apply(this);
        }

        #region public interfaces

        public void setHeight(double h)
        {
            mHeight = h;
        }

        public double getHeight()
        {
            return mHeight;
        }

        #endregion
    }

    /// <summary>
    /// Holds only an angle; as with Extrusion, children reach the visitor before the node itself.
    /// </summary>
    public class Revolution : Composite
    {
        private double mAngle;

        public Revolution()
        {
            mAngle = 0.0;
        }

        public override void accept(ComponentVisitor v)
        {
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
            v.apply(this);
        }

        #region public interfaces

        public void setAngle(double a)
        {
            mAngle = a;
        }

        public double getAngle()
        {
            return mAngle;
        }

        #endregion
    }

    /// <summary>
    /// Has no data of its own; it groups children and gives visitors an apply(Loop) call after all
    /// of them.
    /// </summary>
    public class Loop : Composite
    {
        public Loop()
        {
        }

        /// <summary>
        /// With no children this reduces to a single apply(Loop).
        /// </summary>
        public override void accept(ComponentVisitor v)
        {
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
            v.apply(this);
        }

        #region public interfaces
        #endregion
    }
}
