/*
 * Fetches a factory calibration report for the given series from a server, shows it in the
 * window's report control, then renders the window at 300 dpi and writes it as a one-page PDF
 * named from the model name and series in a ColorReport folder under the current directory. The
 * constructor starts the fetch without awaiting it, so the window appears while the download runs.
 * After a fixed half-second wait, the window either saves the PDF and shows a completion dialog or
 * shows a no-internet dialog. The other handlers move the window by its title bar and resize it
 * from corner rectangles, sharing the ResizeInProcess flag between press, move and release.
 */
using DisplayWidgetCenter.CalibrationReport;
using DisplayWidgetCenter.CalibrationReport.ReportContent;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Interaction logic for ColorReportWindow.xaml
    /// </summary>
    public partial class ColorReportWindow : Window
    {
        /// <summary>
        /// These two values are passed on to the CompleteWindow dialogs; they do not size this
        /// window.
        /// </summary>
        private double mainWindowHeight;
        private double mainWindowWidth;

        private string modelName = "";
        private string seriesNumber = "";

        /// <summary>
        /// Set by Resize_Init and cleared by Resize_End; Resizing_Form does nothing while it is
        /// false.
        /// </summary>
        private bool ResizeInProcess = false;
        public ColorReportWindow(string name, string series,double height,double width)
        {
            InitializeComponent();
            mainWindowHeight = height;
            mainWindowWidth = width;

            modelName = name;
            seriesNumber = series;

            // An async void call that is not awaited, so the constructor returns before the report
            // arrives.
            GetColorReportFromServer(series);
        }

        /// <summary>
        /// Reports only whether any network interface is up; it does not show that the report
        /// server can be reached.
        /// </summary>
        private bool CheckInternet()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        private async void GetColorReportFromServer(string series)
        {
            // Stays false on no network, a non-OK status or any exception, and each of these leads
            // to the no-internet dialog.
            bool reportLoaded = false;
          
            // Every exception from the request or the parsing is swallowed here; the only trace is
            // reportLoaded staying false.
            try
            {
                if (CheckInternet())
                {
                    HttpResponseMessage response = await FactoryReportHelper.GetReportResponse(new List<string> { series });
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var reportDataList = await FactoryReportHelper.ParsingReportFromResponse(response);
                        // Takes the first report parsed for the single requested series; an empty
                        // list sets null here and still counts as loaded.
                        this.CalibrationReportControl.ReportData = reportDataList.FirstOrDefault();
                        reportLoaded = true;
                    }
                }
            }
            catch (Exception)
            {
             
            }
            // Gives the report control time to lay out and draw the new data before the window is
            // rendered.
            await WaitReportReady();
            // Network availability is checked a second time, so a connection lost during the wait
            // shows the no-internet dialog even though a report was loaded.
            if (reportLoaded && CheckInternet())
            {
                try
                {
                    SaveColorReportAsPDF();
                    ShowCompleteWindow();
                }
                catch (Exception ex)
                {
                    // Errors from rendering, writing the file or opening the dialog appear as a
                    // plain message box instead.
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                ShowNoInternetWindow();
            }
        }
        
        private async Task WaitReportReady()
        {
            await Task.Delay(500);
        }

        private void SaveColorReportAsPDF()
        {
            // ActualWidth and ActualHeight are in 1/96-inch units, so scaling by 300/96 gives
            // pixels at 300 dpi: an 800 x 600 window becomes a 2500 x 1875 bitmap.
            double dpi = 300;
            RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(
                (int)(this.ActualWidth * dpi / 96), (int)(this.ActualHeight * dpi / 96),
                dpi, dpi, System.Windows.Media.PixelFormats.Pbgra32);
            // Renders the window's visual tree rather than copying the screen, so windows that
            // overlap it do not appear in the image.
            renderTargetBitmap.Render(this);

            var pngEncoder = new PngBitmapEncoder();
            pngEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
            MemoryStream ms = new MemoryStream();
            pngEncoder.Save(ms);
            // Rewinds the stream so XImage.FromStream reads the PNG from its first byte.
            ms.Seek(0, SeekOrigin.Begin);
            
            var pdfPath = System.IO.Path.Combine(Directory.GetCurrentDirectory(), "ColorReport");
            if (!Directory.Exists(pdfPath))
            {
                Directory.CreateDirectory(pdfPath);
            }
            // A later save for the same model and series replaces the earlier file of that name.
            pdfPath = System.IO.Path.Combine(pdfPath, modelName + "_" + seriesNumber + ".pdf");
            using (PdfSharp.Pdf.PdfDocument document = new PdfSharp.Pdf.PdfDocument())
            {
                PdfSharp.Pdf.PdfPage pdfPage = document.AddPage();
                PdfSharp.Drawing.XGraphics xGraphics = PdfSharp.Drawing.XGraphics.FromPdfPage(pdfPage);
                PdfSharp.Drawing.XImage image = PdfSharp.Drawing.XImage.FromStream(ms);
                // Stretches the image over the whole page, so the window's aspect ratio is kept
                // only if it matches the page.
                xGraphics.DrawImage(image, 0, 0, pdfPage.Width, pdfPage.Height);
                document.Save(pdfPath);
            }
        }
        
        /// <summary>
        /// Copies the screen pixels under the window's bounds into a 32-bit bitmap, using the
        /// window's Left, Top and size directly as pixel values.
        /// </summary>
        private System.Drawing.Bitmap CaptureScreen()
        {
            Rect captureRect = new Rect(this.Left, this.Top, this.ActualWidth, this.ActualHeight);
            System.Drawing.Bitmap screenCapture = new System.Drawing.Bitmap((int)captureRect.Width, (int)captureRect.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (var g = System.Drawing.Graphics.FromImage(screenCapture))
            {
                g.CopyFromScreen((int)captureRect.Left, (int)captureRect.Top, 0, 0, new System.Drawing.Size((int)captureRect.Width, (int)captureRect.Height), System.Drawing.CopyPixelOperation.SourceCopy);
            }
            return screenCapture;
        }

        private void ShowCompleteWindow()
        {
            var path = System.IO.Path.Combine(Directory.GetCurrentDirectory(), "ColorReport");
            // The message text comes from the language dictionary, and the folder path is appended
            // after a space.
            string content = DeviceStatus.DeviceLanguageDictionary["SaveColorReport_String"] as string;
            content = content + " " + path;

            CompleteWindow completeWindow = new CompleteWindow(false, false, "", mainWindowHeight, mainWindowWidth,content);

            completeWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Owned by this window, so it centers over the report.
            completeWindow.Owner = this;
            completeWindow.Show();
        }

        private void ShowNoInternetWindow()
        {
            string content = DeviceStatus.DeviceLanguageDictionary["InternetFail_String"] as string;
            CompleteWindow completeWindow = new CompleteWindow(false, false, "", mainWindowHeight, mainWindowWidth, content);

            completeWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Owned by the application's main window instead, so it centers over that window.
            completeWindow.Owner = Application.Current.MainWindow as Window;
            completeWindow.Show();
        }


        private void bdrWindowTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }


        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DeviceStatus.isDeviceInfoWindowShow = false;
            this.Close();
        }

        private void Resize_Init(object sender, MouseButtonEventArgs e)
        {
            // Only Rectangle senders start a resize. Capturing the mouse keeps move and release
            // events coming to the grip after the pointer leaves it.
            Rectangle senderRect = sender as Rectangle;
            if (senderRect != null)
            {
                ResizeInProcess = true;
                senderRect.CaptureMouse();
            }
        }

        private void Resize_End(object sender, MouseButtonEventArgs e)
        {
            Rectangle senderRect = sender as Rectangle;
            if (senderRect != null)
            {
                ResizeInProcess = false;
                senderRect.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// The window to resize comes from the grip's Tag, and pointer positions are measured
        /// relative to that window, so the pointer's offset from its top-left corner drives the new
        /// size.
        /// </summary>
        private void Resizing_Form(object sender, MouseEventArgs e)
        {
            if (ResizeInProcess)
            {
                Rectangle senderRect = sender as Rectangle;
                Window mainWindow = senderRect.Tag as Window;
                if (senderRect != null)
                {
                    double width = e.GetPosition(mainWindow).X;
                    double height = e.GetPosition(mainWindow).Y;
                    senderRect.CaptureMouse();
                    // Top-left: the pointer offset, less 5, moves Left and Top and shrinks Width
                    // and Height by the same amount, so the right and bottom edges stay fixed. For
                    // example, with X at 25 and Width 400, Left moves by 20 and Width becomes 380.
                    if (senderRect.Name.ToLower().Contains("topleftsizegrip"))
                    {
                        width -= 5;
                        mainWindow.Left += width;
                        width = mainWindow.Width - width;
                        height -= 5;
                        mainWindow.Top += height;
                        height = mainWindow.Height - height;
                        if (width > 0 && height > 0)
                        {
                            mainWindow.Width = width;
                            mainWindow.Height = height;
                        }
                    }
                    // Top-right: the pointer X plus 5 becomes the new width directly, while the
                    // top edge moves as in the top-left case.
                    if (senderRect.Name.ToLower().Contains("toprightsizegrip"))
                    {
                        width += 5;
                        height -= 5;
                        mainWindow.Top += height;
                        height = mainWindow.Height - height;
                        if (width > 0 && height > 0)
                        {
                            mainWindow.Width = width;
                            mainWindow.Height = height;
                        }
                    }
                    // Bottom-left: the left edge follows the pointer as in the top-left case, and
                    // the pointer Y plus 5 becomes the new height.
                    if (senderRect.Name.ToLower().Contains("bottomleftsizegrip"))
                    {
                        width -= 5;
                        mainWindow.Left += width;
                        width = mainWindow.Width - width;
                        height += 5;
                        if (width > 0 && height > 0)
                        {
                            mainWindow.Width = width;
                            mainWindow.Height = height;
                        }
                    }
                    // Bottom-right: the pointer position plus 5 in each axis sets the size, and
                    // Left and Top stay where they are.
                    if (senderRect.Name.ToLower().Contains("bottomrightsizegrip"))
                    {
                        width += 5;
                        height += 5;
                        if (width > 0 && height > 0)
                        {
                            mainWindow.Width = width;
                            mainWindow.Height = height;
                        }
                    }
                }
            }
        }
    }
}
