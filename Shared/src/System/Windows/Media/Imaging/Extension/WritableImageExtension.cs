/*
 * Turns a WriteableBitmap into a frozen BitmapImage by encoding it as lossless PNG in memory. It
 * then decodes that PNG back with OnLoad caching, so the data is read before the stream is
 * disposed.
 */
using System.IO;

namespace System.Windows.Media.Imaging.Extension;

public static class WritableImageExtension
{
    public static BitmapImage ToBitmapImage(this WriteableBitmap wbm)
    {
        var bitmap = new BitmapImage();
        using (var outStream = new MemoryStream())
        {
            BitmapEncoder enc = new PngBitmapEncoder();
            enc.Frames.Add(BitmapFrame.Create(wbm));
            enc.Save(outStream);
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = outStream;
            bitmap.EndInit();
            // Freezing makes the image read-only, and this allows it to be used from threads other
            // than the one that created it.
            bitmap.Freeze();
        }
        return bitmap;
    }
}
