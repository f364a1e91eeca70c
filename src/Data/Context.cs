/*
 * Grid-view context holding a filter flag, the selected index (starting at -1), and the callbacks
 * for cell clicks and finished cell animations.
 */
using System;
using UnityEngine.UI.Extensions;

namespace WOK.Data
{
    public class Context : FancyGridViewContext
    {
        public bool IsFilterApplied;
        public int SelectedIndex = -1;
        public Action<int, string, string> OnCellClicked;
        public Action<int, string> OnCellAnimationCompleted;
    }
}
