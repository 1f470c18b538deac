/*
 * The image-edit window: a tool bar bound to the view model above the image area.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ImageEditViewModule;
using ImageEditViewModule.ViewModel;
using UtilityModule;

namespace ImageEditApp
{
    public partial class ImageEditWindow : Window
    {
        private readonly ImageEditViewModel _viewModel;

        public ImageEditWindow(ImageEditViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;
            OverlayBox.ItemsSource = CommonUtility.GetAllEnums<OverlayType>();
            viewModel.SetWindow(this);
            viewModel.LoadControlEvent(CropView);
            Closing += (s, e) => e.Cancel = !_viewModel.ViewCloseEvent();
        }

        private void Rotation_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.SelectedRotation = (RotationType)((Button)sender).Tag;
        }
    }
}
