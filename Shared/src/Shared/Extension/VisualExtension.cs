/*
 * Returns device pixels per unit for the visual's screen as (x, y), e.g. (1.5, 1.5) at 144 DPI, or
 * (1, 1) before a presentation source exists.
 */
using System.Windows;
using System.Windows.Media;

namespace Shared.Extension
{
    public static class VisualExtension
    {
        public static Point GetDpiScaleFactor(this Visual visual)
        {
            var source = PresentationSource.FromVisual(visual);
            if (source is not null && source.CompositionTarget is not null)
                return new Point(source.CompositionTarget.TransformToDevice.M11, source.CompositionTarget.TransformToDevice.M22);
            else
                return new Point(1.0d, 1.0d);
        }
    }
}
