// Stand-in for the AndroidX layouts: CardView, ConstraintLayout (with Group hiding its referenced views), CoordinatorLayout, NestedScrollView.
using System;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidStandIn;

namespace AndroidX.CardView.Widget
{
    [Register("androidx/cardview/widget/CardView")]
    public class CardView : FrameLayout
    {
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}

namespace AndroidX.ConstraintLayout.Widget
{
    [Register("androidx/constraintlayout/widget/ConstraintLayout")]
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context)
        {
        }

        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ConstraintLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ConstraintLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            for (var i = 0; i < ChildCount; i++)
            {
                (GetChildAt(i) as Group)?.ApplyVisibility();
            }
        }
    }

    // A group's visibility is that of the views it references (app:constraint_referenced_ids).
    [Register("androidx/constraintlayout/widget/Group")]
    public class Group : View
    {
        private readonly string[] _referencedIds;

        public Group(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _referencedIds = ((attrs as XmlAttributeSet)?.GetCustom("constraint_referenced_ids") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        }

        public override ViewStates Visibility
        {
            get => base.Visibility;
            set
            {
                base.Visibility = value;
                ApplyVisibility();
            }
        }

        internal void ApplyVisibility()
        {
            if (!(Parent is ViewGroup parent) || _referencedIds == null)
            {
                return;
            }
            foreach (var view in _referencedIds.Select(id => parent.FindViewById(ResourceTable.Value("Id", id))).Where(v => v != null))
            {
                view.Visibility = base.Visibility;
            }
        }
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    [Register("androidx/coordinatorlayout/widget/CoordinatorLayout")]
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context)
        {
        }

        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}

namespace AndroidX.Core.Widget
{
    [Register("androidx/core/widget/NestedScrollView")]
    public class NestedScrollView : FrameLayout
    {
        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public static class TextViewCompat
    {
        /// <summary>
        /// Empty in this stub, so the TextView keeps its text size, color and style; the AndroidX
        /// method applies them from the given text appearance style.
        /// </summary>
        public static void SetTextAppearance(TextView textView, int resId)
        {
        }
    }
}
