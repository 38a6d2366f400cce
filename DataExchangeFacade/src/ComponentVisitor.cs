/*
 * Base visitor for the component tree: it has one empty virtual apply per component class, so a
 * subclass overrides only the kinds it handles and silently ignores the rest.
 */
namespace DataExchangeFacade
{
    public class ComponentVisitor
    {
        public ComponentVisitor() { }

        public virtual void apply(SpVertex vertex) { }

        public virtual void apply(Sdish dish) { }

        public virtual void apply(Sctorus torus) { }

        public virtual void apply(Lsnout snout) { }

        public virtual void apply(Lcylinder cylinder) { }

        public virtual void apply(Scylinder cylinder) { }

        public virtual void apply(Sbox box) { }

        public virtual void apply(Section section) { }

        public virtual void apply(Cap cap) { }

        public virtual void apply(Weld weld) { }

        public virtual void apply(Reducer reducer) { }

        public virtual void apply(Elbow elbow) { }

        public virtual void apply(Valve valve) { }

        public virtual void apply(Tee tee) { }

        public virtual void apply(Flange flange) { }

        public virtual void apply(Tubing tubing) { }

        public virtual void apply(Nozzle nozzle) { }

        public virtual void apply(NegativeCylinder cylinder) { }

        public virtual void apply(NegativeBox box) { }

        /// <summary>
        /// There is no overload for LeafElement itself, and a bare LeafElement never reaches the
        /// visitor.
        /// </summary>
        public virtual void apply(Vertex vertex) { }

        public virtual void apply(Loop loop) { }

        public virtual void apply(Revolution revolution) { }

        public virtual void apply(Extrusion extrusion) { }

        public virtual void apply(Snout snout) { }

        public virtual void apply(Pyramid pyramid) { }

        public virtual void apply(CircularTorus torus) { }

        public virtual void apply(Dish dish) { }

        public virtual void apply(Cone cone) { }

        public virtual void apply(Cylinder cylinder) { }

        public virtual void apply(Box box) { }

        /// <summary>
        /// The overload is chosen at compile time from the static type of this, so it runs for
        /// plain Composite instances and for any subclass that inherits Composite.accept instead of
        /// overriding it.
        /// </summary>
        public virtual void apply(Composite comp) { }
    }
}
