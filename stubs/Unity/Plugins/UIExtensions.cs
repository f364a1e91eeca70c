// Stand-in for Unity UI Extensions (UnityEngine.UI.Extensions), written from the app's calls; not the vendor's code.
// HorizontalScrollSnap and the FancyScrollView grid (FancyGridView, FancyGridViewCell, FancyGridViewContext,
// DefaultCellGroup, Scroller, EasingCore.Ease). The grid gives every item a cell (no recycling of off-screen cells).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions.EasingCore
{
    public enum Ease
    {
        Linear, InBack, InBounce, InCirc, InCubic, InElastic, InExpo, InQuad, InQuart, InQuint, InSine,
        OutBack, OutBounce, OutCirc, OutCubic, OutElastic, OutExpo, OutQuad, OutQuart, OutQuint, OutSine,
        InOutBack, InOutBounce, InOutCirc, InOutCubic, InOutElastic, InOutExpo, InOutQuad, InOutQuart, InOutQuint, InOutSine
    }
}

namespace UnityEngine.UI.Extensions
{
    public enum ScrollDirection { Vertical, Horizontal }

    /// <summary>Snaps between the pages (the children of its ScrollRect's content, or its own children).</summary>
    public class HorizontalScrollSnap : MonoBehaviour
    {
        [Serializable] public class SelectionPageChangedEvent : UnityEvent<int> { }
        public int StartingScreen;
        public SelectionPageChangedEvent OnSelectionPageChangedEvent = new();
        int page = -1;

        public int CurrentPage => page < 0 ? StartingScreen : page;
        Transform Screens { get { var sr = GetComponent<ScrollRect>(); return sr != null && sr.content != null ? sr.content : transform; } }

        void Start() { if (page < 0) GoToScreen(StartingScreen); }
        public void NextScreen() { if (CurrentPage < Screens.childCount - 1) GoToScreen(CurrentPage + 1); }

        public void GoToScreen(int screenIndex, bool pagination = false)
        {
            var screens = Screens;
            if (screenIndex < 0 || screenIndex >= screens.childCount) return;
            bool changed = screenIndex != CurrentPage;
            page = screenIndex;
            if (screens != transform && screens is RectTransform content)
            {
                float width = transform is RectTransform rt ? rt.rect.width : Screen.width;
                // The content jumps straight to the page, one viewport width per page to the left,
                // whereas the library's HorizontalScrollSnap glides it there over several frames.
                content.anchoredPosition = new Vector2(-page * width, content.anchoredPosition.y);
            }
            if (changed) OnSelectionPageChangedEvent.Invoke(page);
        }
    }

    /// <summary>The grid's scroll position, in rows, with its scrollbar (0 at the start, 1 at the end).</summary>
    public class Scroller : MonoBehaviour
    {
        [SerializeField] RectTransform viewport;
        // Every grid of the app scrolls sideways (their views listen to a horizontal scrollbar).
        [SerializeField] ScrollDirection scrollDirection = ScrollDirection.Horizontal;
        [SerializeField] Scrollbar scrollbar;
        float position, maxPosition, animFrom, animTo, animTime, animDuration;
        EasingCore.Ease animEase;
        bool animating, syncing, linked;
        Action<float> onValueChanged;

        /// <summary>The scrollbar set in the scene; one is made under the scroller if none was.</summary>
        public Scrollbar Scrollbar
        {
            get
            {
                if (scrollbar == null)
                {
                    var go = new GameObject("Scrollbar", typeof(RectTransform));
                    go.transform.SetParent(transform, false);
                    scrollbar = go.AddComponent<Scrollbar>();
                    linked = false;
                }
                if (!linked) { linked = true; scrollbar.onValueChanged.AddListener(OnScrollbarChanged); }
                return scrollbar;
            }
        }
        public float ViewportSize
        {
            get
            {
                var rt = viewport != null ? viewport : transform as RectTransform;
                var size = rt != null ? rt.rect.size : new Vector2(Screen.width, Screen.height);
                return scrollDirection == ScrollDirection.Horizontal ? size.x : size.y;
            }
        }

        internal ScrollDirection ScrollDirection => scrollDirection;
        internal float Position => position;
        internal void OnValueChanged(Action<float> callback) => onValueChanged += callback;
        internal void SetMaxPosition(float max) { maxPosition = Mathf.Max(0f, max); position = Mathf.Clamp(position, 0f, maxPosition); }
        internal void JumpTo(float to) { animating = false; MoveTo(to); }
        internal void ScrollTo(float to, float duration, EasingCore.Ease ease)
        {
            if (duration <= 0f) { JumpTo(to); return; }
            animFrom = position; animTo = to; animTime = 0f; animDuration = duration; animEase = ease; animating = true;
        }

        /// <summary>
        /// There is no dragging, inertia, elasticity or snapping, so the position changes only
        /// through JumpTo, ScrollTo and the scrollbar; FancyScrollView's Scroller also follows
        /// drags and keeps coasting with inertia after one.
        /// </summary>
        void Update()
        {
            if (!animating) return;
            animTime += Time.deltaTime;
            float f = Mathf.Clamp01(animTime / animDuration);
            if (f >= 1f) animating = false;
            var ease = Enum.TryParse(animEase.ToString(), out DG.Tweening.Ease e) ? e : DG.Tweening.Ease.Linear;
            MoveTo(Mathf.LerpUnclamped(animFrom, animTo, DG.Tweening.EaseCurve.Evaluate(ease, f)));
        }

        void MoveTo(float to)
        {
            position = Mathf.Clamp(to, 0f, maxPosition);
            onValueChanged?.Invoke(position);
            syncing = true;
            try { Scrollbar.value = maxPosition > 0f ? position / maxPosition : 0f; }
            finally { syncing = false; }
        }

        // The scrollbar moved by the app (or a drag) moves the grid.
        void OnScrollbarChanged(float value)
        {
            if (syncing) return;
            animating = false;
            position = Mathf.Clamp01(value) * maxPosition;
            onValueChanged?.Invoke(position);
        }
    }

    /// <summary>Shared by a grid and its cells; the app's contexts add their callbacks to it.</summary>
    public class FancyGridViewContext
    {
        internal ScrollDirection ScrollDirection;
        internal Vector2 CellSize;
        internal float StartAxisSpacing, ViewportSize;
        internal int StartAxisCellCount = 1;
    }

    public abstract class FancyGridViewCell<TItemData, TContext> : MonoBehaviour where TContext : FancyGridViewContext, new()
    {
        public int Index { get; set; } = -1;
        public bool IsVisible => gameObject.activeSelf;
        protected TContext Context { get; private set; }

        public virtual void SetContext(TContext context) => Context = context;
        public virtual void Initialize() { }
        public virtual void SetVisible(bool visible) => gameObject.SetActive(visible);
        public abstract void UpdateContent(TItemData itemData);

        /// <summary>Places the cell: localPosition is its leading edge along the scroll from the viewport's start,
        /// normalizedPosition its centre in the viewport (0..1 while visible); the column sets the other axis.</summary>
        protected virtual void UpdatePosition(float normalizedPosition, float localPosition)
        {
            var c = Context;
            int columns = Math.Max(1, c.StartAxisCellCount);
            bool horizontal = c.ScrollDirection == ScrollDirection.Horizontal;
            float along = localPosition + (horizontal ? c.CellSize.x : c.CellSize.y) / 2f - c.ViewportSize / 2f;
            float across = (Index % columns - (columns - 1) / 2f) * ((horizontal ? c.CellSize.y : c.CellSize.x) + c.StartAxisSpacing);
            transform.localPosition = horizontal ? new Vector3(along, -across, 0f) : new Vector3(across, -along, 0f);
        }
        internal void Place(float normalizedPosition, float localPosition) => UpdatePosition(normalizedPosition, localPosition);
    }

    /// <summary>Rows of cells (columns when it scrolls sideways) along the scroller, each made from the cell template.</summary>
    [RequireComponent(typeof(Scroller))]
    public abstract class FancyGridView<TItemData, TContext> : MonoBehaviour where TContext : FancyGridViewContext, new()
    {
        [SerializeField] protected float paddingHead, paddingTail, spacing;
        [SerializeField] protected float startAxisSpacing;
        [SerializeField] protected int startAxisCellCount = 4;
        [SerializeField] protected Vector2 cellSize = new(100f, 100f);
        [SerializeField] protected Transform cellContainer;

        protected abstract class DefaultCellGroup : MonoBehaviour { }

        readonly List<FancyGridViewCell<TItemData, TContext>> cells = new();
        readonly List<DefaultCellGroup> groups = new();
        FancyGridViewCell<TItemData, TContext> template;
        Type groupType;
        Scroller scroller;
        bool initialized;

        protected TContext Context { get; } = new TContext();
        protected IList<TItemData> ItemsSource { get; set; } = new List<TItemData>();
        public int DataCount => ItemsSource.Count;
        protected Scroller Scroller => scroller != null ? scroller : scroller = GetComponent<Scroller>() ?? gameObject.AddComponent<Scroller>();

        protected abstract void SetupCellTemplate();

        /// <summary>The template is kept as a prefab: hidden, and copied for each item.</summary>
        protected void Setup<TGroup>(FancyGridViewCell<TItemData, TContext> cellTemplate) where TGroup : DefaultCellGroup
        {
            template = cellTemplate;
            groupType = typeof(TGroup);
            if (template != null) template.gameObject.SetActive(false);
        }

        void Initialize()
        {
            if (initialized) return;
            initialized = true;
            SetupCellTemplate();
            Scroller.OnValueChanged(_ => Relayout());
        }

        public virtual void UpdateContents(IList<TItemData> items)
        {
            Initialize();
            ItemsSource = items ?? new List<TItemData>();
            int columns = Math.Max(1, startAxisCellCount);
            while (cells.Count < ItemsSource.Count) cells.Add(CreateCell(cells.Count, columns));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].Index = i;
                if (cells[i].IsVisible != i < ItemsSource.Count) cells[i].SetVisible(i < ItemsSource.Count);
            }
            for (int g = 0; g < groups.Count; g++) groups[g].gameObject.SetActive(g * columns < ItemsSource.Count);
            Refresh();
            Relayout();
        }

        FancyGridViewCell<TItemData, TContext> CreateCell(int index, int columns)
        {
            if (template == null) throw new InvalidOperationException(GetType().Name + ": the cell template is not set (Setup was given null).");
            int g = index / columns;
            while (groups.Count <= g)
            {
                var go = new GameObject("CellGroup", typeof(RectTransform));
                go.transform.SetParent(cellContainer != null ? cellContainer : transform, false);
                groups.Add((DefaultCellGroup)go.AddComponent(groupType));
            }
            var cell = Instantiate(template, groups[g].transform);
            cell.gameObject.SetActive(true);
            cell.SetContext(Context);
            cell.Initialize();
            return cell;
        }

        /// <summary>Shows each visible cell's item again (after the context changed).</summary>
        protected void Refresh()
        {
            Initialize();
            foreach (var cell in cells)
                if (cell != null && cell.Index >= 0 && cell.Index < ItemsSource.Count && cell.IsVisible) cell.UpdateContent(ItemsSource[cell.Index]);
        }

        /// <summary>Places the cells again from the layout fields and the scroll position.</summary>
        protected void Relayout()
        {
            Initialize();
            int columns = Math.Max(1, startAxisCellCount);
            var s = Scroller;
            Context.ScrollDirection = s.ScrollDirection; Context.CellSize = cellSize; Context.StartAxisSpacing = startAxisSpacing;
            Context.StartAxisCellCount = columns; Context.ViewportSize = s.ViewportSize;
            float cell = AxisCellSize, stride = cell + spacing, view = s.ViewportSize;
            int rows = (ItemsSource.Count + columns - 1) / columns;
            float content = paddingHead + rows * cell + Math.Max(rows - 1, 0) * spacing + paddingTail;
            s.SetMaxPosition(stride > 0f ? (content - view) / stride : 0f);
            float scrolled = s.Position * stride;
            foreach (var c in cells)
            {
                if (c == null || !c.IsVisible || c.Index < 0) continue;
                float local = paddingHead + c.Index / columns * stride - scrolled;
                c.Place(view > 0f ? (local + cell / 2f) / view : 0f, local);
            }
        }

        float AxisCellSize => Scroller.ScrollDirection == ScrollDirection.Horizontal ? cellSize.x : cellSize.y;

        // The scroll position that puts the item's row at the alignment (0 start, 0.5 middle, 1 end) of the viewport.
        float PositionOf(int index, float alignment)
        {
            if (index < 0 || index >= ItemsSource.Count) throw new ArgumentOutOfRangeException(nameof(index));
            Relayout();
            float cell = AxisCellSize, stride = cell + spacing;
            float px = paddingHead + index / Math.Max(1, startAxisCellCount) * stride - alignment * (Scroller.ViewportSize - cell);
            return stride > 0f ? px / stride : 0f;
        }

        public void JumpTo(int index, float alignment = 0.5f) => Scroller.JumpTo(PositionOf(index, alignment));
        public void ScrollTo(int index, float duration, EasingCore.Ease easing, float alignment = 0.5f) =>
            Scroller.ScrollTo(PositionOf(index, alignment), duration, easing);
    }
}
