// Stand-in for Android.App (Activity, Application, Service) and AndroidX.AppCompat: the lifecycle the activity manager drives.
using Android.Content;
using Android.OS;
using ZalbeRio.Stubs.Headless;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        /// <summary>The application context of the running app.</summary>
        public static Context Context => ActivityManager.ApplicationContext;
    }

    public class Activity : ContextWrapper
    {
        internal enum State
        {
            Created,
            Started,
            Resumed,
            Paused,
            Stopped,
            Destroyed,
        }

        public Intent Intent { get; set; }

        public bool IsFinishing { get; internal set; }

        internal State LifecycleState { get; set; }

        public virtual void OnBackPressed()
        {
            this.Finish();
        }

        public void Finish()
        {
            ActivityManager.Finish(this);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        internal void PerformCreate()
        {
            this.LifecycleState = State.Created;
            // OnCreate always receives a null bundle in this stub, including after a rotation
            // recreates the activity. Android instead passes the state saved before recreation.
            this.OnCreate(null);
        }

        internal void PerformStart(bool restart)
        {
            if (restart)
            {
                this.OnRestart();
            }

            this.LifecycleState = State.Started;
            this.OnStart();
        }

        internal void PerformResume()
        {
            this.LifecycleState = State.Resumed;
            this.OnResume();
        }

        internal void PerformPause()
        {
            this.LifecycleState = State.Paused;
            this.OnPause();
        }

        internal void PerformStop()
        {
            this.LifecycleState = State.Stopped;
            this.OnStop();
        }

        internal void PerformDestroy()
        {
            this.LifecycleState = State.Destroyed;
            this.OnDestroy();
        }

        internal void PerformNewIntent(Intent intent)
        {
            this.OnNewIntent(intent);
        }
    }

    public class Service : ContextWrapper
    {
        public virtual void OnCreate()
        {
        }

        public virtual void OnDestroy()
        {
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}
