/*
 * Inflates the why-mix-matters row, sets its title, shows its bottom border and routes taps to the
 * view model's HandleWhyMixMattersPressed.
 */
using System.Reactive.Disposables;
using Android.Graphics;
using Android.Views;
using AndroidApp.Source.Util;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;

namespace AndroidApp.Source.App.AssetAllocation.CurrentInvestmentsList
{
    public class WhyMixMattersViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Static, so every instance shares it. Inflate sets it just before constructing, and the
        /// constructor reads it as the flag for that call.
        /// </summary>
        private static bool _showWhiteBackGround;

        public static WhyMixMattersViewHolder Inflate(ViewGroup parent, CurrentInvestmentsViewModel viewModel, bool showWhiteBackGround)
        {
            _showWhiteBackGround = showWhiteBackGround;
            var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.asset_list_why_mix_matters, parent, false);
            return new WhyMixMattersViewHolder(itemView, viewModel);
        }

        private WhyMixMattersViewHolder(View itemView, CurrentInvestmentsViewModel viewModel) : base(itemView)
        {
            // When the flag is false, the layout's own background stays.
            if (_showWhiteBackGround) { itemView.SetBackgroundColor(Color.White); }

            itemView.SetOnClickListener(new ViewClickListener(viewModel.HandleWhyMixMattersPressed));

            var bottomBorder = itemView.FindViewById<LinearLayoutCompat>(Resource.Id.bottom_border);
            // The bottom border is made visible on every row this holder creates.
            bottomBorder.Visibility = ViewStates.Visible;

            var titleText = itemView.FindViewById<AppCompatTextView>(Resource.Id.title_text);
            // The null-conditional call sets the title only when the layout has a title view.
            titleText?.Let(it => { it.Text = CurrentInvestmentsViewModel.WhyMixMattersTitle; });
        }
    }
}
