using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using SmartComputerControlAvalonia.Services;
using SmartComputerControlAvalonia.Tests;
using SmartComputerControlAvalonia.Views;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(TestApp))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmartComputerControlAvalonia.Tests;

public class TestApp
{
    // Impostazioni in una cartella temporanea; stubs/bin al posto dei comandi veri
    public static AppBuilder BuildAvaloniaApp()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", SmartComputerControlTests.NewFolder());
        var stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../../stubs/bin"));
        Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        return AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
    }
}

public class SmartComputerControlTests
{
    private static string ConfigHome => Environment.GetEnvironmentVariable("XDG_CONFIG_HOME")!;

    public static string NewFolder() => Directory.CreateTempSubdirectory("scc").FullName;

    private static string UseConfig(bool mostraConferma)
    {
        App.Config = new AppConfig { Path = NewFolder(), ComputerName = "Win11", MostraConferma = mostraConferma };
        App.Commands.DebugMode = false;
        App.Watcher.Restart();
        var log = Path.Combine(NewFolder(), "stub.log");
        Environment.SetEnvironmentVariable("SCC_STUB_LOG", log);
        return log;
    }

    private static string ReadLog(string log) => File.Exists(log) ? File.ReadAllText(log) : "";

    private static async Task<bool> Eventually(Func<bool> condition)
    {
        for (var i = 0; i < 50 && !condition(); i++) await Task.Delay(100);
        return condition();
    }

    [AvaloniaFact]
    public async Task StartShowsSavedSettingsAndWatchesTheFolder()
    {
        var log = UseConfig(mostraConferma: true);
        var folder = NewFolder();
        Directory.CreateDirectory(Path.Combine(ConfigHome, "SmartComputerControl"));
        File.WriteAllText(Path.Combine(ConfigHome, "SmartComputerControl", "config.json"),
            $$"""{"Path":"{{folder}}","ComputerName":"Win11","Predefinito":true,"MostraConferma":false,"SecondiConferma":45,"DebugMode":true}""");

        Application.Current!.OnFrameworkInitializationCompleted();
        var window = new MainWindow();

        Assert.Equal(folder, window.FindControl<TextBox>("CartellaBox")!.Text);
        Assert.Equal("Win11", window.FindControl<TextBox>("NomeBox")!.Text);
        Assert.True(window.FindControl<CheckBox>("PredefinitoCheck")!.IsChecked);
        Assert.False(window.FindControl<CheckBox>("ConfermaCheck")!.IsChecked);
        Assert.Equal(45, window.FindControl<NumericUpDown>("SecondiBox")!.Value);
        Assert.True(window.FindControl<CheckBox>("DebugCheck")!.IsChecked);
        Assert.True(App.Commands.DebugMode);

        App.Commands.DebugMode = false;
        File.WriteAllText(Path.Combine(folder, "all.txt"), "lock");
        Assert.True(await Eventually(() => ReadLog(log) != ""));
    }

    [AvaloniaFact]
    public void EachChangeIsSavedAtOnce()
    {
        UseConfig(mostraConferma: true);
        var window = new MainWindow();
        void Saved(object expected, Func<AppConfig, object> read)
        {
            Dispatcher.UIThread.RunJobs();
            Assert.Equal(expected, read(AppConfig.Load()));
        }

        window.FindControl<TextBox>("NomeBox")!.Text = "MacSe";
        Saved("MacSe", c => c.ComputerName);
        window.FindControl<CheckBox>("PredefinitoCheck")!.IsChecked = true;
        Saved(true, c => c.Predefinito);
        window.FindControl<CheckBox>("ConfermaCheck")!.IsChecked = false;
        Saved(false, c => c.MostraConferma);
        window.FindControl<NumericUpDown>("SecondiBox")!.Value = 60;
        Saved(60, c => c.SecondiConferma);
        window.FindControl<CheckBox>("DebugCheck")!.IsChecked = true;
        Saved(true, c => c.DebugMode);
        Assert.True(App.Commands.DebugMode);
    }

    [AvaloniaFact]
    public void AutostartCheckCreatesAndRemovesTheEntry()
    {
        var check = new MainWindow().FindControl<CheckBox>("AutoavvioCheck")!;
        var entry = Path.Combine(ConfigHome, "autostart", "SmartComputerControl.desktop");

        check.IsChecked = true;
        Assert.Contains($"Exec=\"{Environment.ProcessPath}\"", File.ReadAllText(entry));
        Assert.True(App.Autostart.IsEnabled());

        check.IsChecked = false;
        Assert.False(File.Exists(entry));
        Assert.False(App.Autostart.IsEnabled());
    }

    [AvaloniaFact]
    public async Task WatchedFolderRunsOnlyFilesForThisComputer()
    {
        var log = UseConfig(mostraConferma: false);
        var first = App.Config.Path;
        File.WriteAllText(Path.Combine(first, "Other.txt"), "restart");
        File.WriteAllText(Path.Combine(first, "win11.txt"), "volume:30");

        Assert.True(await Eventually(() => !File.Exists(Path.Combine(first, "win11.txt")) && ReadLog(log) != ""));
        Assert.Equal("pactl set-sink-volume @DEFAULT_SINK@ 30%\n", ReadLog(log));
        Assert.True(File.Exists(Path.Combine(first, "Other.txt")));

        App.Config.Path = NewFolder();
        App.Watcher.Restart();
        // Dropbox sposta nella cartella i file completati
        File.WriteAllText(Path.Combine(App.Config.Path, "all.tmp"), "lock");
        File.Move(Path.Combine(App.Config.Path, "all.tmp"), Path.Combine(App.Config.Path, "all.txt"));
        Assert.True(await Eventually(() => ReadLog(log).EndsWith("loginctl lock-session\n")));
    }

    [AvaloniaTheory]
    [InlineData("Annulla", "")]
    [InlineData("Chiudi", "")]
    [InlineData("Riavvia subito", "systemctl reboot\n")]
    [InlineData("Attesa", "systemctl reboot\n")]
    public async Task ConfirmationWindowDecidesTheRestart(string action, string expectedLog)
    {
        var log = UseConfig(mostraConferma: true);
        App.Config.SecondiConferma = action == "Attesa" ? 1 : 30;
        ShutdownConfirmWindow? window = null;
        using var opened = Window.WindowOpenedEvent.AddClassHandler<ShutdownConfirmWindow>((w, _) => window = w);

        var run = App.Commands.Execute(new ParsedCommand(CommandType.Restart));
        Assert.True(await Eventually(() => window != null));
        if (action == "Chiudi")
            window!.Close();
        else
            window!.GetLogicalDescendants().OfType<Button>().FirstOrDefault(b => (string?)b.Content == action)
                ?.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

        Assert.Same(run, await Task.WhenAny(run, Task.Delay(5000)));
        Assert.Equal(expectedLog, ReadLog(log));
    }

    [AvaloniaFact]
    public async Task TestModePrintsTheCommandAndRunsNothing()
    {
        var log = UseConfig(mostraConferma: false);
        App.Commands.DebugMode = true;
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try { await App.Commands.Execute(new ParsedCommand(CommandType.Mute)); }
        finally { Console.SetOut(console); }

        Assert.Contains("pactl set-sink-mute @DEFAULT_SINK@ 1", output.ToString());
        Assert.Equal("", ReadLog(log));
    }

    [Theory]
    [InlineData("", "Spegnimento")]
    [InlineData("shutdown", "Spegnimento")]
    [InlineData(" RESTART\r\n", "Riavvio")]
    [InlineData("sleep", "Sospensione")]
    [InlineData("lock", "Blocco")]
    [InlineData("Mute", "Muto")]
    [InlineData("volume:0", "Volume 0%")]
    [InlineData("volume:100", "Volume 100%")]
    [InlineData("volume:150", null)]
    [InlineData("volume:abc", null)]
    [InlineData("reboot", null)]
    public void ParseReadsEachContent(string text, string? displayName) =>
        Assert.Equal(displayName, ParsedCommand.Parse(text)?.DisplayName);

    [Theory]
    [InlineData("WIN11.txt", false, true)]
    [InlineData("all.txt", false, true)]
    [InlineData("google.txt", false, false)]
    [InlineData("google.txt", true, true)]
    [InlineData("MacSe.txt", true, false)]
    [InlineData("Win11.tmp", false, false)]
    public void FileNameSaysWhichComputerActs(string fileName, bool predefinito, bool forThisComputer) =>
        Assert.Equal(forThisComputer,
            ParsedCommand.IsForThisComputer(fileName, new AppConfig { ComputerName = "Win11", Predefinito = predefinito }));
}
