/*
 * Two grid-view context objects that carry the selected cell index, which starts at -1, and the
 * callbacks cells raise for viewing on the wall, reporting, the three reactions and a visibility
 * toggle. The only difference between them is the wall callback, which takes three strings in the
 * business variant and one string in the other.
 */
using System;
using UnityEngine.UI.Extensions;

namespace WOK.Data
{
    public class BrickDetailsContext : FancyGridViewContext
    {
        public int SelectedIndex = -1;
        public Action<string> OnViewOnWallClicked;
        public Action<string> OnReportClicked;
        public Action<string> OnLikeClicked;
        public Action<string> OnCheerClicked;
        public Action<string> OnLoveClicked;
        public Action<string, bool> OnVisibilityToggleChanged;
    }

    public class BusinessBrickDetailsContext : FancyGridViewContext
    {
        public int SelectedIndex = -1;
        public Action<string, string, string> OnViewOnWallClicked;
        public Action<string> OnReportClicked;
        public Action<string> OnLikeClicked;
        public Action<string> OnCheerClicked;
        public Action<string> OnLoveClicked;
        public Action<string, bool> OnVisibilityToggleChanged;
    }
}
