/*
 * Shows a picture scaled into a canvas, lets the user move and resize a crop box that stays at a
 * 2:1 width-to-height ratio, and writes the chosen region to a new file in the temp folder. The
 * constructor stores the path, and the Loaded event loads the bitmap and calls LayoutImage, which
 * fits the image and centres a starting box. The drag and handle handlers only change the four
 * crop fields and then call UpdateCropVisuals, which redraws the box, dim overlay, guide lines and
 * handles. The crop fields are in display units, measured from the preview image's top-left
 * corner, not the canvas. DoneButton_Click maps them back to source pixels, encodes the region,
 * publishes CroppedImagePath and closes with a true DialogResult.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Serilog;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// 素材裁剪窗口 - 将图片裁剪为2:1比例的横图
    /// </summary>
    public partial class MaterialCroppingWindow : Window
    {
        // 2:1 = 宽是高的两倍
        private const double CropAspectRatio = 2.0;
        /// <summary>
        /// Smallest crop width allowed while resizing, in display units; the matching height is 40.
        /// </summary>
        private const double MinCropDisplayWidth = 80.0;
        /// <summary>
        /// Thickness of the L-shaped corner handles, used to push each handle half a thickness past
        /// the corner.
        /// </summary>
        private const double CornerHandleThickness = 4.0;

        private readonly string _sourceImagePath;
        private int _originalPixelWidth;
        private int _originalPixelHeight;

        // 预览图在Canvas中的显示参数
        private double _imageDisplayLeft;
        /// <summary>
        /// Position and size of the scaled preview inside the canvas; LayoutImage sets them and
        /// every mouse handler clamps the crop against them.
        /// </summary>
        private double _imageDisplayTop;
        private double _imageDisplayWidth;
        private double _imageDisplayHeight;

        // 裁剪矩形相对于预览图的坐标
        private double _cropX;
        /// <summary>
        /// Crop box in display units relative to the preview's top-left; width and height are kept
        /// at 2:1 by every code path that sets them.
        /// </summary>
        private double _cropY;
        private double _cropW;
        private double _cropH;

        // 拖拽状态
        private bool _isDraggingCrop;
        /// <summary>
        /// Pointer position and box origin captured on mouse-down, so each move is computed from
        /// the start rather than added step by step.
        /// </summary>
        private Point _dragStart;
        private double _dragCropStartX;
        private double _dragCropStartY;

        // 调整大小状态
        private bool _isResizing;
        /// <summary>
        /// Tag string of the grabbed handle, such as "TL" or "R"; a tag the switch does not list
        /// leaves the box at its start values.
        /// </summary>
        private string? _resizeHandle;
        private Point _resizeStart;
        private double _resizeCropStartX;
        private double _resizeCropStartY;
        private double _resizeCropStartW;
        private double _resizeCropStartH;

        // 初始裁剪框比例
        private const double InitialCropWidthRatio = 0.7111111111111111;  // 1536/2160
        private const double InitialCropHeightRatio = 0.7407407407407407;  // 800/1080

        /// <summary>
        /// Full path of the written crop, set only after a successful save and just before
        /// DialogResult becomes true.
        /// </summary>
        public string? CroppedImagePath { get; private set; }

        public MaterialCroppingWindow(string imagePath)
        {
            InitializeComponent();
            _sourceImagePath = imagePath;

            // Loading waits for Loaded because LayoutImage needs the canvas's ActualWidth and
            // ActualHeight, which are zero before layout.
            Loaded += OnWindowLoaded;
        }

        /// <summary>
        /// 窗口加载完成后加载图片并初始化裁剪框
        /// </summary>
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            LoadImageAndInitializeCrop();
        }

        /// <summary>
        /// 加载图片并初始化裁剪框
        /// </summary>
        private void LoadImageAndInitializeCrop()
        {
            try
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad decodes the whole file now, so the file is not kept open afterwards;
                // Freeze makes the bitmap read-only.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.UriSource = new Uri(_sourceImagePath, UriKind.Absolute);
                bitmap.EndInit();
                bitmap.Freeze();

                _originalPixelWidth = bitmap.PixelWidth;
                _originalPixelHeight = bitmap.PixelHeight;
                PreviewImage.Source = bitmap;

                LayoutImage();
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::MaterialCroppingWindow] Failed to load image: " + _sourceImagePath + ", error: " + ex);
                // Setting DialogResult closes the window, so a picture that cannot be loaded ends
                // the dialog with false.
                DialogResult = false;
            }
        }

        /// <summary>
        /// Canvas大小变化时重新布局
        /// </summary>
        private void CropCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Before the image has loaded the pixel sizes are zero, and LayoutImage would divide
            // by them.
            if (_originalPixelWidth > 0 && _originalPixelHeight > 0)
            {
                // Each canvas resize recentres the crop box at its starting size, so any earlier
                // drag or resize is replaced.
                LayoutImage();
            }
        }

        /// <summary>
        /// 计算预览图在Canvas中的实际布局
        /// </summary>
        private void LayoutImage()
        {
            double canvasWidth = CropCanvas.ActualWidth;
            double canvasHeight = CropCanvas.ActualHeight;
            // A collapsed or not-yet-measured canvas leaves the previous layout unchanged.
            if (canvasWidth <= 0 || canvasHeight <= 0) return;

            // 等比缩放
            double scaleX = canvasWidth / _originalPixelWidth;
            double scaleY = canvasHeight / _originalPixelHeight;
            // Using the smaller factor fits the whole image; for example a 4000x2000 image in an
            // 800x600 canvas gets min(0.2, 0.3) = 0.2, giving 800x400 placed at left 0, top 100.
            double scale = Math.Min(scaleX, scaleY);

            _imageDisplayWidth = _originalPixelWidth * scale;
            _imageDisplayHeight = _originalPixelHeight * scale;
            _imageDisplayLeft = (canvasWidth - _imageDisplayWidth) / 2.0;
            _imageDisplayTop = (canvasHeight - _imageDisplayHeight) / 2.0;

            PreviewImage.Width = _imageDisplayWidth;
            PreviewImage.Height = _imageDisplayHeight;
            Canvas.SetLeft(PreviewImage, _imageDisplayLeft);
            Canvas.SetTop(PreviewImage, _imageDisplayTop);

            // 初始化裁剪矩形：居中，宽高比 2:1
            // 指定比例：宽 2160px × 高 1080px = 2.0
            // 预览图坐标系：直接按显示图的1:1比例
            // 初始宽度 = 显示图宽度 × 比例
            double initialWidth = _imageDisplayWidth * InitialCropWidthRatio;
            // 初始高度 = 宽度/2（保持2:1）
            double initialHeight = initialWidth / CropAspectRatio;
            
            // 确保不超过显示图大小
            if (initialHeight > _imageDisplayHeight * InitialCropHeightRatio)
            {
                initialHeight = _imageDisplayHeight * InitialCropHeightRatio;
                initialWidth = initialHeight * CropAspectRatio;
            }
            
            // 确保裁剪框不超出显示图
            if (initialWidth > _imageDisplayWidth)
            {
                initialWidth = _imageDisplayWidth;
                initialHeight = initialWidth / CropAspectRatio;
            }
            if (initialHeight > _imageDisplayHeight)
            {
                initialHeight = _imageDisplayHeight;
                initialWidth = initialHeight * CropAspectRatio;
            }

            // The width is raised to the 80 minimum unless the preview itself is narrower, then
            // height is rederived and clamped once more so the 2:1 box fits.
            _cropW = Math.Max(Math.Min(initialWidth, _imageDisplayWidth),
                              Math.Min(MinCropDisplayWidth, _imageDisplayWidth));
            _cropH = _cropW / CropAspectRatio;
            if (_cropH > _imageDisplayHeight)
            {
                _cropH = _imageDisplayHeight;
                _cropW = _cropH * CropAspectRatio;
            }
            // Centring in the example gives x = (800 - 568.89) / 2 = 115.56 and y = (400 - 284.44)
            // / 2 = 57.78.
            _cropX = (_imageDisplayWidth - _cropW) / 2.0;
            _cropY = (_imageDisplayHeight - _cropH) / 2.0;

            UpdateCropVisuals();
        }

        /// <summary>
        /// 更新裁剪框的视觉效果（框位置、暗色遮罩、辅助线、手柄位置）
        /// </summary>
        private void UpdateCropVisuals()
        {
            // Canvas coordinates of the box: crop offsets plus the preview's own offset in the
            // canvas.
            double absCropX = _imageDisplayLeft + _cropX;
            double absCropY = _imageDisplayTop + _cropY;

            // 裁剪框
            Canvas.SetLeft(CropRect, absCropX);
            Canvas.SetTop(CropRect, absCropY);
            CropRect.Width = _cropW;
            CropRect.Height = _cropH;

            // 暗色遮罩
            Canvas.SetLeft(DimTop, _imageDisplayLeft);
            Canvas.SetTop(DimTop, _imageDisplayTop);
            DimTop.Width = _imageDisplayWidth;
            DimTop.Height = Math.Max(0, _cropY);

            Canvas.SetLeft(DimBottom, _imageDisplayLeft);
            Canvas.SetTop(DimBottom, absCropY + _cropH);
            DimBottom.Width = _imageDisplayWidth;
            DimBottom.Height = Math.Max(0, _imageDisplayHeight - _cropY - _cropH);

            Canvas.SetLeft(DimLeft, _imageDisplayLeft);
            Canvas.SetTop(DimLeft, absCropY);
            DimLeft.Width = Math.Max(0, _cropX);
            DimLeft.Height = _cropH;

            Canvas.SetLeft(DimRight, absCropX + _cropW);
            Canvas.SetTop(DimRight, absCropY);
            DimRight.Width = Math.Max(0, _imageDisplayWidth - _cropX - _cropW);
            DimRight.Height = _cropH;

            // 三等分辅助线
            double thirdW = _cropW / 3.0;
            double thirdH = _cropH / 3.0;

            PositionGuideLine(GuideV1, absCropX + thirdW, absCropY, absCropX + thirdW, absCropY + _cropH);
            PositionGuideLine(GuideV2, absCropX + thirdW * 2, absCropY, absCropX + thirdW * 2, absCropY + _cropH);
            PositionGuideLine(GuideH1, absCropX, absCropY + thirdH, absCropX + _cropW, absCropY + thirdH);
            PositionGuideLine(GuideH2, absCropX, absCropY + thirdH * 2, absCropX + _cropW, absCropY + thirdH * 2);

            // 边角手柄
            PositionCornerHandle(HandleTL, absCropX, absCropY, false, false);
            PositionCornerHandle(HandleTR, absCropX + _cropW, absCropY, true, false);
            PositionCornerHandle(HandleBL, absCropX, absCropY + _cropH, false, true);
            PositionCornerHandle(HandleBR, absCropX + _cropW, absCropY + _cropH, true, true);

            // 边中点手柄
            PositionHandle(HandleT, absCropX + _cropW / 2.0, absCropY);
            PositionHandle(HandleB, absCropX + _cropW / 2.0, absCropY + _cropH);
            PositionHandle(HandleL, absCropX, absCropY + _cropH / 2.0);
            PositionHandle(HandleR, absCropX + _cropW, absCropY + _cropH / 2.0);
        }

        /// <summary>
        /// 定位手柄到指定坐标
        /// </summary>
        private static void PositionHandle(FrameworkElement handle, double centerX, double centerY)
        {
            // Centres the handle on the point using its explicit Width and Height, so handles need
            // those set rather than auto-sized.
            Canvas.SetLeft(handle, centerX - handle.Width / 2.0);
            Canvas.SetTop(handle, centerY - handle.Height / 2.0);
        }

        /// <summary>
        /// 定位角落手柄（L形）
        /// </summary>
        private static void PositionCornerHandle(FrameworkElement handle, double cornerX, double cornerY,
            bool isRight, bool isBottom)
        {
            double offset = CornerHandleThickness / 2.0;
            // A handle on a right or bottom corner is placed back from the corner by its size;
            // both cases then shift half a thickness outward, e.g. width 20 at x = 300 gives left
            // 282, spanning 282 to 302.
            double left = isRight ? cornerX - handle.Width + offset : cornerX - offset;
            double top = isBottom ? cornerY - handle.Height + offset : cornerY - offset;
            Canvas.SetLeft(handle, left);
            Canvas.SetTop(handle, top);
        }

        /// <summary>
        /// 定位辅助线
        /// </summary>
        private static void PositionGuideLine(Line guideLine, double x1, double y1, double x2, double y2)
        {
            guideLine.X1 = x1;
            guideLine.Y1 = y1;
            guideLine.X2 = x2;
            guideLine.Y2 = y2;
        }

        #region 裁剪框拖拽

        private void CropRect_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isDraggingCrop = true;
            _dragStart = e.GetPosition(CropCanvas);
            _dragCropStartX = _cropX;
            _dragCropStartY = _cropY;
            // Capturing the mouse keeps MouseMove and MouseLeftButtonUp coming to the box when the
            // pointer leaves it; Handled stops the event reaching the canvas or title bar.
            CropRect.CaptureMouse();
            e.Handled = true;
        }

        private void CropRect_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isDraggingCrop) return;

            var pos = e.GetPosition(CropCanvas);
            double dx = pos.X - _dragStart.X;
            double dy = pos.Y - _dragStart.Y;

            double newX = _dragCropStartX + dx;
            double newY = _dragCropStartY + dy;

            // 限制在预览图范围内
            newX = Math.Max(0, Math.Min(newX, _imageDisplayWidth - _cropW));
            newY = Math.Max(0, Math.Min(newY, _imageDisplayHeight - _cropH));

            _cropX = newX;
            _cropY = newY;

            UpdateCropVisuals();
        }

        private void CropRect_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _isDraggingCrop = false;
            CropRect.ReleaseMouseCapture();
            e.Handled = true;
        }

        #endregion

        #region 裁剪框调整大小

        private void Handle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The handle's Tag names which corner or edge it controls.
            if (sender is not FrameworkElement fe) return;

            _isResizing = true;
            _resizeHandle = fe.Tag as string;
            _resizeStart = e.GetPosition(CropCanvas);
            _resizeCropStartX = _cropX;
            _resizeCropStartY = _cropY;
            _resizeCropStartW = _cropW;
            _resizeCropStartH = _cropH;

            // Capture on the handle itself, so the handle's own MouseMove and MouseLeftButtonUp
            // keep firing during the drag.
            fe.CaptureMouse();
            e.Handled = true;
        }

        private void Handle_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isResizing) return;

            var pos = e.GetPosition(CropCanvas);
            double dx = pos.X - _resizeStart.X;
            double dy = pos.Y - _resizeStart.Y;

            double newX = _resizeCropStartX;
            double newY = _resizeCropStartY;
            double newW = _resizeCropStartW;
            double newH = _resizeCropStartH;

            // Corner and side handles use only the horizontal offset and top and bottom handles
            // only the vertical one; the other size follows from 2:1, and the position is moved so
            // the opposite corner or edge stays fixed, or the box stays centred on the free axis.
            switch (_resizeHandle)
            {
                case "BR":
                    newW = _resizeCropStartW + dx;
                    newH = newW / CropAspectRatio;
                    break;
                case "BL":
                    newW = _resizeCropStartW - dx;
                    newH = newW / CropAspectRatio;
                    // For "BL", a box at x = 100, width 200 dragged 20 left gets width 220 and x =
                    // 80, so its right edge stays at 300.
                    newX = _resizeCropStartX + (_resizeCropStartW - newW);
                    break;
                case "TR":
                    newW = _resizeCropStartW + dx;
                    newH = newW / CropAspectRatio;
                    newY = _resizeCropStartY + (_resizeCropStartH - newH);
                    break;
                case "TL":
                    newW = _resizeCropStartW - dx;
                    newH = newW / CropAspectRatio;
                    newX = _resizeCropStartX + (_resizeCropStartW - newW);
                    newY = _resizeCropStartY + (_resizeCropStartH - newH);
                    break;
                case "T":
                    newH = _resizeCropStartH - dy;
                    newW = newH * CropAspectRatio;
                    newX = _resizeCropStartX + (_resizeCropStartW - newW) / 2.0;
                    newY = _resizeCropStartY + (_resizeCropStartH - newH);
                    break;
                case "B":
                    newH = _resizeCropStartH + dy;
                    newW = newH * CropAspectRatio;
                    newX = _resizeCropStartX + (_resizeCropStartW - newW) / 2.0;
                    break;
                case "L":
                    newW = _resizeCropStartW - dx;
                    newH = newW / CropAspectRatio;
                    newX = _resizeCropStartX + (_resizeCropStartW - newW);
                    newY = _resizeCropStartY + (_resizeCropStartH - newH) / 2.0;
                    break;
                case "R":
                    newW = _resizeCropStartW + dx;
                    newH = newW / CropAspectRatio;
                    newY = _resizeCropStartY + (_resizeCropStartH - newH) / 2.0;
                    break;
            }

            // 限制最小尺寸
            if (newW < MinCropDisplayWidth)
            {
                newW = MinCropDisplayWidth;
                newH = newW / CropAspectRatio;
            }

            // 限制最大尺寸（不超出预览图）
            if (newW > _imageDisplayWidth)
            {
                newW = _imageDisplayWidth;
                newH = newW / CropAspectRatio;
            }
            if (newH > _imageDisplayHeight)
            {
                newH = _imageDisplayHeight;
                newW = newH * CropAspectRatio;
            }

            // 限制位置在预览图范围内
            if (newX < 0) newX = 0;
            if (newY < 0) newY = 0;
            if (newX + newW > _imageDisplayWidth)
                newX = _imageDisplayWidth - newW;
            if (newY + newH > _imageDisplayHeight)
                newY = _imageDisplayHeight - newH;

            // 最终边界检查
            if (newW <= 0 || newH <= 0 || newX < 0 || newY < 0) return;

            _cropX = newX;
            _cropY = newY;
            _cropW = newW;
            _cropH = newH;

            UpdateCropVisuals();
        }

        private void Handle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releases capture from whichever handle sent the event.
            _isResizing = false;
            (sender as FrameworkElement)?.ReleaseMouseCapture();
            e.Handled = true;
        }

        #endregion

        #region 完成/取消

        private void DoneButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 将预览图坐标系的裁剪区域转换为原始图片像素坐标
                double scale = _originalPixelWidth / _imageDisplayWidth;

                // Each value is rounded on its own, so the pixel result can differ from exactly
                // 2:1 by a pixel.
                int cropPixelX = (int)Math.Round(_cropX * scale);
                int cropPixelY = (int)Math.Round(_cropY * scale);
                int cropPixelW = (int)Math.Round(_cropW * scale);
                int cropPixelH = (int)Math.Round(_cropH * scale);

                // 边界裁剪
                cropPixelX = Math.Max(0, Math.Min(cropPixelX, _originalPixelWidth - 1));
                cropPixelY = Math.Max(0, Math.Min(cropPixelY, _originalPixelHeight - 1));
                cropPixelW = Math.Min(cropPixelW, _originalPixelWidth - cropPixelX);
                cropPixelH = Math.Min(cropPixelH, _originalPixelHeight - cropPixelY);

                if (cropPixelW <= 0 || cropPixelH <= 0)
                {
                    Log.Warning("[DisplayWidgetCenter::MaterialCroppingWindow] Invalid crop dimensions.");
                    // Returning without setting DialogResult leaves the window open for another
                    // try.
                    return;
                }

                // 创建裁剪后的图片
                BitmapFrame sourceFrame;
                // The source is decoded again from the file at full resolution; OnLoad reads all
                // pixels before the using block closes the stream.
                using (var fs = File.OpenRead(_sourceImagePath))
                {
                    var decoder = BitmapDecoder.Create(fs, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                    // Only the first frame is used, so later frames of a multi-frame file are
                    // dropped.
                    sourceFrame = BitmapFrame.Create(decoder.Frames[0]);
                    sourceFrame.Freeze();
                }

                var cropRect = new Int32Rect(cropPixelX, cropPixelY, cropPixelW, cropPixelH);
                var cropped = new CroppedBitmap(sourceFrame, cropRect);
                cropped.Freeze();

                // PNG源图保存为PNG（保留透明通道），其余保存为JPEG
                BitmapEncoder encoder;
                // The temp file name reuses the source extension, and the encoder is chosen from
                // it.
                string ext = System.IO.Path.GetExtension(_sourceImagePath).ToLowerInvariant();
                if (ext == ".png")
                {
                    encoder = new PngBitmapEncoder();
                }
                else
                {
                    encoder = new JpegBitmapEncoder { QualityLevel = 95 };
                }

                encoder.Frames.Add(BitmapFrame.Create(cropped));

                // A new GUID in the name gives each saved crop its own file in the temp folder.
                string tempPath = "DWC_Crop_" + Guid.NewGuid().ToString("N") + ext;
                string destinationPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), tempPath);
                using (var stream = File.Create(destinationPath))
                {
                    encoder.Save(stream);
                }

                CroppedImagePath = destinationPath;
                Log.Information("[DisplayWidgetCenter::MaterialCroppingWindow] Cropped image saved: " + destinationPath +
                    " (crop: " + cropPixelX + "," + cropPixelY + " " + cropPixelW + "x" + cropPixelH + ")");
                DialogResult = true;
            }
            catch (Exception ex)
            {
                // Any failure while reading, cropping or writing is logged, and CroppedImagePath
                // and DialogResult stay as they were.
                Log.Error("[DisplayWidgetCenter::MaterialCroppingWindow] Crop failed: " + ex);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        #endregion

        #region 标题栏拖拽

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user move the window by dragging the title bar; DragMove needs the left
            // button to be down, which this event guarantees.
            DragMove();
        }

        #endregion
    }
}
