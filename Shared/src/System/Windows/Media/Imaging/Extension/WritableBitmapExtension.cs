/*
 * Copies the raw pixels of a writable or rendered bitmap into a new array, row by row with no
 * padding. Both overloads return null for a null bitmap or one with zero width or height.
 */
namespace System.Windows.Media.Imaging.Extension;

public static class WritableBitmapExtension
{
    public static byte[] ConvertToByteArray(this WriteableBitmap renderTarget)
    {
        if (renderTarget == null || renderTarget.PixelHeight == 0 || renderTarget.PixelWidth == 0)
        {
            return null;
        }
        // Bytes per row. For example, a Bgra32 bitmap 100 pixels wide at 32 bits per pixel gives a
        // stride of 400, and the array holds 400 times the height.
        var stride = renderTarget.PixelWidth * renderTarget.Format.BitsPerPixel / 8;
        var pixels = new byte[stride * renderTarget.PixelHeight];

        renderTarget.CopyPixels(pixels, stride, 0);

        return pixels;
    }
    public static byte[] ConvertToByteArray(this RenderTargetBitmap renderTarget)
    {
        if (renderTarget == null || renderTarget.PixelHeight == 0 || renderTarget.PixelWidth == 0)
        {
            return null;
        }
        var stride = renderTarget.PixelWidth * renderTarget.Format.BitsPerPixel / 8;
        var pixels = new byte[stride * renderTarget.PixelHeight];

        renderTarget.CopyPixels(pixels, stride, 0);

        return pixels;
    }
}
