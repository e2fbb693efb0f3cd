/*
 * Shows a rating image and makes the whole row tappable. Inflate builds the holder from its
 * layout, and the constructor keeps the root, the image and a shadow view. BindToItemData sets the
 * root's click action and accessibility label, and passes the rating to the image as its drawable
 * level.
 */
using Android.Runtime;
using Android.Views;
using static AndroidApp.Source.Util.Extensions;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation.FundDetails;
using Shared.Source.Util.Extensions;

namespace AndroidApp.Source.App.AssetAllocation.FundDetails
{
    public class MorningStarViewHolder : RecyclerView.ViewHolder
    {
        private readonly View _container;
        private readonly AppCompatImageView _morningstar_rating;
        private readonly View _shadow;

        public static MorningStarViewHolder Inflate(ViewGroup parent)
        {
            var view = LayoutInflater
                .From(parent.Context)
                .Inflate(Resource.Layout.fund_detail_morningstar_rating, parent, false);
            return new MorningStarViewHolder(view);
        }

        private MorningStarViewHolder(View itemView) : base(itemView)
        {
            _container = itemView;
            _morningstar_rating = itemView.FindViewById<AppCompatImageView>(Resource.Id.fundDetailsMorningstarRating);
            _shadow = itemView.FindViewById(Resource.Id.fundMorningStarShadow);
        }

        public void BindToItemData(IFundDetailsListItem data)
        {
            if (!(data is MorningStarRow morningStarRow))
            {
                return;
            }

            // The listener is on the root view, so a tap anywhere in the row runs OnItemPressed.
            _container.SetOnClickListener(new ViewClickListener(morningStarRow.OnItemPressed));
            // The rating number becomes the image's drawable level, and the drawable chooses what
            // to draw from that level.
            morningStarRow.Rating.Let(it => _morningstar_rating.SetImageLevel(it));
            _container.ContentDescription = morningStarRow.AccessibilityLabel;
        }
    }
}
