using CommunityToolkit.Mvvm.ComponentModel;

namespace AthenaADPush.Models;

// Observable, so the target grid shows each change as the push runs.
public partial class PushTarget : ObservableObject
{
    public string ComputerName { get; init; } = string.Empty;

    [ObservableProperty]
    private PushStatus _status = PushStatus.Pending;

    [ObservableProperty]
    private string _message = string.Empty;
}
