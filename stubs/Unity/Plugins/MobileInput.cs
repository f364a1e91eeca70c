// Stand-in for the UMI (Unity Mobile Input) plug-in: there is no on-screen keyboard; the console or tests may raise
// its keyboard event. Not the vendor's code.
using System;

namespace UMI
{
    public static class MobileInput
    {
        /// <summary>(isShow, keyboard height in pixels).</summary>
        public static event Action<bool, int> OnKeyboardAction;
        /// <summary>Console/test hook: the keyboard shows or hides.</summary>
        public static void RaiseKeyboardAction(bool isShow, int height) => OnKeyboardAction?.Invoke(isShow, height);
    }
}
