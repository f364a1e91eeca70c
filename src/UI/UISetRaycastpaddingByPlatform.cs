using System;
using UnityEngine;
using UnityEngine.UI;

namespace WOK.UI
{
    /// <summary>
    /// Applies the Mobile padding on Android and iOS, else the Standalone padding, to the image's
    /// raycast area on Awake.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class UISetRaycastPaddingByPlatform : MonoBehaviour
    {
        public Padding Mobile;

		public Padding Standalone;

		private void Awake()
		{
			SetRaycastPadding();
		}

		private void SetRaycastPadding()
		{
			GetComponent<Graphic>().raycastPadding = Constant.CurrentPlatform == 2 ? Standalone.RaycastPadding : Mobile.RaycastPadding;
		}
    }


    [Serializable]
    public class Padding
    {
        public int Left;

		public int Bottom;

		public int Right;

		public int Top;
        
		/// <summary>
		/// Ordered left, bottom, right, top to match Graphic.raycastPadding.
		/// </summary>
		public Vector4 RaycastPadding { get { return new Vector4(Left, Bottom, Right, Top); } }
    }
}
