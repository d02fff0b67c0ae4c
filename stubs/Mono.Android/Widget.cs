// Stand-in for the phone's Android API: Android.Widget, with only what the app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public class TextView : View
    {
        string text = "", error;
        bool errorSet;
        public TextView(Context context) : base(context) { }
        public string Error { get { return error; } set { error = value; errorSet = true; } }
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        public string Text
        {
            get { return text; }
            set { text = value ?? ""; TextChanged?.Invoke(this, new TextChangedEventArgs()); }
        }

        public void SetText(int resid) { Text = context.GetString(resid); }

        /// <summary>Text typed by the user clears the error, unless the app sets one while handling it.</summary>
        internal void Type(string typed)
        {
            errorSet = false;
            Text = typed;
            if (!errorSet) error = null;
        }
        /// <summary>
        /// The color is ignored; Android redraws the text in it.
        /// </summary>
        public void SetTextColor(Color color) { }

        internal void RaiseEditorAction(ImeAction action) { EditorAction?.Invoke(this, new EditorActionEventArgs(action)); }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(ImeAction actionId) { ActionId = actionId; }
            public ImeAction ActionId { get; private set; }
            public bool Handled { get; set; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public int ImageResource { get; private set; }
        public void SetImageResource(int resId) { ImageResource = resId; }
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context) : base(context) { }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position) { Position = position; }
            public int Position { get; private set; }
        }

        public class AdapterContextMenuInfo : IContextMenuContextMenuInfo
        {
            public AdapterContextMenuInfo(int position) { Position = position; }
            public int Position { get; private set; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }
        public BaseAdapter Adapter { get; set; }
        public event EventHandler<ItemClickEventArgs> ItemClick;

        internal void PerformItemClick(int position)
        {
            RequestFocus();
            ItemClick?.Invoke(this, new ItemClickEventArgs(position));
        }
    }

    public abstract class BaseAdapter
    {
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class Filter
    {
        Action<string> apply;
        internal Filter(Action<string> apply) { this.apply = apply; }
        public void InvokeFilter(string constraint) { apply(constraint); }
    }

    /// <summary>Rows of plain text; its filter keeps the items where the item or one of its words starts with the text, in any case.</summary>
    public class ArrayAdapter<T> : BaseAdapter<T>
    {
        Context context;
        IList<T> all;
        List<T> shown;

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
        {
            this.context = context;
            all = objects;
            shown = objects.ToList();
            // The filter runs at once on the calling thread and just swaps the rows; Android's
            // ArrayAdapter filters on a background thread, then publishes the result on the UI
            // thread and calls notifyDataSetChanged.
            Filter = new Filter(text => shown = all.Where(item => string.IsNullOrEmpty(text)
                || item.ToString().Split(' ').Prepend(item.ToString()).Any(w => w.StartsWith(text, StringComparison.OrdinalIgnoreCase))).ToList());
        }

        public Filter Filter { get; private set; }
        public override int Count { get { return shown.Count; } }
        public override T this[int position] { get { return shown[position]; } }
        public T GetItem(int position) { return shown[position]; }
        public override long GetItemId(int position) { return position; }
        /// <summary>
        /// textViewResourceId is never read: each row is a new TextView holding the item's
        /// ToString, where Android inflates that layout and can reuse convertView.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent) { return new TextView(context) { Text = shown[position].ToString() }; }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast
    {
        string text;
        Context context;
        public static Toast MakeText(Context context, string text, ToastLength duration) { return new Toast { text = text, context = context }; }

        public void Show()
        {
            // The duration is not used, and a toast whose context belongs to an earlier generation
            // (before the last Start or reboot) prints nothing.
            if (context.generation == Device.Generation) Device.Print("toast: " + text);
        }
    }
}
