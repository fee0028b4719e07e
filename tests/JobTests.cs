/*
 * xUnit tests that drive the push through the view models against the fake remote computers, plus
 * MainViewModel's discovery, server rows and push-to-selected commands. xUnit makes a new JobTests
 * for each test, so every test gets its own fake and temp root.
 */
using AthenaADPush.Models;
using AthenaADPush.Services;
using AthenaADPush.Stubs;
using AthenaADPush.ViewModels;

namespace AthenaADPush.Tests;

public class JobTests
{
    private readonly FakeRemoteComputers _computers = new();

    private PushConfiguration Config(int maxConcurrency)
    {
        // The MSI sits under the fake's root, and each copy lands in a subfolder named after its
        // computer, as the check at 267 expects.
        string msi = Path.Combine(_computers.Root, "agent.msi");
        File.WriteAllText(msi, "msi");
        // The middle server entry has an empty Url, which the push drops from SERVER_URLS.
        return new PushConfiguration
        {
            MsiPath = msi, RegistrationToken = "tok-1", MaxConcurrency = maxConcurrency,
            Servers = { new() { Url = "https://a" }, new(), new() { Url = "https://b" } }
        };
    }

    private PushViewModel Push(params string[] names)
    {
        // Wmi and WinRm wrap the same fake, so both transports record into the same command lines
        // and counters.
        var push = new PushViewModel(new AgentPushService(_computers, _computers.Wmi, _computers.WinRm));
        push.PrepareTargets(names.Select(name => new AdComputer { Name = name }).ToList());
        return push;
    }

    [Fact]
    public async Task PushInstallsEverywhereFallsBackToWinRmAndFailsOnlyANonZeroCode()
    {
        // PC2's WMI call throws, so it must install through WinRM. PC3 returns 1603, and every
        // other computer returns the default 0.
        _computers.WmiUnreachable.Add("PC2");
        _computers.InstallCodes["PC3"] = 1603;
        var push = Push("PC1", "PC2", "PC3", "PC4");

        // A cap of two, with four targets, should keep the fake's highest running count at exactly
        // 2 (checked at 271).
        await push.StartPushCommand.ExecuteAsync(Config(2));

        Assert.Equal(new[] { PushStatus.Success, PushStatus.Success, PushStatus.Failed, PushStatus.Success },
            push.Targets.Select(t => t.Status));
        Assert.Contains("1603", push.Targets[2].Message);
        Assert.Equal((3, 1), (push.SuccessCount, push.FailedCount));
        Assert.All(push.Targets, t => Assert.True(File.Exists(Path.Combine(_computers.Root, t.ComputerName, "agent.msi"))));
        // Traced from the service: the fake's remote path, token "tok-1" and the two non-blank
        // URLs joined by a comma, prefixed with the transport that ran it.
        Assert.Equal(@"WMI msiexec /i ""C:\Windows\Temp\agent.msi"" /qn REGISTRATION_TOKEN=""tok-1"" SERVER_URLS=""https://a,https://b""",
            _computers.CommandLines["PC1"]);
        Assert.StartsWith("WinRM msiexec", _computers.CommandLines["PC2"]);
        Assert.Equal(2, _computers.MostRunningAtOnce);
    }

    [Fact]
    public async Task CancelPushEndsTheRunWithUnfinishedTargetsFailed()
    {
        // PC1's install runs until cancelled and holds the only slot, so PC2 is still waiting.
        _computers.WaitsForCancel.Add("PC1");
        var push = Push("PC1", "PC2");

        // Not awaited. PC1's wait, copy and WMI call run synchronously until the endless delay, so
        // PC1 already shows InProgress.
        Task run = push.StartPushCommand.ExecuteAsync(Config(1));
        Assert.Equal(PushStatus.InProgress, push.Targets[0].Status);
        // Cancelling ends PC1's delay with no WinRM retry, and PC2 is cancelled while still queued
        // for the slot.
        push.CancelPushCommand.Execute(null);
        await run;

        // Both messages come from cancellation exceptions, whose texts contain "cancel".
        Assert.All(push.Targets, t => Assert.Contains("cancel", t.Message));
        Assert.Equal(2, push.FailedCount);
        Assert.False(push.IsPushing);
    }

    [Fact]
    public async Task DiscoveryFailureKeepsTheListAndEnablesTheCommandAgain()
    {
        // No Active Directory here, so discovery takes its own failure path.
        var vm = new MainViewModel { Domain = "corp.example" };
        var shown = new AdComputer();
        vm.ComputerList.SetComputers(new[] { shown });

        await vm.DiscoverComputersCommand.ExecuteAsync(null);

        Assert.StartsWith("Discovery failed: ", vm.ComputerList.StatusMessage);
        Assert.Same(shown, Assert.Single(vm.ComputerList.Computers));
        Assert.True(vm.DiscoverComputersCommand.CanExecute(null));
    }

    [Fact]
    public void ServerRowsKeepOneAndTheConfigurationCopiesThem()
    {
        var vm = new MainViewModel
        {
            MsiPath = "a.msi", RegistrationToken = "t", Domain = "D", Username = "u", Password = "p", MaxConcurrency = 3
        };
        // The server list starts with one row. Removing both rows should leave only the added one,
        // because the last row is kept.
        var first = vm.ServerUrls[0];
        vm.AddServerUrlCommand.Execute(null);
        var added = vm.ServerUrls[1];

        vm.RemoveServerUrlCommand.Execute(first);
        vm.RemoveServerUrlCommand.Execute(added);
        var config = vm.BuildConfiguration();
        vm.AddServerUrlCommand.Execute(null);

        // The configuration holds the same entry objects but in its own list, so the row added at
        // 320 does not appear in it.
        Assert.Same(added, Assert.Single(config.Servers));
        Assert.Equal(("a.msi", "t", "D", "u", "p", 3),
            (config.MsiPath, config.RegistrationToken, config.Domain, config.Username, config.Password, config.MaxConcurrency));
    }

    [Fact]
    public async Task PushGoesToTheTickedOfTheShownComputersAndEachFailsWithItsReason()
    {
        // The real services: the MSI is missing, so each copy fails.
        var vm = new MainViewModel { MsiPath = Path.Combine(Path.GetTempPath(), "missing-agent.msi") };
        vm.ComputerList.SetComputers(new[] { new AdComputer { Name = "OLD", IsSelected = true } });
        // This replaces OLD. Only the ticked PC1 and PC3 should become targets, and the unticked
        // computer is skipped.
        vm.ComputerList.SetComputers(new[]
        {
            new AdComputer { Name = "PC1", IsSelected = true }, new AdComputer(), new AdComputer { Name = "PC3", IsSelected = true }
        });

        await vm.PushToSelectedCommand.ExecuteAsync(null);

        Assert.Equal(3, vm.ComputerList.Computers.Count);
        Assert.Equal(new[] { "PC1", "PC3" }, vm.Push.Targets.Select(t => t.ComputerName));
        Assert.All(vm.Push.Targets, t => Assert.Contains("missing-agent.msi", t.Message));
        // Two targets, both failed, and both counted as completed.
        Assert.Equal((2, 2, 2), (vm.Push.TotalCount, vm.Push.FailedCount, vm.Push.CompletedCount));
    }
}
