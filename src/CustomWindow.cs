/*
 * At startup, reads the style of the active window through the Win32 user32 calls, clears the
 * minimize and maximize box bits, sets the caption and system menu bits, and writes the style
 * back.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class CustomWindow : MonoBehaviour
{
    const int GWL_STYLE = -16;
    const int WS_CAPTION = 0xc00000;
    const int WS_SYSMENU = 0x80000;
    const int WS_MINIMIZEBOX = 0x20000;
    const int WS_MAXIMIZEBOX = 0x10000;

    [DllImport("user32.dll")]
    static extern IntPtr GetActiveWindow();

    [DllImport("user32.dll")]
    static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll")]
    static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
    // Start is called before the first frame update
    void Start()
    {
        IntPtr wnd = GetActiveWindow();

        int style = GetWindowLong(wnd, GWL_STYLE);
        // Clearing with the complement and setting with OR keeps every other style bit as it was
        // read.
        style &= ~(WS_MINIMIZEBOX);
        style &= ~(WS_MAXIMIZEBOX);
        style |= WS_SYSMENU | WS_CAPTION;
        SetWindowLong(wnd, GWL_STYLE, style);
    }
}
