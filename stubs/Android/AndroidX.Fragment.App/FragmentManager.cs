// Stand-in for AndroidX.Fragment.App's FragmentManager and FragmentTransaction: added fragments, their containers and the back stack.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class FragmentManager : Java.Lang.Object
    {
        private readonly FragmentActivity _activity;
        private readonly Fragment _parent;
        private readonly List<Fragment> _added = new List<Fragment>();
        private readonly List<FragmentTransaction> _backStack = new List<FragmentTransaction>();
        private readonly List<FragmentTransaction> _pending = new List<FragmentTransaction>();

        internal FragmentManager(FragmentActivity activity, Fragment parent)
        {
            _activity = activity;
            _parent = parent;
        }

        public IList<Fragment> Fragments => _added.ToList();

        public int BackStackEntryCount => _backStack.Count;

        internal FragmentActivity HostActivity => _activity ?? _parent?.Activity;

        internal int HostState => _parent?.State ?? Math.Max(_activity.State, Fragment.Initialized);

        /// <summary>
        /// Only the added fragments are searched here, newest first, whereas the library also finds
        /// fragments that were removed but kept by the back stack.
        /// </summary>
        public Fragment FindFragmentByTag(string tag) => _added.LastOrDefault(f => f.Tag == tag);

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public bool PopBackStackImmediate()
        {
            // Pending commits are not run first here, unlike the library, so a transaction that
            // was committed but has not yet run cannot be popped.
            if (_backStack.Count == 0)
            {
                return false;
            }
            Pop(_backStack.Count - 1);
            return true;
        }

        // Pops the entries above the last one named name (and that one too with flags 1, POP_BACK_STACK_INCLUSIVE).
        public bool PopBackStackImmediate(string name, int flags)
        {
            var index = _backStack.FindLastIndex(t => t.Name == name);
            if (index < 0)
            {
                return false;
            }
            var keep = (flags & 1) != 0 ? index : index + 1;
            if (keep >= _backStack.Count)
            {
                return false;
            }
            Pop(keep);
            return true;
        }

        // Committed transactions run on the next loop, or earlier when the activity resumes.
        internal void Enqueue(FragmentTransaction transaction)
        {
            _pending.Add(transaction);
            Looper.MainLooper.Post(ExecutePendingTransactions);
        }

        internal void ExecutePendingTransactions()
        {
            while (_pending.Count > 0)
            {
                var transaction = _pending[0];
                _pending.RemoveAt(0);
                Execute(transaction);
            }
        }

        internal void Execute(FragmentTransaction transaction)
        {
            foreach (var op in transaction.Ops)
            {
                if (op.Kind == FragmentTransaction.OpKind.Remove)
                {
                    Remove(op.Fragment);
                    continue;
                }
                if (op.Kind == FragmentTransaction.OpKind.Replace)
                {
                    foreach (var replaced in _added.Where(f => f.Container?.Id == op.ContainerId).ToList())
                    {
                        op.Replaced.Add(replaced);
                        Remove(replaced);
                    }
                }
                op.Container = FindContainer(op.ContainerId);
                Add(op.Fragment, op.Container, op.Tag);
            }
            if (transaction.Name != null || transaction.AddedToBackStack)
            {
                _backStack.Add(transaction);
            }
        }

        internal void Add(Fragment fragment, ViewGroup container, string tag)
        {
            fragment.Attach(this, container, tag);
            _added.Add(fragment);
            fragment.MoveToState(HostState);
        }

        internal void Remove(Fragment fragment)
        {
            if (_added.Remove(fragment))
            {
                fragment.Detach();
            }
        }

        internal void DispatchState(int state)
        {
            foreach (var fragment in _added.ToList())
            {
                fragment.MoveToState(state);
            }
        }

        private ViewGroup FindContainer(int id)
        {
            var root = _parent != null ? _parent.View : _activity.Window.DecorView;
            return root?.FindViewById(id) as ViewGroup ?? throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + id.ToString("x") + " for fragment");
        }

        // Undoes back stack entries from the top down to index: added fragments go, removed ones come back.
        private void Pop(int index)
        {
            for (var i = _backStack.Count - 1; i >= index; i--)
            {
                var transaction = _backStack[i];
                _backStack.RemoveAt(i);
                foreach (var op in Enumerable.Reverse(transaction.Ops))
                {
                    if (op.Kind == FragmentTransaction.OpKind.Remove)
                    {
                        Add(op.Fragment, op.Container, op.Tag);
                        continue;
                    }
                    Remove(op.Fragment);
                    foreach (var replaced in op.Replaced)
                    {
                        Add(replaced, op.Container, replaced.Tag);
                    }
                }
            }
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager _manager;
        private bool _committed;

        internal FragmentTransaction(FragmentManager manager)
        {
            _manager = manager;
        }

        internal enum OpKind
        {
            Add,
            Replace,
            Remove
        }

        internal List<Op> Ops { get; } = new List<Op>();

        internal string Name { get; private set; }

        internal bool AddedToBackStack { get; private set; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => With(new Op(OpKind.Add, fragment, containerViewId, tag));

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => With(new Op(OpKind.Replace, fragment, containerViewId, tag));

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

        public FragmentTransaction Remove(Fragment fragment) => With(new Op(OpKind.Remove, fragment, 0, fragment.Tag) { Container = fragment.Container });

        public FragmentTransaction AddToBackStack(string name)
        {
            Name = name;
            AddedToBackStack = true;
            return this;
        }

        /// <summary>
        /// Animations are ignored here, whereas the library plays them on enter, exit and pop.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;

        public FragmentTransaction SetReorderingAllowed(bool reorderingAllowed) => this;

        // As on Android, the transaction runs on the next turn of the main looper.
        public int Commit()
        {
            if (_committed)
            {
                throw new Java.Lang.IllegalStateException("commit already called");
            }
            _committed = true;
            _manager.Enqueue(this);
            // This is always 0 here, whereas the library returns the back stack entry's id when
            // AddToBackStack was called and a negative number otherwise.
            return 0;
        }

        private FragmentTransaction With(Op op)
        {
            Ops.Add(op);
            return this;
        }

        internal sealed class Op
        {
            public Op(OpKind kind, Fragment fragment, int containerId, string tag)
            {
                Kind = kind;
                Fragment = fragment;
                ContainerId = containerId;
                Tag = tag;
            }

            public OpKind Kind { get; }

            public Fragment Fragment { get; }

            public int ContainerId { get; }

            public string Tag { get; }

            public ViewGroup Container { get; set; }

            public List<Fragment> Replaced { get; } = new List<Fragment>();
        }
    }
}

namespace Java.Lang
{
    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message)
        {
        }
    }
}
