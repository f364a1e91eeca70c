/*
 * Wraps a FancyGridView of BrickData cells, built from the cellPrefab template, with properties
 * that change padding or spacing and relayout at once. Selection, click and animation callbacks
 * and the filter flag are stored in the shared Context. ScrollTo and JumpTo first update the
 * selected index, then move the view using an alignment mapped from a named type to a fraction.
 */
using System;
using UnityEngine;
using UnityEngine.UI.Extensions;
using WOK.Data;

namespace WOK.UI
{
	public class UIGrid : FancyGridView<BrickData, Context>
	{
		[SerializeField] UICell cellPrefab = default;

		protected override void SetupCellTemplate()
		{
			Setup<CellGroup>(cellPrefab);
		}

		class CellGroup : DefaultCellGroup { }

		#region Public Properties
		public float PaddingTop
		{
			get
			{
				return paddingHead;
			}
			set
			{
				paddingHead = value;
				Relayout();
			}
		}

		public float PaddingBottom
		{
			get
			{
				return paddingTail;
			}
			set
			{
				paddingTail = value;
				Relayout();
			}
		}

		public float SpacingY
		{
			get
			{
				return spacing;
			}
			set
			{
				spacing = value;
				Relayout();
			}
		}

		public float SpacingX
		{
			get
			{
				return startAxisSpacing;
			}
			set
			{
				startAxisSpacing = value;
				Relayout();
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns early when the index is already selected, so Refresh runs only on an actual
		/// change.
		/// </summary>
		public void UpdateSelection(int index)
		{
			if (Context.SelectedIndex == index)
			{
				return;
			}

			Context.SelectedIndex = index;
			Refresh();
		}

		public void OnCellClicked(Action<int, string, string> callback)
		{
			Context.OnCellClicked = callback;
		}

		public void OnCellAnimationCompleted(Action<int, string> callback)
		{
			Context.OnCellAnimationCompleted = callback;
		}

		public void SetFilter(bool isFilterApplied)
		{
			Context.IsFilterApplied = isFilterApplied;
		}

		public void ScrollTo(int index, float duration, UnityEngine.UI.Extensions.EasingCore.Ease easing, Alignment.AlignmentType alignment = Alignment.AlignmentType.Middle)
		{
			UpdateSelection(index);
			ScrollTo(index, duration, easing, GetAlignment(alignment));
		}

		public void JumpTo(int index, Alignment.AlignmentType alignment = Alignment.AlignmentType.Middle)
		{
			UpdateSelection(index);
			JumpTo(index, GetAlignment(alignment));
		}
		#endregion

		/// <summary>
		/// Maps Upper to 0, Middle to 0.5 and Lower to 1; any other value falls back to Middle,
		/// giving 0.5.
		/// </summary>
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
					return GetAlignment(Alignment.AlignmentType.Middle);
			}
		}
	}
}
