using CommunityToolkit.Mvvm.ComponentModel;

namespace AthenaADPush.Models;

/// <summary>
/// Status and Message are observable so the target grid shows each change while the push runs.
/// </summary>
public partial class PushTarget : ObservableObject
{
    public string ComputerName { get; init; } = string.Empty;

    [ObservableProperty]
    private PushStatus _status = PushStatus.Pending;

    [ObservableProperty]
    private string _message = string.Empty;
}
