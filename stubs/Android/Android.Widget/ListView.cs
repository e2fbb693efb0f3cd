// Stand-in for Android.Widget's ListView and ArrayAdapter: the list shows one child per adapter item; tapping a child is an item click.
using System;
using System.Collections;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public interface IListAdapter : IJavaObject
    {
        int Count { get; }

        long GetItemId(int position);

        View GetView(int position, View convertView, ViewGroup parent);
    }

    [Register("android/widget/ListView")]
    public class ListView : ViewGroup
    {
        private IListAdapter _adapter;

        public ListView(Context context) : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public IListAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                RemoveAllViews();
                // Every item gets its view at once, each built with no view to reuse; Android's
                // ListView builds only the rows that fit on screen and recycles them.
                for (var i = 0; i < (value?.Count ?? 0); i++)
                {
                    AddView(value.GetView(i, null, this));
                }
            }
        }

        internal Action<ListView, View, int, long> ItemClickListener { get; set; }

        public bool PerformItemClick(View view, int position, long id)
        {
            ItemClickListener?.Invoke(this, view, position, id);
            return ItemClickListener != null;
        }

        // A tap that no child took lands on the list: it clicks the item under the finger.
        public override bool OnTouchEvent(MotionEvent e)
        {
            var item = e.ChildOnPath(this);
            if (item == null)
            {
                return false;
            }
            if (e.Action == MotionEventActions.Up)
            {
                var position = IndexOfChild(item);
                PerformItemClick(item, position, _adapter.GetItemId(position));
            }
            return true;
        }
    }

    public class ArrayAdapter : Java.Lang.Object, IListAdapter
    {
        private readonly Context _context;
        private readonly int _resource;
        private readonly IList _objects;

        public ArrayAdapter(Context context, int textViewResourceId, IList objects)
        {
            _context = context;
            _resource = textViewResourceId;
            _objects = objects;
        }

        public int Count => _objects.Count;

        public long GetItemId(int position) => position;

        public View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(_context).Inflate(_resource, parent, false);
            ((TextView)view).Text = _objects[position]?.ToString();
            return view;
        }
    }
}
