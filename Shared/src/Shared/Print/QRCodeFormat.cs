/*
 * Layout entry for a QR code. Draw uses its error correction level, with M when null, and its
 * module Scale, at least 1.
 */
using System;
using ZXing.QrCode.Internal;

namespace Shared.Print
{
    public class QRCodeFormat : BasePrintFormat
    {
        public bool AutoFormat { get; set; }
        public ErrorCorrectionLevel CorrectionLevel { get; set; }
        public int Scale { get; set; }
        public int Version { get; set; }

        public QRCodeFormat()
            : base()
        {
        }
    }
}
