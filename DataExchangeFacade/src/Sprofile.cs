/*
 * A composite that passes itself to a visitor, then each child in index order.
 */
namespace DataExchangeFacade
{
    public class Sprofile : Composite
    {
        public Sprofile()
        {
        }

        public override void accept(ComponentVisitor v)
        {
            // The parent is visited before its children, giving a pre-order walk.
            v.apply(this);
            for (int i = 0; i < countChild(); i++)
            {
                getChild(i).accept(v);
            }
        }
    }
}
