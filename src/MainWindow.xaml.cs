using System.Windows;
using System.Windows.Controls;
using AthenaADPush.ViewModels;

namespace AthenaADPush;

public partial class MainWindow : Window
{
    private readonly MainViewModel _viewModel = new();

    public MainWindow()
    {
        InitializeComponent();
        DataContext = _viewModel;
    }

    // PasswordBox.Password is not a dependency property, so it can't be bound.
    private void OnPasswordChanged(object sender, RoutedEventArgs e)
    {
        _viewModel.Password = ((PasswordBox)sender).Password;
    }
}
