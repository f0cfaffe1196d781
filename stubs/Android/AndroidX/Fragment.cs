// Stand-in for AndroidX.Fragment.App and AndroidX.AppCompat.App (not served by NuGet here): FragmentActivity's
// SupportFragmentManager and AndroidX's fragments work as Android.App's (see App/Fragments.cs), typed as AndroidX's.
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Activity
{
    public class ComponentActivity : Android.App.Activity
    {
        public ComponentActivity()
        {
        }

        protected ComponentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : AndroidX.Activity.ComponentActivity
    {
        FragmentManager supportFragmentManager;

        public FragmentActivity()
        {
        }

        protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public FragmentManager SupportFragmentManager => supportFragmentManager ?? (supportFragmentManager = new FragmentManager(this, null));
    }

    public class Fragment : Android.App.Fragment
    {
        public Fragment()
        {
        }

        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public new FragmentActivity Activity => base.Activity as FragmentActivity;
        public new FragmentManager FragmentManager => (FragmentManager)base.FragmentManager;
        public new FragmentManager ChildFragmentManager => (FragmentManager)base.ChildFragmentManager;
        internal override Android.App.FragmentManager NewChildManager() => new FragmentManager(base.Activity, this);
    }

    public class FragmentManager : Android.App.FragmentManager
    {
        internal FragmentManager(Android.App.Activity activity, Android.App.Fragment parent) : base(activity, parent)
        {
        }

        public override FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public new Fragment FindFragmentByTag(string tag) => base.FindFragmentByTag(tag) as Fragment;
    }

    public class FragmentTransaction : Android.App.FragmentTransaction
    {
        internal FragmentTransaction(FragmentManager manager) : base(manager)
        {
        }

        FragmentTransaction Op(OpKind kind, Fragment fragment, int containerId, string tag) => (FragmentTransaction)base.Op(kind, fragment, containerId, tag);

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Op(OpKind.Add, fragment, containerViewId, null);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Op(OpKind.Add, fragment, containerViewId, tag);
        public FragmentTransaction Add(Fragment fragment, string tag) => Op(OpKind.Add, fragment, 0, tag);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => (FragmentTransaction)base.Replace(containerViewId, fragment, null);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => (FragmentTransaction)base.Replace(containerViewId, fragment, tag);
    }

    public class DialogFragment : Fragment, Android.Content.IDialogInterfaceOnDismissListener, Android.Content.IDialogInterfaceOnCancelListener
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

        public void SetStyle(int style, int theme) { }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(base.Activity);

        public virtual void OnDismiss(Android.Content.IDialogInterface dialog) => host.Dismissed();

        public virtual void OnCancel(Android.Content.IDialogInterface dialog) { }

        public void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();

        public int Show(FragmentTransaction transaction, string tag) => transaction.Add(this, tag).Commit();

        public void Dismiss() => host.Dismiss();

        internal override void CreatingView() => host.Create(() => OnCreateDialog(null));

        internal override void AttachedView(View view) => host.Attach(view);

        internal override void DetachedView() => host.Detach();
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public AppCompatActivity()
        {
        }

        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
    }
}
