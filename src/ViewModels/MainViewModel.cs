using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AthenaADPush.Models;
using AthenaADPush.Services;

namespace AthenaADPush.ViewModels;

public partial class MainViewModel : ObservableObject
{
    private readonly IAdDiscoveryService _adDiscoveryService;

    public ComputerListViewModel ComputerList { get; }
    public PushViewModel Push { get; }

    [ObservableProperty]
    private string _msiPath = string.Empty;

    [ObservableProperty]
    private string _registrationToken = string.Empty;

    /// <summary>
    /// Starts with one empty row, and RemoveServerUrl never removes the last one, so the server
    /// list always has at least one entry.
    /// </summary>
    public ObservableCollection<PushConfiguration.ServerEntry> ServerUrls { get; } = new()
    {
        new PushConfiguration.ServerEntry()
    };

    [ObservableProperty]
    private string _domain = string.Empty;

    [ObservableProperty]
    private string _username = string.Empty;

    [ObservableProperty]
    private string _password = string.Empty;

    [ObservableProperty]
    private int _maxConcurrency = 5;

    /// <summary>
    /// Services are built here by hand. One push service instance is handed to PushViewModel and
    /// used for every run.
    /// </summary>
    public MainViewModel()
    {
        _adDiscoveryService = new AdDiscoveryService();
        var fileService = new RemoteFileService();
        var wmiManager = new WmiServiceManager();
        var winrmManager = new WinRmServiceManager();
        var agentPushService = new AgentPushService(fileService, wmiManager, winrmManager);

        ComputerList = new ComputerListViewModel();
        Push = new PushViewModel(agentPushService);
    }

    public bool CanDiscover => !ComputerList.IsDiscovering;

    [RelayCommand(CanExecute = nameof(CanDiscover))]
    private async Task DiscoverComputersAsync()
    {
        // Set IsDiscovering before notifying, so CanDiscover reads false and the command stays
        // disabled while the search runs.
        ComputerList.IsDiscovering = true;
        ComputerList.StatusMessage = "Discovering AD computers...";
        DiscoverComputersCommand.NotifyCanExecuteChanged();

        try
        {
            IReadOnlyList<AdComputer> computers = await _adDiscoveryService.DiscoverComputersAsync(
                Domain.Length > 0 ? Domain : null);
            ComputerList.SetComputers(computers);
            ComputerList.StatusMessage = $"Found {computers.Count} computers";
        }
        catch (Exception ex)
        {
            // Failures only change the status text; the previously loaded computer list is left as
            // it was.
            ComputerList.StatusMessage = $"Discovery failed: {ex.Message}";
        }
        finally
        {
            // This runs in finally so the command is re-enabled after failures too.
            ComputerList.IsDiscovering = false;
            DiscoverComputersCommand.NotifyCanExecuteChanged();
        }
    }

    [RelayCommand]
    private void BrowseMsi()
    {
        var dialog = new Microsoft.Win32.OpenFileDialog
        {
            Filter = "MSI packages (*.msi)|*.msi",
            Title = "Select Hermes Agent MSI Installer"
        };
        if (dialog.ShowDialog() == true)
        {
            MsiPath = dialog.FileName;
        }
    }

    [RelayCommand]
    private void AddServerUrl()
    {
        ServerUrls.Add(new PushConfiguration.ServerEntry());
    }

    [RelayCommand]
    private void RemoveServerUrl(PushConfiguration.ServerEntry entry)
    {
        // Keeps at least one server row; a request to remove the last one is ignored.
        if (ServerUrls.Count > 1)
        {
            ServerUrls.Remove(entry);
        }
    }

    // Disabled while the push it awaits runs, so the targets are not replaced mid-run.
    [RelayCommand]
    private async Task PushToSelectedAsync()
    {
        Push.PrepareTargets(ComputerList.SelectedComputers);
        await Push.StartPushCommand.ExecuteAsync(BuildConfiguration());
    }

    public PushConfiguration BuildConfiguration()
    {
        // ToList copies the list, so later adds and removes in the UI don't change this
        // configuration. The entry objects themselves are still shared.
        return new PushConfiguration
        {
            MsiPath = MsiPath,
            RegistrationToken = RegistrationToken,
            Servers = ServerUrls.ToList(),
            Domain = Domain,
            Username = Username,
            Password = Password,
            MaxConcurrency = MaxConcurrency
        };
    }
}
