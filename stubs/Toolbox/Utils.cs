// Stand-in for the maker's Toolbox library: logging and screen helpers.
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;

namespace Toolbox
{
    public static class Utils
    {
        // One log line, to the debugger output (as the native MVLOG does).
        public static void MVLOG(string sMessage)
        {
            Trace.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + sMessage);
        }

        // The DPI of the screen the visual is shown on.
        public static Point GetDPI(Visual visual)
        {
            PresentationSource source = PresentationSource.FromVisual(visual);
            if (source == null || source.CompositionTarget == null)
            {
                return new Point(96, 96);
            }
            Matrix m = source.CompositionTarget.TransformToDevice;
            return new Point(96 * m.M11, 96 * m.M22);
        }
    }
}
