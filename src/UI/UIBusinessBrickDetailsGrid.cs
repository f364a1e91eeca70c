/*
 * Drives a scrolling grid of business brick detail cells, built from BrickData items and a shared
 * BusinessBrickDetailsContext. Its layout, selection and scrolling work as in the plain brick
 * grid. The setters rewrite base padding, spacing and cell size fields and then call Relayout.
 * Selection is kept in the context and refreshed on change. The view-on-wall callback here takes
 * three strings rather than one.
 */
using System;
using UnityEngine;
using UnityEngine.UI.Extensions;
using WOK.Data;

namespace WOK.UI
{
    public class UIBusinessBrickDetailsGrid : FancyGridView<BrickData, BusinessBrickDetailsContext>
    {
        /// <summary>
        /// Cell template set in the inspector and handed to Setup when the base grid builds its
        /// cells.
        /// </summary>
        [SerializeField] private UIBusinessBrickDetailsCell cellPrefab;

        protected override void SetupCellTemplate()
        {
            // CellGroup supplies the group type the base grid uses to hold cells.
            Setup<CellGroup>(cellPrefab);
        }

        // 顶部垂直方向的长度
        public float PaddingTop
        {
            get => paddingHead;
            set
            {
                paddingHead = value;
                // Relayout after each assignment so the new head padding takes effect immediately.
                Relayout();
            }
        }

        // 底部垂直方向的长度
        public float PaddingBottom
        {
            get => paddingTail;
            set
            {
                paddingTail = value;
                Relayout();
            }
        }

        // Y轴的间距
        public float SpacingY
        {
            get => spacing;
            set
            {
                spacing = value;
                Relayout();
            }
        }

        // X轴的间距
        public float SpacingX
        {
            get => startAxisSpacing;
            set
            {
                startAxisSpacing = value;
                Relayout();
            }
        }


        // 单个Cell的大小
        public Vector2 SetFullScreenCellSize
        {
            get => cellSize;
            set
            {
                cellSize = value;
                Relayout();
            }
        }

        /// <summary>
        /// Reflects the context's SelectedIndex, which only UpdateSelection changes here.
        /// </summary>
        public int CurrentIndex => Context.SelectedIndex;

        public void UpdateSelection(int index)
        {
            // An unchanged index returns early, which saves a Refresh of all visible cells.
            if (Context.SelectedIndex == index) return;

            Context.SelectedIndex = index;
            // Refresh makes the visible cells re-read SelectedIndex so the highlight moves.
            Refresh();
        }

        /// <summary>
        /// Takes three string arguments, unlike the other callbacks. Assigning replaces any earlier
        /// callback on the context.
        /// </summary>
        public void OnViewOnWallClicked(Action<string, string, string> callback) => Context.OnViewOnWallClicked = callback;
        public void OnReportClicked(Action<string> callback) => Context.OnReportClicked = callback;
        public void OnLikeClicked(Action<string> callback) => Context.OnLikeClicked = callback;
        public void OnCheerClicked(Action<string> callback) => Context.OnCheerClicked = callback;
        public void OnLoveClicked(Action<string> callback) => Context.OnLoveClicked = callback;
        public void OnVisibilityToggleChanged(Action<string, bool> callback) => Context.OnVisibilityToggleChanged = callback;

        public void ScrollTo(int index, float duration, UnityEngine.UI.Extensions.EasingCore.Ease easing, Alignment.AlignmentType alignment = Alignment.AlignmentType.Middle)
        {
            // Updating the selection before scrolling keeps the highlight in step with the target
            // cell.
            UpdateSelection(index);
            // Passing a float alignment resolves to the base ScrollTo overload, not recursion into
            // this one.
            ScrollTo(index, duration, easing, GetAlignment(alignment));
        }

        public void JumpTo(int index, Alignment.AlignmentType alignment = Alignment.AlignmentType.Middle)
        {
            UpdateSelection(index);
            // The float alignment binds this call to the base JumpTo, which positions the view
            // instantly.
            JumpTo(index, GetAlignment(alignment));
        }

        public void NextTo()
        {
            // Next index is the current one plus one, so 5 becomes 6, and it is centred. No range
            // check happens here.
            var index = Context.SelectedIndex + 1;
            JumpTo(index, Alignment.AlignmentType.Middle);
        }

        public void PreviousTo()
        {
            // Previous index is the current one minus one, so 5 becomes 4, and it is centred.
            var index = Context.SelectedIndex - 1;
            JumpTo(index, Alignment.AlignmentType.Middle);
        }

        // 根据对齐类型支持滚动到当前可滑动范围最上方，最中间，最下方
        private float GetAlignment(Alignment.AlignmentType alignment)
        {
            switch (alignment)
            {
                case Alignment.AlignmentType.Upper:
                    return 0;
                case Alignment.AlignmentType.Middle:
                    return 0.5f;
                case Alignment.AlignmentType.Lower:
                    return 1;
                default:
                    // Unnamed enum values, such as a cast integer, fall back to the middle
                    // alignment of 0.5.
                    return GetAlignment(Alignment.AlignmentType.Middle);
            }
        }


        /// <summary>
        /// An empty subclass whose only role is giving Setup a concrete group type.
        /// </summary>
        private class CellGroup : DefaultCellGroup { }
    }

}
