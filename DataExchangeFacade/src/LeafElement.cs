/*
 * Defines the leaf components and a second family of composites whose traversal order differs from
 * the one in Composite.cs. LeafElement's own accept does nothing, so only its subclasses reach the
 * visitor, each with a single apply call for its class. Nozzle through Section, and Sbox,
 * Scylinder, Lcylinder, Lsnout, Sctorus and Sdish, call apply on themselves before walking their
 * children, so a visitor sees the parent first. The classes that carry axes keep AxisDirection
 * references that they neither copy nor dispose.
 */
namespace DataExchangeFacade
{
    /// <summary>
    /// Overrides none of the child methods, so leaves report zero children and ignore addChild.
    /// </summary>
    public class LeafElement : IComponent
    {
        public LeafElement() { }

        /// <summary>
        /// Does nothing, so every visitor skips a plain LeafElement, and there is no apply overload
        /// for it.
        /// </summary>
        public override void accept(ComponentVisitor v)
        {

        }
    }

    /// <summary>
    /// Carries only a fillet radius, 0.0 by default; as a leaf it is visited once and cannot hold
    /// children.
    /// </summary>
    public class Vertex : LeafElement
    {
        private double mFilletRadius;

        public Vertex()
        {
            mFilletRadius = 0.0;
        }

        /// <summary>
        /// Calls only apply(Vertex); unlike the Composite types, it has no children to walk.
        /// </summary>
        public override void accept(ComponentVisitor v)
        {
            v.apply(this);
        }

        #region public interfaces

        public void setFilletRadius(double r)
        {
            mFilletRadius = r;
        }

        public double getFilletRadius()
        {
            return mFilletRadius;
        }

        #endregion
    }

    /// <summary>
    /// Has the same three dimensions as Box, but it is a leaf: addChild is ignored, and accept
    /// makes one apply(NegativeBox) call.
    /// </summary>
    public class NegativeBox : LeafElement
    {
        private double mLength;
        private double mWidth;
        private double mHeight;

        public NegativeBox()
        {
            mLength = 0.0;
            mWidth = 0.0;
            mHeight = 0.0;
        }

        public override void accept(ComponentVisitor v)
        {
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
    /// Leaf counterpart of Cylinder, with radius and height both 0.0 until set.
    /// </summary>
    public class NegativeCylinder : LeafElement
    {
        private double mRadius;
        private double mHeight;

        public NegativeCylinder()
        {
            mRadius = 0.0;
            mHeight = 0.0;
        }

        public override void accept(ComponentVisitor v)
        {
            v.apply(this);
        }

        #region public interfaces

        public void setRadius(double r)
        {
            mRadius = r;
        }

        public void setHeight(double h)
        {
            mHeight = h;
        }

        public double getRadius()
        {
            return mRadius;
        }

        public double getHeight()
        {
            return mHeight;
        }

        #endregion
    }

    /// <summary>
    /// A Composite with no data of its own whose accept runs in pre-order.
    /// </summary>
    public class Nozzle : Composite
    {
        public Nozzle()
        {
            
        }

        /// <summary>
        /// Pre-order: a Nozzle holding a Flange that holds a Weld calls apply(Nozzle),
        /// apply(Flange), then apply(Weld), the reverse of the child-first order in
        /// Composite.accept.
        /// </summary>
        public override void accept(ComponentVisitor v)
        {
            v.apply(this);
            // countChild is read on every pass, so children appended during apply(this) are
            // visited too.
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
        }

        #region public interfaces

        #endregion
    }

    /// <summary>
    /// Nominal bore and length start at 1 through field initialisers, while outside diameter has no
    /// initialiser and starts at 0.0.
    /// </summary>
    public class Tubing : LeafElement
    {
        private double mOutsideDiameter;
        /// <summary>
        /// These initialisers run before the empty constructor body, so a new Tubing already
        /// reports 1 for both.
        /// </summary>
        private double mNominalBore = 1;
        private double mLength = 1;

        public Tubing()
        {
            
        }

        public override void accept(ComponentVisitor v)
        {
            v.apply(this);
        }

        #region public interfaces

        /// <summary>
        /// Nothing checks that the bore is smaller than the outside diameter; both are kept as
        /// given.
        /// </summary>
        public void setNominalBore(double nd)
        {
            mNominalBore = nd;
        }

        public void setOutsideDiameter(double od)
        {
            mOutsideDiameter = od;
        }

        public void setLength(double len)
        {
            mLength = len;
        }

        public double getNominalBore()
        {
            return mNominalBore;
        }

        public double getOutsideDiameter()
        {
            return mOutsideDiameter;
        }

        public double getLength()
        {
            return mLength;
        }
        #endregion
    }

    /// <summary>
    /// Like Nozzle, it has no parameters and calls apply(Flange) before walking its children.
    /// </summary>
    public class Flange : Composite
    {
        public Flange()
        {
            
        }

        public override void accept(ComponentVisitor v)
        {
            v.apply(this);
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
        }

        #region public interfaces
        #endregion
    }

    /// <summary>
    /// Pre-order like Nozzle, with no parameters beyond the inherited metadata and shape.
    /// </summary>
    public class Tee : Composite
    {
        public Tee()
        {
            
        }

        public override void accept(ComponentVisitor v)
        {
            v.apply(this);
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
        }

        #region public interfaces
        #endregion
    }

    /// <summary>
    /// Valve, Elbow, Reducer, Weld, Cap and Section repeat the Nozzle pattern; each needs its own
    /// accept body so that apply(this) resolves to its own overload.
    /// </summary>
    public class Valve : Composite
    {
        public Valve()
        {
            
        }

        public override void accept(ComponentVisitor v)
        {
            v.apply(this);
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
        }

        #region public interfaces
        #endregion
    }

    public class Elbow : Composite
    {
        public Elbow()
        {
            
        }

        public override void accept(ComponentVisitor v)
        {
            v.apply(this);
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
        }

        #region public interfaces
        #endregion
    }

    public class Reducer : Composite
    {
        public Reducer()
        {
            
        }

        public override void accept(ComponentVisitor v)
        {
            v.apply(this);
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
        }

        #region public interfaces
        #endregion
    }

    public class Weld : Composite
    {
        public Weld()
        {
            
        }

        public override void accept(ComponentVisitor v)
        {
            v.apply(this);
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
        }

        #region public interfaces
        #endregion
    }

    public class Cap : Composite
    {
        public Cap()
        {
            
        }

        public override void accept(ComponentVisitor v)
        {
            v.apply(this);
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
        }

        #region public interfaces
        #endregion
    }

    /// <summary>
    /// Section is also pre-order, so a visitor sees it before any of its children.
    /// </summary>
    public class Section : Composite
    {
        public Section()
        {
            
        }

        public override void accept(ComponentVisitor v)
        {
            v.apply(this);
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
        }

        #region public interfaces
        #endregion
    }

    /// <summary>
    /// Stores length, width and height plus an X, Y, Z triple, all left at the double default of
    /// 0.0 because the constructor sets nothing.
    /// </summary>
    public class Sbox : Composite
    {
        private double mLength;
        private double mWidth;
        private double mHeight;
        private double mX;
        private double mY;
        private double mZ;

        public Sbox()
        {
            
        }

        /// <summary>
        /// Pre-order, unlike Box, whose accept visits children first.
        /// </summary>
        public override void accept(ComponentVisitor v)
        {
            v.apply(this);
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
        }

        #region public interfaces

        /// <summary>
        /// Each setter stores its argument unchanged; nothing ties the X, Y, Z values to the
        /// inherited position array.
        /// </summary>
        public void setLength(double pxle)
        {
            mLength = pxle;
        }

        public void setWidth(double pyle)
        {
            mWidth = pyle;
        }

        public void setHeight(double pzle)
        {
            mHeight = pzle;
        }

        public void setX(double px)
        {
            mX = px;
        }

        public void setY(double py)
        {
            mY = py;
        }

        public void setZ(double pz)
        {
            mZ = pz;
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

        public double getX()
        {
            return mX;
        }

        public double getY()
        {
            return mY;
        }

        public double getZ()
        {
            return mZ;
        }

        #endregion
    }

    /// <summary>
    /// Holds an AxisDirection reference plus distance, height and diameter; the axis stays null
    /// until setAxis is called.
    /// </summary>
    public class Scylinder : Composite
    {
        private AxisDirection mAxis;
        private double mDistance;
        private double mHeight;
        private double mDiameter;

        public Scylinder()
        {
            
        }

        public override void accept(ComponentVisitor v)
        {
            v.apply(this);
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
        }

        #region public interfaces

        /// <summary>
        /// Stores the reference without copying it: changes made through the caller's AxisDirection
        /// show up here, and disposing it elsewhere leaves this field holding an AxisDirection
        /// whose native axis has been released.
        /// </summary>
        public void setAxis(AxisDirection paxi)
        {
            mAxis = paxi;
        }

        /// <summary>
        /// Distance and height are independent values; nothing relates them to the axis location.
        /// </summary>
        public void setDistance(double pdis)
        {
            mDistance = pdis;
        }

        public void setHeight(double phei)
        {
            mHeight = phei;
        }

        public void setDiameter(double pdia)
        {
            mDiameter = pdia;
        }

        /// <summary>
        /// Returns the same instance that was set, or null.
        /// </summary>
        public AxisDirection getAxis()
        {
            return mAxis;
        }

        public double getDistance()
        {
            return mDistance;
        }

        public double getHeight()
        {
            return mHeight;
        }

        public double getDiameter()
        {
            return mDiameter;
        }

        #endregion
    }

    /// <summary>
    /// Like Scylinder, but with separate bottom and top distances in place of a distance and
    /// height; the axis is null until set.
    /// </summary>
    public class Lcylinder : Composite
    {
        private AxisDirection mAxis;
        private double mBottomDistance;
        private double mTopDistance;
        private double mDiameter;

        public Lcylinder()
        {
            
        }

        public override void accept(ComponentVisitor v)
        {
            v.apply(this);
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
        }

        #region public interfaces

        /// <summary>
        /// Shares the reference, as Scylinder.setAxis does; this class never disposes it.
        /// </summary>
        public void setAxis(AxisDirection paxi)
        {
            mAxis = paxi;
        }

        /// <summary>
        /// Bottom and top distances are stored as given; nothing requires the top to exceed the
        /// bottom.
        /// </summary>
        public void setBottomDistance(double pbdi)
        {
            mBottomDistance = pbdi;
        }

        public void setTopDistance(double pdti)
        {
            mTopDistance = pdti;
        }

        public void setDiameter(double pdia)
        {
            mDiameter = pdia;
        }

        public AxisDirection getAxis()
        {
            return mAxis;
        }

        public double getBottomDistance()
        {
            return mBottomDistance;
        }

        public double getTopDistance()
        {
            return mTopDistance;
        }

        public double getDiameter()
        {
            return mDiameter;
        }

        #endregion
    }

    /// <summary>
    /// Holds two independent axis references and five doubles; either axis may be null, and the
    /// same AxisDirection may be passed for both.
    /// </summary>
    public class Lsnout : Composite
    {
        private AxisDirection mAxisA;
        private AxisDirection mAxisB;
        private double mTopDistance;
        private double mTopDiameter;
        private double mBottomDistance;
        private double mBottomDiameter;
        private double mOffset;

        public Lsnout()
        {
            
        }

        public override void accept(ComponentVisitor v)
        {
            v.apply(this);
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
        }

        #region public interfaces

        public void setAxisA(AxisDirection paax)
        {
            mAxisA = paax;
        }

        public void setAxisB(AxisDirection pbax)
        {
            mAxisB = pbax;
        }

        public void setTopDistance(double ptdi)
        {
            mTopDistance = ptdi;
        }

        public void setTopDiameter(double ptdm)
        {
            mTopDiameter = ptdm;
        }

        public void setBottomDistance(double pbdi)
        {
            mBottomDistance = pbdi;
        }

        public void setBottomDiameter(double pbdm)
        {
            mBottomDiameter = pbdm;
        }

        /// <summary>
        /// The offset is a single double, unlike Snout, which keeps separate X and Y offsets.
        /// </summary>
        public void setOffset(double poff)
        {
            mOffset = poff;
        }

        public AxisDirection getAxisA()
        {
            return mAxisA;
        }

        /// <summary>
        /// Returns the stored reference, or null if setAxisB was never called.
        /// </summary>
        public AxisDirection getAxisB()
        {
            return mAxisB;
        }

        public double getTopDistance()
        {
            return mTopDistance;
        }

        public double getTopDiameter()
        {
            return mTopDiameter;
        }

        public double getBottomDistance()
        {
            return mBottomDistance;
        }

        public double getBottomDiameter()
        {
            return mBottomDiameter;
        }

        public double getOffset()
        {
            return mOffset;
        }

        #endregion
    }

    /// <summary>
    /// Holds two axis references and a diameter; nothing checks how the two axes relate.
    /// </summary>
    public class Sctorus : Composite
    {
        private AxisDirection mAxisA;
        private AxisDirection mAxisB;
        private double mDiameter;

        public Sctorus()
        {
            
        }

        public override void accept(ComponentVisitor v)
        {
            v.apply(this);
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
        }

        #region public interfaces

        /// <summary>
        /// Shares the reference as given, like the other axis setters; nothing is copied or
        /// disposed.
        /// </summary>
        public void setAxisA(AxisDirection paax)
        {
            mAxisA = paax;
        }

        public void setAxisB(AxisDirection pbax)
        {
            mAxisB = pbax;
        }

        public void setDiameter(double pdia)
        {
            mDiameter = pdia;
        }

        public AxisDirection getAxisA()
        {
            return mAxisA;
        }

        public AxisDirection getAxisB()
        {
            return mAxisB;
        }

        public double getDiameter()
        {
            return mDiameter;
        }

        #endregion
    }

    /// <summary>
    /// Holds an axis reference plus diameter, height, radius and distance; diameter and radius are
    /// stored separately, as in Dish.
    /// </summary>
    public class Sdish : Composite
    {
        private AxisDirection mAxis;
        private double mDiameter;
        private double mHeight;
        private double mRadius;
        private double mDistance;

        public Sdish()
        {
            
        }

        public override void accept(ComponentVisitor v)
        {
            v.apply(this);
            for (int i = 0; i < countChild(); ++i)
            {
                getChild(i).accept(v);
            }
        }

        #region public interfaces

        /// <summary>
        /// Shares the caller's AxisDirection, which must stay undisposed while this component is in
        /// use.
        /// </summary>
        public void setAxis(AxisDirection paxi)
        {
            mAxis = paxi;
        }

        public void setDistance(double pdis)
        {
            mDistance = pdis;
        }

        public void setHeight(double phei)
        {
            mHeight = phei;
        }

        public void setDiameter(double pdia)
        {
            mDiameter = pdia;
        }

        public void setRadius(double prad)
        {
            mRadius = prad;
        }

        /// <summary>
        /// Returns the shared instance or null; callers read its values through getLocation and
        /// getDirection.
        /// </summary>
        public AxisDirection getAxis()
        {
            return mAxis;
        }

        public double getDistance()
        {
            return mDistance;
        }

        public double getHeight()
        {
            return mHeight;
        }

        public double getDiameter()
        {
            return mDiameter;
        }

        public double getRadius()
        {
            return mRadius;
        }

        #endregion
    }

    /// <summary>
    /// Leaf with six values in two groups, Px/Py/Pradius and Dx/Dy/Dradius, all starting at 0.0;
    /// accept makes one apply(SpVertex) call.
    /// </summary>
    public class SpVertex : LeafElement
    {
        private double mPx;
        private double mPy;
        private double mDx;
        private double mDy;
        private double mPradius;
        private double mDradius;

        public SpVertex()
        {
            mPx = 0.0;
            mPy = 0.0;
            mDx = 0.0;
            mDy = 0.0;
            mPradius = 0.0;
            mDradius = 0.0;
        }

        public override void accept(ComponentVisitor v)
        {
            v.apply(this);
        }

        #region public interfaces

        public void setPx(double px)
        {
            mPx = px;
        }

        public void setPy(double py)
        {
            mPy = py;
        }

        public void setDx(double dx)
        {
            mDx = dx;
        }

        public void setDy(double dy)
        {
            mDy = dy;
        }

        /// <summary>
        /// Pradius and Dradius are stored independently, and setting one never changes the other.
        /// </summary>
        public void setPradius(double prad)
        {
            mPradius = prad;
        }

        public void setDradius(double drad)
        {
            mDradius = drad;
        }

        public double getPx()
        {
            return mPx;
        }

        public double getPy()
        {
            return mPy;
        }

        public double getDx()
        {
            return mDx;
        }

        public double getDy()
        {
            return mDy;
        }

        public double getPradius()
        {
            return mPradius;
        }

        public double getDradius()
        {
            return mDradius;
        }

        #endregion
    }
}
