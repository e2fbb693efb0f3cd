/*
 * Turns asset top categories into data for a ring chart and its legend. BuildRingData maps each
 * category's color enum to a color resource id and then to an Android Color, and converts its
 * ChartData into a segment value. The adapter's legend rows use the same two mapping methods, so
 * each legend pip has the same color as its segment. _items is null until SetData is called, so
 * SetData must be called before the RecyclerView asks for ItemCount.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using static AndroidApp.Source.CustomViews.RingChart;
using AndroidApp.Source.Util;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Content.Resources;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation.List;
using Shared.Source.Util;
using Color = Android.Graphics.Color;

namespace AndroidApp.Source.App.Investments
{
    public class RingChartAdapter : RecyclerView.Adapter
    {
        private IListDataSource<AssetTopCategory> _items;

        /// <summary>
        /// Segments are produced in the source's order, one per category. Each value is ChartData
        /// divided by 100 and multiplied by 360, scaling a 0 to 100 share to degrees of a full
        /// circle.
        /// </summary>
        public static List<Data> BuildRingData(IListDataSource<AssetTopCategory> source, Context context)
        {
            var result = new List<Data>();
            for (int i = 0; i < source.ItemCount(); i++)
            {
                var item = source.ItemAtIndex(i);
                var colorId = MapEnumToColorId(item.CategoryColor);
                var color = MapColorIdToColor(colorId, context);
                
                result.Add(new Data
                {
                    Color = color,
                    Value = (float)((item.ChartData / 100) * 360)
                });
            }

            return result;
        }

        /// <summary>
        /// Color.Coral gives core_orange. Any enum value without an arm gives 0, and the check
        /// below turns that into core_dark_blue. Android resource ids are positive, so any mapped
        /// id passes the check.
        /// </summary>
        public static int MapEnumToColorId(AssetTopCategory.Color color)
        {
            var id = color switch
            {
                AssetTopCategory.Color.Sky => Resource.Color.core_blue,
                AssetTopCategory.Color.Noble => Resource.Color.core_green,
                AssetTopCategory.Color.Iris => Resource.Color.core_teal,
                AssetTopCategory.Color.Berry => Resource.Color.core_gold,
                AssetTopCategory.Color.Coral => Resource.Color.core_orange,
                _ => 0
            };

            return id > 0 ? id : Resource.Color.core_dark_blue;
        }

        public static Color MapColorIdToColor(int id, Context context)
        {
            // Resolves the resource to an ARGB int with no theme and wraps it in a Color.
            return new Color(ResourcesCompat.GetColor(context.Resources, id, null));
        }

        public override int ItemCount => _items.ItemCount();

        /// <summary>
        /// Replaces the whole source and rebinds every legend row.
        /// </summary>
        public void SetData(IListDataSource<AssetTopCategory> data)
        {
            _items = data;
            NotifyDataSetChanged();
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Holders of any other type are ignored.
            if (holder is not ViewHolder viewHolder)
            {
                return;
            }

            var item = _items.ItemAtIndex(position);
            var colorId = MapEnumToColorId(item.CategoryColor);
            // The color is resolved with the row view's own context, so the adapter needs no
            // context of its own.
            var color = MapColorIdToColor(colorId, holder.ItemView.Context);
            viewHolder.SetColor(color);
            viewHolder.SetName(item.ShortName);
            viewHolder.SetValue(item.PercentValue);
            // The accessibility label is applied to the whole legend row.
            viewHolder.SetContentDescription(item.CategoryChartKeyAssessibilityLabel);
        }
        
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return ViewHolder.Inflate(parent);
        }
        
        public class ViewHolder : RecyclerView.ViewHolder
        {
            private readonly AppCompatImageView _pip;
            private readonly AppCompatTextView _name;
            private readonly AppCompatTextView _value;
            public static ViewHolder Inflate(ViewGroup parent)
            {
                var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ring_chart_legend_item, parent, false);
                return new ViewHolder(view);
            }
            
            private ViewHolder(View itemView) : base(itemView)
            {
                _pip = itemView.FindViewById<AppCompatImageView>(Resource.Id.ring_chart_legend_pip);
                _name = itemView.FindViewById<AppCompatTextView>(Resource.Id.ring_chart_legend_name);
                _value = itemView.FindViewById<AppCompatTextView>(Resource.Id.ring_chart_legend_value);
            }

            public void SetColor(Color color)
            {
                // Tints the pip image with the segment color instead of replacing its drawable.
                _pip.SetColorFilter(color);
            }

            public void SetName(string name)
            {
                _name.Text = name;
            }

            public void SetValue(string value)
            {
                _value.Text = value;
            }

            public void SetContentDescription(string description)
            {
                // Set on the row view, so a screen reader announces the label for the whole row.
                ItemView.ContentDescription = description;
            }
        }
    }
}
