/*
 * Turns the shared RateColorValues enum into Android resource ids: a text color, an outline
 * border, a seek bar progress drawable and a thumb drawable. Each method switches over Blue, Red,
 * Green and Grey, and any other value falls back to the same resource as Blue.
 */
using RateColorValues = Shared.Source.App.SavingsRate.SavingsRateUtil.RateColorValues;

namespace AndroidApp.Source.App.SavingsRate
{
    public class SavingsRateUtil
    {
        public static int MapEnumValueToColorId(RateColorValues color)
        {
            // Red maps to the orange color and Grey to the inactive color; a value outside the
            // four cases gets the primary text color, the same as Blue.
            switch (color)
            {
                case RateColorValues.Blue:
                    return Resource.Color.daybreak_mono_primary_text_color;

                case RateColorValues.Red:
                    return Resource.Color.daybreak_orange;

                case RateColorValues.Green:
                    return Resource.Color.daybreak_production_green;

                case RateColorValues.Grey:
                    return Resource.Color.daybreak_mono_primary_inactive_color;
            }

            return Resource.Color.daybreak_mono_primary_text_color;
        }

        /// <summary>
        /// The outline uses a different border drawable for each of the four values; any other
        /// value gets the navy border, the same as Blue.
        /// </summary>
        public static int MapEnumValueToOutlineDrawableId(RateColorValues color)
        {
            switch (color)
            {
                case RateColorValues.Blue:
                    return Resource.Drawable.navy_border;

                case RateColorValues.Red:
                    return Resource.Drawable.orange_border;

                case RateColorValues.Green:
                    return Resource.Drawable.green_border;

                case RateColorValues.Grey:
                    return Resource.Drawable.grey_border;
            }

            return Resource.Drawable.navy_border;
        }

        /// <summary>
        /// Blue and Green share the neutral drawable, so the bar only looks different for Red
        /// (invalid) and Grey (negative); for example, Green returns the neutral drawable.
        /// </summary>
        public static int MapEnumValueToSliderBarDrawableId(RateColorValues color)
        {
            switch (color)
            {
                case RateColorValues.Blue:
                    return Resource.Drawable.neutral_seek_bar_progress_drawable;

                case RateColorValues.Red:
                    return Resource.Drawable.invalid_seek_bar_progress_drawable;

                case RateColorValues.Green:
                    return Resource.Drawable.neutral_seek_bar_progress_drawable;

                case RateColorValues.Grey:
                    return Resource.Drawable.negative_seek_bar_progress_drawable;
            }

            return Resource.Drawable.neutral_seek_bar_progress_drawable;
        }

        /// <summary>
        /// Matches the bar mapping case for case, so a thumb and bar set from the same value always
        /// agree.
        /// </summary>
        public static int MapEnumValueToSliderThumbDrawableId(RateColorValues color)
        {
            switch (color)
            {
                case RateColorValues.Blue:
                    return Resource.Drawable.neutral_seek_bar_thumb_drawable;

                case RateColorValues.Red:
                    return Resource.Drawable.invalid_seek_bar_thumb_drawable;

                case RateColorValues.Green:
                    return Resource.Drawable.neutral_seek_bar_thumb_drawable;

                case RateColorValues.Grey:
                    return Resource.Drawable.negative_seek_bar_thumb_drawable;
            }

            return Resource.Drawable.neutral_seek_bar_thumb_drawable;
        }
    }
}
