/*
 * Lets the user drag out a rectangle over a full-desktop screenshot and keeps the selected region
 * as PNG bytes. InitializeCanvas must run first, storing a PNG of the whole virtual screen in
 * BaseImage. StartDrawing, UpdateMousePosition and CompleteDrawing then track the drag, each
 * recomputing the bound RectangleMargin, RectangleWidth and RectangleHeight from the start point
 * and the current mouse position. When the drag ends with a non-empty rectangle, the same
 * rectangle cuts CapturedImage out of BaseImage and DialogResult is set to true.
 */
using System.Drawing;
using System.IO;
using System.Windows;
using Point = System.Windows.Point;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    public class ScreenCaptureViewModel : ViewModel
    {
        public byte[] CapturedImage { get; private set; }

        private byte[] baseImage;
        public byte[] BaseImage
        {
            get { return baseImage; }
            set { baseImage = value; OnPropertyChanged(nameof(BaseImage)); }
        }

        private Point startPoint;
        private Point mousePosition;
        private bool isDrawing;
        private Thickness rectangleMargin;
        private double rectangleWidth;
        private double rectangleHeight;

        public bool IsDrawing
        {
            get { return isDrawing; }
            set { isDrawing = value; OnPropertyChanged(nameof(IsDrawing)); }
        }

        public Thickness RectangleMargin
        {
            get { return rectangleMargin; }
            set { rectangleMargin = value; OnPropertyChanged(nameof(RectangleMargin)); }
        }

        public double RectangleWidth
        {
            get { return rectangleWidth; }
            set { rectangleWidth = value; OnPropertyChanged(nameof(RectangleWidth)); }
        }

        public double RectangleHeight
        {
            get { return rectangleHeight; }
            set { rectangleHeight = value; OnPropertyChanged(nameof(RectangleHeight)); }
        }

        public void InitializeCanvas()
        {
            BaseImage = TakeScrenshotOfEntiereScreen();
        }

        /// <summary>
        /// Captures every monitor at once by copying from the virtual screen origin into a bitmap
        /// starting at 0,0. That origin can be negative when a monitor sits left of or above the
        /// primary one. SystemParameters values are doubles and are truncated to int.
        /// </summary>
        public static byte[] TakeScrenshotOfEntiereScreen()
        {
            var virtualScreenWidth = (int)SystemParameters.VirtualScreenWidth;
            var virtualScreenHeight = (int)SystemParameters.VirtualScreenHeight;
            var screenshot = new Bitmap(virtualScreenWidth, virtualScreenHeight);
            using (Graphics g = Graphics.FromImage(screenshot))
            {
                g.CopyFromScreen((int)SystemParameters.VirtualScreenLeft, (int)SystemParameters.VirtualScreenTop, 0, 0, new System.Drawing.Size(virtualScreenWidth, virtualScreenHeight));
            }

            using (var stream = new MemoryStream())
            {
                screenshot.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                return stream.ToArray();
            }
        }

        public void StartDrawing(Point initialPoint)
        {
            startPoint = initialPoint;
            mousePosition = initialPoint;
            IsDrawing = true;
            UpdateSelectionRectangle();
        }

        public void UpdateMousePosition(Point position)
        {
            // Moves outside a drag are ignored, so the rectangle only follows the mouse between
            // StartDrawing and CompleteDrawing.
            if (IsDrawing)
            {
                mousePosition = position;
                UpdateSelectionRectangle();
            }
        }

        public void CompleteDrawing()
        {
            IsDrawing = false;
            // Dimensions are truncated before the test. A click, or a drag under one unit wide or
            // tall (say 0.6), therefore leaves CapturedImage and DialogResult untouched.
            if ((int)RectangleWidth != 0 && (int)RectangleHeight != 0)
            {
                CapturedImage = CropBaseImage();
                DialogResult = true;
            }
        }

        private void UpdateSelectionRectangle()
        {
            var rectangle = GetDrawnRectangle();
            RectangleMargin = new Thickness(rectangle.Left, rectangle.Top, 0, 0);
            RectangleWidth = rectangle.Width;
            RectangleHeight = rectangle.Height;
        }

        /// <summary>
        /// Normalises the drag so it works in any direction. For example, start (50.7, 20) and
        /// mouse (10.2, 80.9) give left 10.2, top 20, width 40.5 and height 60.9.
        /// </summary>
        private Rect GetDrawnRectangle()
        {
            double x = System.Math.Min(startPoint.X, mousePosition.X);
            double y = System.Math.Min(startPoint.Y, mousePosition.Y);
            double width = System.Math.Abs(startPoint.X - mousePosition.X);
            double height = System.Math.Abs(startPoint.Y - mousePosition.Y);
            return new Rect(new Point(x, y), new System.Windows.Size(width, height));
        }

        private byte[] CropBaseImage()
        {
            System.Drawing.Image image;
            // BaseImage is decoded and copied into a fresh Bitmap inside the using blocks, because
            // an image from Image.FromStream depends on its stream staying open.
            using (var ms = new MemoryStream(BaseImage))
            {
                using (var source = System.Drawing.Image.FromStream(ms))
                {
                    image = new Bitmap(source);
                }
            }

            var drawnRectangle = GetDrawnRectangle();
            // Selection coordinates are used directly as pixel coordinates in the screenshot,
            // truncated. The example above crops x 10, y 20, 40 by 60 pixels.
            var cropRectangle = new Rectangle((int)drawnRectangle.Left, (int)drawnRectangle.Top, (int)drawnRectangle.Width, (int)drawnRectangle.Height);
            var cropped = new Bitmap(cropRectangle.Width, cropRectangle.Height);
            using (Graphics g = Graphics.FromImage(cropped))
            {
                g.DrawImage(image, new Rectangle(0, 0, cropped.Width, cropped.Height), cropRectangle, GraphicsUnit.Pixel);
            }

            using (var ms = new MemoryStream())
            {
                cropped.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return ms.ToArray();
            }
        }
    }
}
