using System.Windows;
using System.Windows.Controls;
using AthenaADPush.ViewModels;

namespace AthenaADPush;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
        DataContext = new MainViewModel();
    }

    // PasswordBox.Password is not a dependency property, so it can't be bound.
    private void OnPasswordChanged(object sender, RoutedEventArgs e)
    {
        ((MainViewModel)DataContext).Password = ((PasswordBox)sender).Password;
    }
}
