/*
 * Empty abstract base class that the dashboard card view holders derive from.
 */
namespace AndroidApp.Source.App.Dashboard.CardItems
{
    public abstract class BaseViewHolder
    {
        protected BaseViewHolder()
        {
        }
    }
}
