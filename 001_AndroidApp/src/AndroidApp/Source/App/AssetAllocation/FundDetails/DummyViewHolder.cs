/*
 * Makes a placeholder holder whose item is a bare View made from the parent's context, with no
 * layout inflated.
 */
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;

namespace AndroidApp.Source.App.AssetAllocation.FundDetails {
    public class DummyViewHolder : RecyclerView.ViewHolder {

        public static DummyViewHolder Inflate(ViewGroup parent) { 
            var v = new View(parent.Context);
            return new DummyViewHolder(v);
        }
        public DummyViewHolder(View itemView) : base(itemView) { }
    }
}
