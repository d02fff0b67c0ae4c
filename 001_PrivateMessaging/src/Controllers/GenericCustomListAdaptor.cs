/*
 * Shows a List<T> in an Android list view. The indexer and Count read the caller's own list, not a
 * copy. Every row comes from the caller's function, which gets the item and the activity.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;

namespace PrivateMessaging.Controllers
{
    /// <summary>
    /// Shows a list through a function that builds each row's view with the activity's inflater.
    /// </summary>
    public class GenericCustomListAdaptor<T> : BaseAdapter<T>
    {
        Activity context;
        List<T> items;
        Func<T, Activity, View> getView;

        public GenericCustomListAdaptor(Activity context, List<T> items, Func<T, Activity, View> getView)
        {
            this.context = context;
            this.items = items;
            this.getView = getView;
        }

        public override T this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override long GetItemId(int position)
        {
            // The id is the position, so a row's id changes when items are inserted or removed
            // ahead of it.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // convertView is never passed on, so no row view is reused and the function builds a
            // new view on every call.
            return getView(items[position], context);
        }
    }
}
