/*
 * Crop overlay of the edit screen, in the crop view's coordinates. A drag draws the crop area inside
 * ImageArea (kept to the selected ratio); the area's center moves it and its corners resize it.
 * Outside the area the image is darkened.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace ImageEditViewModule
{
    public class CropEditor : FrameworkElement, IDisposable
    {
        private const double HitSize = 8;
        private const double MinSize = 5;

        private CropRatioType _selectedCropType;
        private Point _anchor;
        private Point _moveStart;
        private Rect _moveStartRect;
        private bool _isDragging;

        public event Action CropChangedEvent;
        public event Action ClearCropAreaEvent;

        public Rect ImageArea { get; set; }
        public Rect CropRect { get; private set; }
        public bool IsCropAreaCreated { get; private set; }
        public HitItemEditType SelectedEditType { get; private set; }

        public CropRatioType SelectedCropType
        {
            get => _selectedCropType;
            set
            {
                _selectedCropType = value;
                if (IsCropAreaCreated)
                {
                    // Keeps the top-left corner and refits the area to the new ratio.
                    _anchor = CropRect.TopLeft;
                    CropRect = RectFromAnchor(CropRect.BottomRight);
                    CropChangedEvent?.Invoke();
                }
                InvalidateVisual();
            }
        }

        public CropEditor(CropRatioType cropType)
        {
            _selectedCropType = cropType;
            IsHitTestVisible = false;
        }

        public void CreateCropView(Point point)
        {
            _anchor = Clamp(point);
            CropRect = new Rect(_anchor, _anchor);
            SelectedEditType = HitItemEditType.Corner1;
            _isDragging = true;
        }

        public bool CheckDetectHit(Point point)
        {
            SelectedEditType = HitItemEditType.None;
            if (!IsCropAreaCreated) return false;

            Rect r = CropRect;
            if (Near(point, r.TopLeft) || Near(point, r.BottomRight))
                SelectedEditType = HitItemEditType.Corner1;
            else if (Near(point, r.TopRight) || Near(point, r.BottomLeft))
                SelectedEditType = HitItemEditType.Corner2;
            else if (r.Contains(point))
                SelectedEditType = HitItemEditType.Center;
            return SelectedEditType != HitItemEditType.None;
        }

        public void StartMoveCropEditor(Point point)
        {
            _moveStart = point;
            _moveStartRect = CropRect;
            _isDragging = true;
            if (SelectedEditType == HitItemEditType.Corner1 || SelectedEditType == HitItemEditType.Corner2)
            {
                // The corner opposite the one pressed stays in place.
                Rect r = CropRect;
                Point[] corners = { r.TopLeft, r.TopRight, r.BottomRight, r.BottomLeft };
                int nearest = 0;
                for (int i = 1; i < 4; i++)
                    if ((corners[i] - point).Length < (corners[nearest] - point).Length) nearest = i;
                _anchor = corners[(nearest + 2) % 4];
            }
        }

        public void MoveCropEditor(Point point)
        {
            if (!_isDragging) return;

            if (SelectedEditType == HitItemEditType.Center)
            {
                Vector offset = point - _moveStart;
                double x = Math.Max(ImageArea.Left, Math.Min(ImageArea.Right - _moveStartRect.Width, _moveStartRect.X + offset.X));
                double y = Math.Max(ImageArea.Top, Math.Min(ImageArea.Bottom - _moveStartRect.Height, _moveStartRect.Y + offset.Y));
                CropRect = new Rect(x, y, _moveStartRect.Width, _moveStartRect.Height);
            }
            else if (SelectedEditType != HitItemEditType.None)
            {
                CropRect = RectFromAnchor(point);
            }
            InvalidateVisual();
        }

        public void EndCropViewMove()
        {
            if (!_isDragging) return;
            _isDragging = false;

            if (CropRect.Width < MinSize || CropRect.Height < MinSize)
            {
                IsCropAreaCreated = false;
                CropRect = Rect.Empty;
                SelectedEditType = HitItemEditType.None;
                ClearCropAreaEvent?.Invoke();
            }
            else
            {
                IsCropAreaCreated = true;
                CropChangedEvent?.Invoke();
            }
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (!IsCropAreaCreated && !_isDragging) return;

            var mask = new CombinedGeometry(GeometryCombineMode.Exclude, new RectangleGeometry(ImageArea), new RectangleGeometry(CropRect));
            drawingContext.DrawGeometry(new SolidColorBrush(Color.FromArgb(0x99, 0, 0, 0)), null, mask);
            drawingContext.DrawRectangle(null, new Pen(Brushes.White, 1), CropRect);
            foreach (Point corner in new[] { CropRect.TopLeft, CropRect.TopRight, CropRect.BottomRight, CropRect.BottomLeft })
                drawingContext.DrawRectangle(Brushes.White, null, new Rect(corner.X - 3, corner.Y - 3, 6, 6));
        }

        public void Dispose()
        {
            CropChangedEvent = null;
            ClearCropAreaEvent = null;
        }

        /// <summary>
        /// Area between the anchor and the point, kept to the ratio and inside ImageArea.
        /// </summary>
        private Rect RectFromAnchor(Point point)
        {
            point = Clamp(point);
            double w = Math.Abs(point.X - _anchor.X);
            double h = Math.Abs(point.Y - _anchor.Y);
            double ratio = Ratio();
            if (ratio > 0)
            {
                // The longer side of the drag sets the size, then both shrink to stay inside.
                if (w / ratio > h) h = w / ratio; else w = h * ratio;
                double maxW = point.X >= _anchor.X ? ImageArea.Right - _anchor.X : _anchor.X - ImageArea.Left;
                double maxH = point.Y >= _anchor.Y ? ImageArea.Bottom - _anchor.Y : _anchor.Y - ImageArea.Top;
                double shrink = Math.Min(1, Math.Min(maxW / w, maxH / h));
                if (!double.IsNaN(shrink)) { w *= shrink; h *= shrink; }
            }
            double x = point.X >= _anchor.X ? _anchor.X : _anchor.X - w;
            double y = point.Y >= _anchor.Y ? _anchor.Y : _anchor.Y - h;
            return new Rect(x, y, w, h);
        }

        private double Ratio()
        {
            switch (_selectedCropType)
            {
                case CropRatioType.Ratio1To1: return 1;
                case CropRatioType.Ratio4To3: return 4.0 / 3;
                case CropRatioType.Ratio16To9: return 16.0 / 9;
                default: return 0;
            }
        }

        private Point Clamp(Point point)
        {
            return new Point(Math.Max(ImageArea.Left, Math.Min(ImageArea.Right, point.X)),
                             Math.Max(ImageArea.Top, Math.Min(ImageArea.Bottom, point.Y)));
        }

        private static bool Near(Point a, Point b)
        {
            return Math.Abs(a.X - b.X) <= HitSize && Math.Abs(a.Y - b.Y) <= HitSize;
        }
    }
}
