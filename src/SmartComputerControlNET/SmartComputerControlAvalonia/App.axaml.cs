using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using SmartComputerControlAvalonia.Services;
using SmartComputerControlAvalonia.Views;

namespace SmartComputerControlAvalonia;

public partial class App : Application
{
    public static AppConfig Config { get; set; } = new();
    public static AutostartService Autostart { get; } = new();
    public static CommandExecutor Commands { get; } = new();
    public static FolderWatcher Watcher { get; } = new();

    public override void Initialize() => AvaloniaXamlLoader.Load(this);

    public override void OnFrameworkInitializationCompleted()
    {
        // Impostazioni salvate, poi monitoraggio della cartella
        Config = AppConfig.Load();
        Commands.DebugMode = Config.DebugMode;
        Watcher.Restart();

        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            desktop.MainWindow = new MainWindow();

        base.OnFrameworkInitializationCompleted();
    }
}
