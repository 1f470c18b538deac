/*
 * The image area of the edit screen. It shows the bound image, hosts the crop editor, turns mouse,
 * wheel, size and key input into the events the view model handles, and lets the view model draw
 * in its OnRender.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ImageEditViewModule.View
{
    public partial class ImageCropView : UserControl, IDisposable
    {
        private readonly List<Action<DrawingContext>> _renderHandlers = new List<Action<DrawingContext>>();

        public event Action<double, Point> OnMouseWheelEvent;
        public event Action<Point, MouseDragType, MouseDragType?> OnMouseEvent;
        public event Action OnViewSizeChangedEvent;
        public event Action OnKeyDownEvent;

        public ImageCropView()
        {
            InitializeComponent();
            SizeChanged += (s, e) => OnViewSizeChangedEvent?.Invoke();
        }

        public void AddOnRenderEvent(Action<DrawingContext> handler)
        {
            _renderHandlers.Add(handler);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            foreach (var handler in _renderHandlers)
                handler(drawingContext);
        }

        public void UpdateUI(bool isUpdateLayout)
        {
            InvalidateVisual();
            foreach (UIElement child in RootCanvas.Children)
                child.InvalidateVisual();
            if (isUpdateLayout)
                UpdateLayout();
        }

        public void AddCropEditor(CropEditor editor, double left, double top, double width, double height)
        {
            if (!RootCanvas.Children.Contains(editor))
                RootCanvas.Children.Add(editor);
            refresh(editor, left, top, width, height, true);
        }

        public void refresh(CropEditor editor, double left, double top, double width, double height, bool updateUI)
        {
            editor.ImageArea = new Rect(left, top, width, height);
            editor.Width = ActualWidth;
            editor.Height = ActualHeight;
            editor.InvalidateVisual();
            UpdateUI(updateUI);
        }

        public void ClearCropEditor(CropEditor editor)
        {
            RootCanvas.Children.Remove(editor);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            OnMouseWheelEvent?.Invoke(e.Delta > 0 ? 1.1 : 1 / 1.1, e.GetPosition(this));
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            Focus();
            Point point = e.GetPosition(this);
            if (e.ChangedButton == MouseButton.Left)
            {
                CaptureMouse();
                OnMouseEvent?.Invoke(point, e.ClickCount == 2 ? MouseDragType.DoubleClick : MouseDragType.LeftPress, null);
            }
            else if (e.ChangedButton == MouseButton.Middle)
            {
                CaptureMouse();
                OnMouseEvent?.Invoke(point, MouseDragType.MiddleRelease, MouseDragType.LeftPress);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            Point point = e.GetPosition(this);
            if (e.LeftButton == MouseButtonState.Pressed)
                OnMouseEvent?.Invoke(point, MouseDragType.LeftDrag, null);
            else if (e.MiddleButton == MouseButtonState.Pressed)
                OnMouseEvent?.Invoke(point, MouseDragType.MiddleRelease, MouseDragType.LeftDrag);
            else
                OnMouseEvent?.Invoke(point, MouseDragType.Move, null);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(this);
            ReleaseMouseCapture();
            if (e.ChangedButton == MouseButton.Left)
                OnMouseEvent?.Invoke(point, MouseDragType.LeftRelease, null);
            else if (e.ChangedButton == MouseButton.Middle)
                OnMouseEvent?.Invoke(point, MouseDragType.MiddleRelease, MouseDragType.LeftRelease);
            else if (e.ChangedButton == MouseButton.Right)
                OnMouseEvent?.Invoke(point, MouseDragType.RightClick, null);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            OnKeyDownEvent?.Invoke();
        }

        public void Dispose()
        {
            _renderHandlers.Clear();
            OnMouseWheelEvent = null;
            OnMouseEvent = null;
            OnViewSizeChangedEvent = null;
            OnKeyDownEvent = null;
        }
    }
}
