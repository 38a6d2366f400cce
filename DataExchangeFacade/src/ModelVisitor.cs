/*
 * A component visitor whose thirteen apply overloads, one per component kind from caps and welds
 * through composites, all have empty bodies, so handing it to accept walks a model without reading
 * or changing anything.
 */
namespace DataExchangeFacade
{
    public class ModelVisitor : ComponentVisitor
    {
        public ModelVisitor()
        {
        }

        public override void apply(Cap cap)
        {
        }

        public override void apply(Weld weld)
        {
        }

        public override void apply(Reducer reducer)
        {
        }

        public override void apply(Elbow elbow)
        {
        }

        public override void apply(Valve valve)
        {
        }

        public override void apply(Tee tee)
        {
        }

        public override void apply(Flange flange)
        {
        }

        public override void apply(Nozzle nozzle)
        {
        }

        public override void apply(Loop loop)
        {
        }

        public override void apply(Revolution revolution)
        {
        }

        public override void apply(Extrusion extrusion)
        {
        }

        public override void apply(Snout snout)
        {
        }

        /// <summary>
        /// Visiting a composite does nothing here; stepping into its children is left to the
        /// component's own accept method, as Sprofile does.
        /// </summary>
        public override void apply(Composite comp)
        {
        }
    }
}
