/*
 * Prints one ticket per list item on a chosen printer, either directly or through an in-memory XPS
 * preview. Preview and Print follow the same path. They load the layout list from the local config
 * file if none is set, make sure a printer is chosen, then hand the items to a TicketPaginator
 * whose pages draw through this helper. The printer choice lives in two fields kept together: the
 * PrinterSettings name that IsConfigured checks, and the PrintDialog queue and ticket that the
 * paginator uses. Other helpers run printui through rundll32 to store, restore or edit a printer's
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Extension;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps.Packaging;
using ZXing;

namespace Shared.Print
{
    public class PrintHelper
    {
        private System.Drawing.Printing.PrinterSettings _PrinterSettings;
        private PrintDialog _printDialog;

        public List<BasePrintFormat> PrintFormats { get; set; }
        public double Dpi { get; set; }

        /// <summary>
        /// Layout list saved as JSON under the local config directory. Preview and Print read it
        /// only while PrintFormats is null.
        /// </summary>
        private string PrintFormatConfigFile = Shared.Core.Directories.LocalConfigDirectory + "\\printformat.pcfg";

        public PrintHelper()
        {
            try
            {
                // No printer is chosen yet; a new PrinterSettings would name the system default.
                _PrinterSettings = null;
                PrintFormats = null;
                // The dialog keeps the chosen queue and ticket that pages are later printed with.
                // A failure here is logged and leaves the dialog null.
                _printDialog = new PrintDialog();
            }
            catch (Exception ex)
            {
                Logging.WriteException(ex);
            }
        }

        public void SetDefaultLayout()
        {
        }

        /// <summary>
        /// True only once a printer has been chosen or found by name; a fresh helper, or a name that
        /// matches no queue, leaves it unset.
        /// </summary>
        public bool IsConfigured
        {
            get
            {
                if (_PrinterSettings is null || string.IsNullOrWhiteSpace(_PrinterSettings.PrinterName))
                    return false;
                return true;
            }
        }

        public bool SelectPrinter()
        {
            // Cancelling or closing the dialog returns false and keeps the earlier choice.
            if (_printDialog.ShowDialog() != true)
                return false;
            _PrinterSettings = new System.Drawing.Printing.PrinterSettings();
            // The queue's FullName becomes the printer name, so IsConfigured turns true and later
            // runs skip the dialog.
            _PrinterSettings.PrinterName = _printDialog.PrintQueue.FullName;
            return true;
        }

        private static string EscapeArgument(string value)
        {
            // Drops double quotes so that a value cannot end its quoted argument on the rundll32
            // command line. Null stays null and formats as empty.
            return value?.Replace("\"", string.Empty);
        }

        public void SavePrinterSetting(string printerName, string settingFileName)
        {
            try
            {
                // /Ss stores the named printer's settings to the file. It is the counterpart of
                // /Sr in LoadPrinterSetting.
                var args = string.Format("printui.dll,PrintUIEntry /Ss /n \"{0}\" /a \"{1}\"", EscapeArgument(printerName), EscapeArgument(settingFileName));
                using var process = Process.Start("rundll32.exe", args);
                // Waits at most 30 seconds, then returns even if printui is still running.
                // Failures are only written to standard error.
                process.WaitForExit(30000);
                process.Close();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
            }
        }

        public void LoadPrinterSetting(string printerName, string settingFileName)
        {
            try
            {
                var args = string.Format("printui.dll,PrintUIEntry /Sr /n \"{0}\" /a \"{1}\"", EscapeArgument(printerName), EscapeArgument(settingFileName));
                using var process = Process.Start("rundll32.exe", args);
                process.WaitForExit(30000);
                process.Close();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
            }
        }

        public void ShowPrinterDialog(string printerName)
        {
            try
            {
                // /e opens the printer's preferences. Unlike save and load, this waits with no
                // time limit until the user closes the window.
                var args = string.Format("printui.dll,PrintUIEntry /e /n \"{0}\"", EscapeArgument(printerName));
                using var process = Process.Start("rundll32.exe", args);
                process.WaitForExit();
                process.Close();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
            }
        }

        public void SelectPrinter(string printername)
        {
            try
            {
                using var printServer = new LocalPrintServer();
                // Searches local and connected queues; only an exact, case-sensitive FullName
                // match counts.
                var printerQueue = printServer.GetPrintQueues(new[]
                    {
                        EnumeratedPrintQueueTypes.Local,
                        EnumeratedPrintQueueTypes.Connections
                    })
                    .Where(s => s.FullName == printername)
                    .FirstOrDefault();

                _PrinterSettings = new System.Drawing.Printing.PrinterSettings();
                if (printerQueue is not null)
                {
                    _PrinterSettings.PrinterName = printerQueue.FullName;
                    _printDialog.PrintQueue = printerQueue;
                }
                else
                {
                    // When no queue matches, both parts of the choice are cleared, so IsConfigured
                    // is false and the next Preview or Print shows the dialog.
                    _PrinterSettings = null;
                    _printDialog.PrintQueue = null;
                }
            }
            catch (Exception ex)
            {
                Logging.WriteException(ex);
            }
        }

        public void Preview(Window owner, List<object> listItems)
        {
            // Loaded once per helper; later calls keep the in-memory list even if the file
            // changes.
            if (PrintFormats is null && File.Exists(PrintFormatConfigFile))
                PrintFormats = (List<BasePrintFormat>)ObjectExtensionJson.Load(PrintFormatConfigFile);

            if (PrintFormats is null)
                SetDefaultLayout();

            // Without a configured printer the dialog is shown; cancelling it abandons the
            // preview.
            if (!this.IsConfigured)
            {
                if (!this.SelectPrinter())
                    return;
            }

            // The paginator draws each item's page through this helper's Draw.
            var paginator = new TicketPaginator(listItems, _printDialog.PrintQueue, _printDialog.PrintTicket, this);

            using var stream = new MemoryStream();
            using Package package = Package.Open(stream, FileMode.Create, FileAccess.ReadWrite);
            // The fixed URI is how the XPS reader finds the in-memory package in PackageStore. Any
            // earlier registration under it is removed first, ignoring failures, because
            // AddPackage rejects a URI that is already registered.
            string packageUriString = "memorystream://data.xps";
            Uri packageUri = new Uri(packageUriString);

            try { PackageStore.RemovePackage(packageUri); } catch { }
            PackageStore.AddPackage(packageUri, package);
            XpsDocument doc = new XpsDocument(package, CompressionOption.Maximum, packageUriString);
            // Renders every page through the paginator into the package, using the dialog's
            // ticket.
            XpsDocument.CreateXpsDocumentWriter(doc).Write(paginator, _printDialog.PrintTicket);
            FixedDocumentSequence seq = doc.GetFixedDocumentSequence();
            // The sequence still reads from the package, which stays registered and open until the
            // preview closes.
            doc.Close();

            var preview = new PrintPreview(seq) { Owner = owner };
            preview.ShowDialog();
            // Unregistered only after the modal preview returns; the package and stream then close
            // as the method leaves scope.
            PackageStore.RemovePackage(packageUri);
        }

        public void Print(List<object> listItems)
        {
            if (PrintFormats is null && File.Exists(PrintFormatConfigFile))
                PrintFormats = (List<BasePrintFormat>)ObjectExtensionJson.Load(PrintFormatConfigFile);

            if (PrintFormats is null)
                SetDefaultLayout();

            if (!this.IsConfigured)
            {
                if (!this.SelectPrinter())
                    return;
            }

            var paginator = new TicketPaginator(listItems, _printDialog.PrintQueue, _printDialog.PrintTicket, this);
            // Sends one page per item to the dialog's queue, under a fixed job description.
            _printDialog.PrintDocument(paginator, "入館票の印刷");
        }

        /// <summary>
        /// Draws one ticket: each TextFormat as its text, each QRCodeFormat as a QR code of the
        /// item's text, at the layout's position.
        /// </summary>
        public void Draw(DrawingContext drawingContext, object item)
        {
            // With no layout loaded, nothing is drawn and the page stays blank.
            foreach (var format in PrintFormats ?? new List<BasePrintFormat>())
            {
                if (format is TextFormat text)
                {
                    // A missing font, size or DPI falls back to Segoe UI, 12 and a scale of 1.
                    // pixelsPerDip is Dpi / 96, so Dpi 144 gives 1.5.
                    var formatted = new FormattedText(text.Text ?? "", System.Globalization.CultureInfo.CurrentCulture, text.Direction,
                        new Typeface(text.FontName ?? "Segoe UI"), text.FontSize > 0 ? text.FontSize : 12, new SolidColorBrush(text.FontColor), Dpi > 0 ? Dpi / 96 : 1);
                    drawingContext.DrawText(formatted, new Point(text.X, text.Y));
                }
                else if (format is QRCodeFormat qr)
                {
                    // Error correction defaults to level M when the layout sets none.
                    var hints = new Dictionary<EncodeHintType, object> { [EncodeHintType.ERROR_CORRECTION] = qr.CorrectionLevel ?? ZXing.QrCode.Internal.ErrorCorrectionLevel.M };
                    // A width and height of 0 keep the code at its natural size of one matrix cell
                    // per module.
                    var matrix = new ZXing.QrCode.QRCodeWriter().encode(item?.ToString() ?? "", BarcodeFormat.QR_CODE, 0, 0, hints);
                    // Each dark cell becomes a filled square Scale units wide. E.g. Scale 3 puts
                    // cell (2, 5) at (X + 6, Y + 15); a Scale of 0 or below is treated as 1.
                    double scale = Math.Max(1, qr.Scale);
                    for (int y = 0; y < matrix.Height; y++)
                        for (int x = 0; x < matrix.Width; x++)
                            if (matrix[x, y])
                                drawingContext.DrawRectangle(Brushes.Black, null, new Rect(qr.X + x * scale, qr.Y + y * scale, scale, scale));
                }
            }
        }

        private BitmapImage ConvertToImage(System.Drawing.Image image)
        {
            var source = new BitmapImage();
            source.BeginInit();
            var ms = new MemoryStream();
            // The image is saved as BMP and the stream rewound so that BitmapImage reads from the
            // start; the stream stays open as the image's source.
            image.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
            ms.Seek(0, SeekOrigin.Begin);
            source.StreamSource = ms;
            source.EndInit();
            return source;
        }

        private double MM2INCH(double mm)
        {
            // Dividing by 0.254 gives hundredths of an inch: 25.4 mm gives 100.
            return mm / 0.254d;
        }

        private double INCH2MM(double inch)
        {
            // Multiplying by 0.254 takes the input as hundredths of an inch: 100 gives 25.4 mm.
            return inch * 0.254d;
        }
    }
}
