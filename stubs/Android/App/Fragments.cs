// Stand-in for Mono.Android's Android.App.Fragment, FragmentManager, FragmentTransaction and DialogFragment (not served
// by NuGet here; AndroidX.Fragment.App builds on them): a committed transaction attaches each fragment, runs its
// lifecycle with its host activity's, and puts its view into the container; a dialog fragment shows its view in a
// dialog.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Fragment : Java.Lang.Object
    {
        FragmentManager childFragmentManager;
        internal Activity.State State = Activity.State.Initialized;

        public Fragment()
        {
        }

        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        internal FragmentManager Manager { get; set; }
        internal int ContainerId { get; set; }
        internal ViewGroup Container { get; set; }

        public Activity Activity => Manager?.Activity;
        public Context Context => Activity;
        public FragmentManager FragmentManager => Manager;
        public FragmentManager ChildFragmentManager => childFragmentManager ?? (childFragmentManager = NewChildManager());
        public View View { get; private set; }
        public string Tag { get; internal set; }
        public int Id => ContainerId;
        public bool IsVisible => Manager != null && View != null && View.Parent != null && View.Visibility == ViewStates.Visible;
        public bool RetainInstance { get; set; }
        public Bundle Arguments { get; set; }
        public virtual bool UserVisibleHint { get; set; } = true;
        public Android.Content.Res.Resources Resources => Activity.Resources;
        public LayoutInflater LayoutInflater => Activity.LayoutInflater;

        internal virtual FragmentManager NewChildManager() => new FragmentManager(Activity, this);

        public string GetString(int resId) => Resources.GetString(resId);

        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        public void StartActivityForResult(Intent intent, int requestCode) => DeviceHost.StartActivity(Activity, intent, requestCode, Activity, this);

        public void RequestPermissions(string[] permissions, int requestCode) => DeviceHost.RequestPermissions(Activity, permissions, requestCode, this);

        public virtual void OnAttach(Context context)
        {
            if (context is Activity activity)
                OnAttach(activity);
        }

        public virtual void OnAttach(Activity activity) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnViewStateRestored(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroy() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults) { }

        // Brings the fragment up to its host's state (created, started, resumed), or down to it.
        internal void MoveToState(Activity.State target)
        {
            if (State == Activity.State.Initialized && target != Activity.State.Destroyed)
            {
                OnAttach((Context)Activity);
                OnCreate(null);
                CreatingView();
                View = OnCreateView(Activity.LayoutInflater, Container, null);
                if (View != null)
                {
                    if (Container != null)
                        Container.AddView(View);
                }
                OnActivityCreated(null);
                OnViewStateRestored(null);
                State = Activity.State.Created;
                AttachedView(View);
            }
            if (target == Activity.State.Started || target == Activity.State.Resumed)
            {
                if (State == Activity.State.Created || State == Activity.State.Stopped)
                {
                    OnStart();
                    State = Activity.State.Started;
                }
                if (target == Activity.State.Resumed && (State == Activity.State.Started || State == Activity.State.Paused))
                {
                    OnResume();
                    State = Activity.State.Resumed;
                }
            }
            if (target == Activity.State.Paused || target == Activity.State.Stopped || target == Activity.State.Destroyed)
            {
                if (State == Activity.State.Resumed)
                {
                    OnPause();
                    State = Activity.State.Paused;
                }
                if (target != Activity.State.Paused && (State == Activity.State.Paused || State == Activity.State.Started))
                {
                    OnStop();
                    State = Activity.State.Stopped;
                }
                if (target == Activity.State.Destroyed && State != Activity.State.Initialized && State != Activity.State.Destroyed)
                {
                    if (View != null && View.Parent is ViewGroup parent)
                        parent.RemoveView(View);
                    DetachedView();
                    View = null;
                    OnDestroy();
                    State = Activity.State.Destroyed;
                }
            }
            childFragmentManager?.HostStateChanged();
        }

        internal virtual void CreatingView() { }
        internal virtual void AttachedView(View view) { }
        internal virtual void DetachedView() { }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        internal enum OpKind { Add, Remove }

        internal readonly List<(OpKind Kind, Fragment Fragment, int ContainerId, string Tag)> Ops = new List<(OpKind, Fragment, int, string)>();
        readonly FragmentManager manager;
        bool committed;

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        internal FragmentTransaction Op(OpKind kind, Fragment fragment, int containerId, string tag)
        {
            Ops.Add((kind, fragment, containerId, tag));
            return this;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Op(OpKind.Add, fragment, containerViewId, null);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Op(OpKind.Add, fragment, containerViewId, tag);
        public FragmentTransaction Add(Fragment fragment, string tag) => Op(OpKind.Add, fragment, 0, tag);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            foreach (var existing in manager.Added.Where(f => f.ContainerId == containerViewId).ToArray())
                Op(OpKind.Remove, existing, 0, null);
            return Op(OpKind.Add, fragment, containerViewId, tag);
        }


        // Like Android, a commit runs on the main loop after the current work.
        public int Commit()
        {
            CheckCommitted();
            Android.OS.Looper.MainLooper.Post(() => manager.Execute(this));
            return 0;
        }


        void CheckCommitted()
        {
            if (committed)
                throw new Java.Lang.IllegalStateException("commit already called");
            committed = true;
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly List<Fragment> Added = new List<Fragment>();
        readonly Fragment parent;

        internal FragmentManager(Activity activity, Fragment parent = null)
        {
            Activity = activity;
            this.parent = parent;
            activity?.FragmentManagers.Add(this);
        }

        internal Activity Activity { get; }

        public IList<Fragment> Fragments => Added.ToList();

        public virtual FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public Fragment FindFragmentByTag(string tag) => Added.LastOrDefault(f => f.Tag == tag);

        internal void Execute(FragmentTransaction transaction)
        {
            foreach (var op in transaction.Ops)
            {
                switch (op.Kind)
                {
                    case FragmentTransaction.OpKind.Add: AddFragment(op.Fragment, op.ContainerId, op.Tag); break;
                    case FragmentTransaction.OpKind.Remove: RemoveFragment(op.Fragment); break;
                }
            }
        }

        View FindContainer(int containerId)
        {
            if (containerId == 0)
                return null;
            return parent != null ? parent.View?.FindViewById(containerId) : Activity.FindViewById(containerId);
        }

        internal void AddFragment(Fragment fragment, int containerId, string tag)
        {
            if (Added.Contains(fragment))
                throw new Java.Lang.IllegalStateException("Fragment already added: " + fragment.GetType().Name);
            fragment.Manager = this;
            fragment.ContainerId = containerId;
            fragment.Tag = tag ?? fragment.Tag;
            fragment.Container = FindContainer(containerId) as ViewGroup;
            if (containerId != 0 && fragment.Container == null)
                throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + containerId.ToString("x") + " for fragment " + fragment.GetType().Name);
            fragment.State = Activity.State.Initialized;
            Added.Add(fragment);
            fragment.MoveToState(HostState);
        }

        internal void RemoveFragment(Fragment fragment)
        {
            if (!Added.Remove(fragment))
                return;
            fragment.MoveToState(Activity.State.Destroyed);
            fragment.Manager = null;
        }

        Activity.State HostState
        {
            get
            {
                var state = parent != null ? parent.State : Activity.LifecycleState;
                return state == Activity.State.Initialized ? Activity.State.Created : state;
            }
        }

        internal void HostStateChanged(Activity.State? target = null)
        {
            foreach (var fragment in Added.ToArray())
                fragment.MoveToState(target ?? HostState);
        }
    }

    public class DialogFragment : Fragment, IDialogInterfaceOnDismissListener, IDialogInterfaceOnCancelListener
    {
        public const int StyleNormal = 0;
        readonly DialogHost host;

        public DialogFragment()
        {
            host = new DialogHost(this);
        }

        protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            host = new DialogHost(this);
        }

        public Dialog Dialog => host.Dialog;

        public void SetStyle(DialogFragmentStyle style, int theme) { }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        public virtual void OnDismiss(IDialogInterface dialog) => host.Dismissed();

        public virtual void OnCancel(IDialogInterface dialog) { }

        public void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();

        public int Show(FragmentTransaction transaction, string tag) => transaction.Add(this, tag).Commit();

        public void Dismiss() => host.Dismiss();

        // As on Android, the dialog is made before the fragment's view, which goes into it.
        internal override void CreatingView() => host.Create(() => OnCreateDialog(null));

        internal override void AttachedView(View view) => host.Attach(view);

        internal override void DetachedView() => host.Detach();
    }

    // What a dialog fragment (Android.App's or AndroidX's) does with its dialog: the fragment's view goes into the
    // dialog, shown while the fragment is added; dismissing the dialog removes the fragment.
    internal sealed class DialogHost
    {
        readonly Fragment fragment;

        public DialogHost(Fragment fragment)
        {
            this.fragment = fragment;
        }

        public Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;

        public void Create(Func<Dialog> createDialog) => Dialog = createDialog();

        public void Attach(View view)
        {
            if (view != null)
                Dialog.SetContentView(view);
            Dialog.SetCancelable(Cancelable);
            Dialog.SetOnDismissListener((IDialogInterfaceOnDismissListener)fragment);
            Dialog.SetOnCancelListener((IDialogInterfaceOnCancelListener)fragment);
            Dialog.Show();
        }

        public void Detach()
        {
            if (Dialog != null && Dialog.IsShowing)
            {
                Dialog.SetOnDismissListener(null);
                Dialog.Dismiss();
            }
        }

        // As on Android, the fragment is removed by a transaction, which runs on the main loop after the current work.
        public void Dismissed()
        {
            var manager = fragment.Manager;
            Android.OS.Looper.MainLooper.Post(() => manager?.RemoveFragment(fragment));
        }

        public void Dismiss()
        {
            if (Dialog != null && !Dialog.Dismissed)
                Dialog.Dismiss();
            else
                Dismissed();
        }
    }

    public enum DialogFragmentStyle
    {
        Normal = 0,
        NoTitle = 1,
        NoFrame = 2,
    }
}
