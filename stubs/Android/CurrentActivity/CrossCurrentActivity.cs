// Stand-in for Plugin.CurrentActivity: holds the activity the app says is current.
namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Android.App.Activity Activity { get; set; }
    }

    public static class CrossCurrentActivity
    {
        class Holder : ICurrentActivity
        {
            public Android.App.Activity Activity { get; set; }
        }

        public static ICurrentActivity Current { get; } = new Holder();
    }
}
