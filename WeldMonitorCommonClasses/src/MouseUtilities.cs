/*
 * Reads the mouse cursor through Win32 calls and maps it into a WPF visual's coordinates.
 * IsMouseOver reuses GetMousePosition, so the cursor point and the visual's bounds are compared in
 * one coordinate space.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace WeldMonitorCommonClasses
{
    public class MouseUtilities
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct Win32Point
        {
            public int X;
            public int Y;
        };
        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(ref Win32Point pt);

        [DllImport("user32.dll")]
        private static extern bool ScreenToClient(IntPtr hwnd, ref Win32Point pt);

        public static Point GetMousePosition(Visual relativeTo)
        {
            var mouse = new Win32Point();
            // GetCursorPos fills the struct with the cursor's screen pixel coordinates.
            GetCursorPos(ref mouse);

            // PointFromScreen turns screen coordinates into relativeTo's own coordinate space.
            return relativeTo.PointFromScreen(new Point(mouse.X, mouse.Y));
        }

        public static bool IsMouseOver(Visual target)
        {
            // These bounds cover the target and all its descendants, measured in the target's
            // coordinate space.
            var bounds = VisualTreeHelper.GetDescendantBounds(target);
            var mousePos = MouseUtilities.GetMousePosition(target);

            return bounds.Contains(mousePos);
        }
    }
}
