/*
 * Converts images to and from byte arrays. Decoding accepts any format BitmapImage can read.
 * Encoding always writes JPEG, which is lossy and drops transparency, so a round trip does not
 * give back the same pixels.
 */
using System.IO;

namespace System.Windows.Media.Imaging.Extension;

public static class BitmapImageExtension
{
    public static BitmapImage FromByteArray(this byte[] array)
    {
        using (var stream = new MemoryStream(array))
        {
            var image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = stream;
            // OnLoad makes EndInit decode the whole stream right away, so disposing the
            // MemoryStream when the using block ends does not leave the image without data.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            return image;
        }
    }

    public static byte[] ToByteArray(this BitmapImage image)
    {
        byte[] buffer;

        BitmapEncoder encoder = new JpegBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(image));
        using (var ms = new MemoryStream())
        {
            encoder.Save(ms);
            buffer = ms.ToArray();
        }
        return buffer;
    }
}
