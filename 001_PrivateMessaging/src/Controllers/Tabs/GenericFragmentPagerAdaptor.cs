/*
 * Builds swipeable tab pages for an action-bar layout. GenericFragmentPagerAdaptor holds fragments
 * in the order they were added, and each GenericViewPagerFragment draws its view through a
 * supplied delegate. Tabs and pager stay in step both ways: selecting a tab moves the pager and
 * reports Messages or Contacts to a shared callback, and swiping the pager selects the matching
 * tab. Tab positions therefore have to match the order in which fragments were added.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using PrivateMessaging.Models;
using PrivateMessaging.Models.Enums;
using System;
using System.Collections.Generic;
using Fragment = Android.Support.V4.App.Fragment;
using FragmentManager = Android.Support.V4.App.FragmentManager;

namespace PrivateMessaging.Controllers.Tabs
{
    public class GenericFragmentPagerAdaptor : FragmentPagerAdapter
    {
        /// <summary>
        /// A fragment's position in this list is its page index, and since nothing is ever removed,
        /// Count only grows.
        /// </summary>
        private List<Fragment> _fragmentList = new List<Fragment>();

        public GenericFragmentPagerAdaptor(FragmentManager fm)
            : base(fm)
        {
        }

        public override int Count
        {
            get { return _fragmentList.Count; }
        }

        /// <summary>
        /// A position outside the list throws from the list indexer.
        /// </summary>
        public override Fragment GetItem(int position)
        {
            return _fragmentList[position];
        }

        public void AddFragment(GenericViewPagerFragment fragment)
        {
            _fragmentList.Add(fragment);
        }

        public void AddFragmentView(Func<LayoutInflater, ViewGroup, Bundle, View> view)
        {
            _fragmentList.Add(new GenericViewPagerFragment(view));
        }
    }

    public class ViewPageListenerForActionBar : ViewPager.SimpleOnPageChangeListener
    {
        private ActionBar _bar;
        public ViewPageListenerForActionBar(ActionBar bar)
        {
            _bar = bar;
        }


        /// <summary>
        /// Swiping to page n selects action-bar tab n, so tabs and pages must share the same order.
        /// </summary>
        public override void OnPageSelected(int position)
        {
            _bar.SetSelectedNavigationItem(position);
        }
    }

    public static class ViewPagerExtensions
    {

        public static ActionBar.Tab GetViewPageTab(this ViewPager viewPager, ActionBar actionBar, String name)
        {
            ActionBar.Tab tab = actionBar.NewTab();
            tab.SetText(name);

            // must set event handler before adding tab
            tab.TabSelected += delegate (object sender, ActionBar.TabEventArgs e)
            {
                // Selecting a tab, whether by a tap or through OnPageSelected, scrolls the pager
                // to the same index with animation.
                viewPager.SetCurrentItem(actionBar.SelectedNavigationIndex, true);

                if (SharedContentModel.selectedTabCallback != null)
                {
                    // Only indexes 0 and 1 are mapped, so a third tab would move the pager but
                    // invoke no callback.
                    if (actionBar.SelectedNavigationIndex == 0)
                        SharedContentModel.selectedTabCallback(ESelectedTab.Messages);
                    else if (actionBar.SelectedNavigationIndex == 1)
                        SharedContentModel.selectedTabCallback(ESelectedTab.Contacts);
                }
            };

            return tab;
        }
    }

    public class GenericViewPagerFragment : Fragment
    {
        private Func<LayoutInflater, ViewGroup, Bundle, View> _view;

        public GenericViewPagerFragment(Func<LayoutInflater, ViewGroup, Bundle, View> view)
        {
            _view = view;
        }

        /// <summary>
        /// The delegate receives the same inflater, container and saved state, and its return value
        /// becomes the fragment's view.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return _view(inflater, container, savedInstanceState);
        }
    }
}
