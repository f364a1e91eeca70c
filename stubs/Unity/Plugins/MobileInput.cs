// Stand-in for the UMI (Unity Mobile Input) plug-in: there is no on-screen keyboard. Not the vendor's code.
using System;

namespace UMI
{
    public static class MobileInput
    {
        /// <summary>(isShow, keyboard height in pixels).</summary>
        public static event Action<bool, int> OnKeyboardAction;
    }
}
