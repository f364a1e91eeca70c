/*
 * Drives a scrolling grid of brick detail cells, built from BrickData items and a shared
 * BrickDetailsContext. The layout setters write the base grid's padding, spacing and cell size
 * fields, then call Relayout each time so the change shows at once. The selected index lives in
 * the context. UpdateSelection stores it and calls Refresh, and the scroll and jump methods update
 * the selection before moving the view. Button callbacks are stored on the context, one per event
 * kind.
 */
using System;
using UnityEngine;
using UnityEngine.UI.Extensions;
using WOK.Data;

namespace WOK.UI
{
    public class UIBrickDetailsGrid : FancyGridView<BrickData, BrickDetailsContext>
    {
        /// <summary>
        /// Cell template set in the inspector and passed to Setup when the base grid builds its
        /// cells.
        /// </summary>
        [SerializeField] private UIBrickDetailsCell cellPrefab;

        protected override void SetupCellTemplate()
        {
            // CellGroup gives the base grid the concrete group type that holds the cells.
            Setup<CellGroup>(cellPrefab);
        }

        // 顶部垂直方向的长度
        public float PaddingTop
        {
            get => paddingHead;
            set
            {
                paddingHead = value;
                // Relayout runs after each write so the new padding applies without waiting for
                // another layout pass.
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
        /// Reads straight from the context, so it reflects whatever UpdateSelection last stored.
        /// </summary>
        public int CurrentIndex => Context.SelectedIndex;

        public void UpdateSelection(int index)
        {
            // Skipping an unchanged index avoids a needless Refresh of every visible cell.
            if (Context.SelectedIndex == index) return;

            Context.SelectedIndex = index;
            // Refresh redraws the visible cells so they pick up the new SelectedIndex from the
            // context.
            Refresh();
        }

        /// <summary>
        /// Each setter overwrites its context field, so only the latest callback for each event
        /// stays registered.
        /// </summary>
        public void OnViewOnWallClicked(Action<string> callback) => Context.OnViewOnWallClicked = callback;
        public void OnReportClicked(Action<string> callback) => Context.OnReportClicked = callback;
        public void OnLikeClicked(Action<string> callback) => Context.OnLikeClicked = callback;
        public void OnCheerClicked(Action<string> callback) => Context.OnCheerClicked = callback;
        public void OnLoveClicked(Action<string> callback) => Context.OnLoveClicked = callback;
        public void OnVisibilityToggleChanged(Action<string, bool> callback) => Context.OnVisibilityToggleChanged = callback;

        public void ScrollTo(int index, float duration, UnityEngine.UI.Extensions.EasingCore.Ease easing, Alignment.AlignmentType alignment = Alignment.AlignmentType.Middle)
        {
            // The selection changes first, so the highlighted cell is already current while the
            // view animates.
            UpdateSelection(index);
            // The float alignment argument makes this call bind to the base overload rather than
            // back to this method.
            ScrollTo(index, duration, easing, GetAlignment(alignment));
        }

        public void JumpTo(int index, Alignment.AlignmentType alignment = Alignment.AlignmentType.Middle)
        {
            UpdateSelection(index);
            // As with ScrollTo, the float alignment selects the base JumpTo, which moves the view
            // without animation.
            JumpTo(index, GetAlignment(alignment));
        }

        public void NextTo()
        {
            // Steps one past the current selection, so 3 becomes 4, and centres it. The index goes
            // on to JumpTo unchanged.
            var index = Context.SelectedIndex + 1;
            JumpTo(index, Alignment.AlignmentType.Middle);
        }

        public void PreviousTo()
        {
            // Mirrors NextTo, so 3 becomes 2, and the result is also centred.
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
                    // Any value outside the three named members, such as a cast integer, falls
                    // back to the middle value 0.5.
                    return GetAlignment(Alignment.AlignmentType.Middle);
            }
        }

        /// <summary>
        /// An empty subclass that only supplies Setup with a concrete group type.
        /// </summary>
        private class CellGroup : DefaultCellGroup { }
    }
}
