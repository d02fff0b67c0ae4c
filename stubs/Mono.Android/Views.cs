// Stand-in for the phone's Android API: views, layouts read from the app's Resources/, adapters,
// menus, animations, the keyboard and the view pager. Plain objects, only what the app calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.View;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;

namespace Android.Views
{
    public enum SoftInput { StateVisible = 4 }

    public class View
    {
        internal Context context;
        public View(Context context) { this.context = context; }
        public int Id { get; set; }
        public float Alpha { get; set; } = 1;
        /// <summary>
        /// Always null in this stub; on Android, a view attached to a window returns that window's
        /// token, and only a detached view gives null.
        /// </summary>
        public IBinder WindowToken { get { return null; } }
        public event EventHandler Click;

        internal void PerformClick() { Click?.Invoke(this, EventArgs.Empty); }

        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }

        public View FindViewById(int id) { return Device.Visible(this).FirstOrDefault(v => v.Id == id) ?? All(this).FirstOrDefault(v => v.Id == id); }

        static IEnumerable<View> All(View view)
        {
            yield return view;
            var children = view is ViewPager ? ((ViewPager)view).pages : (view as ViewGroup)?.children ?? new List<View>();
            foreach (var child in children.ToList())
                foreach (var v in All(child)) yield return v;
        }

        public bool RequestFocus()
        {
            var activity = context as Activity;
            // Any view whose context is an activity takes focus here and gets true; on Android, a
            // view that is not focusable gets false and focus stays where it was.
            if (activity != null) activity.CurrentFocus = this;
            return activity != null;
        }

        public void StartAnimation(Animation animation) { animation.Start(); }
    }

    public class ViewGroup : View
    {
        internal List<View> children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
    }

    /// <summary>Builds views from Resources/layout/NAME.axml: an element gives the class, android:id and android:text its fields.</summary>
    public class LayoutInflater
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        Context context;
        public LayoutInflater(Context context) { this.context = context; }

        /// <summary>
        /// Android's two-argument Inflate attaches the view when a root is given, as if
        /// attachToRoot were true; this one passes false, so it never attaches.
        /// </summary>
        public View Inflate(int resource, ViewGroup root) { return Inflate(resource, root, false); }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            string name = Device.ResourceName("Layout", resource);
            var view = Build(XDocument.Load(Path.Combine(System.AppContext.BaseDirectory, "Resources", "layout", name + ".axml")).Root);
            // With a root and attachToRoot true, Android returns the root, but this always returns
            // the inflated view.
            if (root != null && attachToRoot) root.children.Add(view);
            return view;
        }

        View Build(XElement element)
        {
            View view;
            switch (element.Name.LocalName.Split('.').Last())
            {
                case "TextView": view = new TextView(context); break;
                case "EditText": view = new EditText(context); break;
                case "Button": view = new Button(context); break;
                case "ImageView": view = new ImageView(context); break;
                case "ListView": view = new ListView(context); break;
                case "ViewPager": view = new ViewPager(context); break;
                // Any other element, a layout or a custom class alike, becomes a plain ViewGroup,
                // and no attribute but android:id and android:text is read, where Android builds
                // the named class with all its attributes.
                default: view = new ViewGroup(context); break;
            }
            string id = (string)element.Attribute(android + "id");
            if (id != null) view.Id = Device.ResourceId("Id", id.Substring(id.IndexOf('/') + 1));
            string text = (string)element.Attribute(android + "text");
            if (text != null && view is TextView)
                ((TextView)view).Text = text.StartsWith("@string/") ? Device.Strings[text.Substring(8)] : text;
            if (view is ViewGroup && !(view is ViewPager))
                ((ViewGroup)view).children.AddRange(element.Elements().Select(Build));
            return view;
        }
    }

    public interface IContextMenuContextMenuInfo { }

    public interface IMenuItem
    {
        int ItemId { get; }
        IContextMenuContextMenuInfo MenuInfo { get; }
    }

    public interface IContextMenu
    {
        IContextMenu SetHeaderTitle(string title);
        IMenuItem Add(int groupId, int itemId, int order, string title);
    }

    internal class ContextMenu : IContextMenu
    {
        internal Activity Owner;
        internal string Title;
        internal IContextMenuContextMenuInfo Info;
        internal List<MenuItem> Items = new List<MenuItem>();
        public ContextMenu(Activity owner, IContextMenuContextMenuInfo info) { Owner = owner; Info = info; }
        public IContextMenu SetHeaderTitle(string title) { Title = title; return this; }
        internal IEnumerable<MenuItem> Ordered { get { return Items.OrderBy(i => i.Order); } }
        public override string ToString() { return "menu: " + Title + ": " + string.Join(", ", Ordered.Select((i, n) => $"{n}: {i.Title}")); }

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem { ItemId = itemId, Order = order, Title = title, MenuInfo = Info };
            Items.Add(item);
            return item;
        }
    }

    internal class MenuItem : IMenuItem
    {
        public int ItemId { get; set; }
        public IContextMenuContextMenuInfo MenuInfo { get; set; }
        internal int Order;
        internal string Title;
    }
}

namespace Android.Views.Animations
{
    public abstract class Animation
    {
        public long Duration { get; set; }
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;

        /// <summary>Raises AnimationEnd on the UI thread once Duration has passed.</summary>
        internal void Start()
        {
            Task.Delay((int)Duration).ContinueWith(t => Device.Post(() => AnimationEnd?.Invoke(this, new AnimationEndEventArgs())));
        }

        public class AnimationEndEventArgs : EventArgs { }
    }

    public class AlphaAnimation : Animation
    {
        /// <summary>
        /// fromAlpha and toAlpha are dropped, so neither the view nor its Alpha changes; on
        /// Android, the view is drawn fading between the two over Duration.
        /// </summary>
        public AlphaAnimation(float fromAlpha, float toAlpha) { }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { Next = 5, Done = 6 }

    /// <summary>There is no keyboard to hide.</summary>
    public class InputMethodManager
    {
        /// <summary>
        /// Always true with nothing done; Android's call returns false when the token is not that
        /// of the window whose view is served, which includes a null token.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, int flags) { return true; }
    }
}

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs { }

    public interface ISpanned : Java.Lang.ICharSequence { }

    public static class Html
    {
        /// <summary>
        /// Only tags are stripped: entities such as &amp;amp; stay as written and &lt;br&gt; or
        /// &lt;p&gt; add no line break, where Android's FromHtml decodes the entities and breaks
        /// the lines.
        /// </summary>
        public static ISpanned FromHtml(string source) { return new Spanned(Regex.Replace(source, "<[^>]+>", "")); }

        class Spanned : ISpanned
        {
            string text;
            public Spanned(string text) { this.text = text; }
            public override string ToString() { return text; }
        }
    }
}

namespace Android.Support.V4.View
{
    /// <summary>Its pages are built when the activity is first shown; only the current one is visible.</summary>
    public class ViewPager : Android.Views.ViewGroup
    {
        internal List<Android.Views.View> pages = new List<Android.Views.View>();
        List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();
        public ViewPager(Context context) : base(context) { }
        public Android.Support.V4.App.FragmentPagerAdapter Adapter { get; set; }
        public int CurrentItem { get; private set; }

        public void AddOnPageChangeListener(IOnPageChangeListener listener) { listeners.Add(listener); }

        internal void BuildPages(Android.App.Activity activity)
        {
            for (int i = 0; Adapter != null && i < Adapter.Count; i++)
                pages.Add(Adapter.GetItem(i).OnCreateView(new Android.Views.LayoutInflater(activity), this, null));
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (item == CurrentItem) return;
            CurrentItem = item;
            // As Android's pager does, the new page takes focus at once, before the listeners run.
            var focus = Device.Visible(this).FirstOrDefault(v => v is EditText || v is ListView);
            if (focus != null) focus.RequestFocus();
            listeners.ForEach(l => l.OnPageSelected(item));
        }

        public interface IOnPageChangeListener
        {
            void OnPageSelected(int position);
        }

        public class SimpleOnPageChangeListener : IOnPageChangeListener
        {
            public virtual void OnPageSelected(int position) { }
        }
    }
}
