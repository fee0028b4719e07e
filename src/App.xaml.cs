using System.Windows;

namespace AthenaADPush;

public partial class App : Application
{
}
