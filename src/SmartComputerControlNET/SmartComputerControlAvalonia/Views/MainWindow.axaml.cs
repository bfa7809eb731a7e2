/*
 * Shows the shared App.Config settings and autostart state, and writes each edit back. The
 * constructor fills the controls from config while _initializing is true, so change handlers
 * triggered during filling return without saving. After that, each handler copies its control's
 * value into App.Config and calls Save. The folder picker also restarts App.Watcher, autostart
 * goes to App.Autostart instead of config, and debug mode is also set on App.Commands.
 */
using System.IO;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;

namespace SmartComputerControlAvalonia.Views;

public partial class MainWindow : Window
{
    private bool _initializing = true;

    public MainWindow()
    {
        InitializeComponent();

        LoadFromConfig();
        // Cleared only after every control holds its loaded value, so later edits are saved.
        _initializing = false;
    }

    private void LoadFromConfig()
    {
        CartellaBox.Text = App.Config.Path;
        NomeBox.Text = App.Config.ComputerName;
        PredefinitoCheck.IsChecked = App.Config.Predefinito;
        AutoavvioCheck.IsChecked = App.Autostart.IsEnabled();
        ConfermaCheck.IsChecked = App.Config.MostraConferma;
        SecondiBox.Value = App.Config.SecondiConferma;
        DebugCheck.IsChecked = App.Config.DebugMode;
    }

    private async void OnBrowseClicked(object? sender, RoutedEventArgs e)
    {
        var topLevel = TopLevel.GetTopLevel(this);
        if (topLevel == null) return;

        var folders = await topLevel.StorageProvider.OpenFolderPickerAsync(
            new FolderPickerOpenOptions { Title = "Seleziona la cartella monitorata", AllowMultiple = false });
        if (folders.Count > 0)
        {
            var path = folders[0].Path.LocalPath;
            // Only an existing local directory is accepted; otherwise nothing changes.
            if (Directory.Exists(path))
            {
                CartellaBox.Text = path;
                App.Config.Path = path;
                App.Config.Save();
                // The watcher is restarted after the new path is saved to config.
                App.Watcher.Restart();
            }
        }
    }

    private void OnNomeChanged(object? sender, TextChangedEventArgs e)
    {
        if (_initializing) return;
        App.Config.ComputerName = NomeBox.Text ?? "";
        App.Config.Save();
    }

    private void OnPredefinitoChanged(object? sender, RoutedEventArgs e)
    {
        if (_initializing) return;
        App.Config.Predefinito = PredefinitoCheck.IsChecked ?? false;
        App.Config.Save();
    }

    private void OnAutoavvioChanged(object? sender, RoutedEventArgs e)
    {
        if (_initializing) return;
        // Autostart is not stored in config; only true enables it, and false or null disables it.
        if (AutoavvioCheck.IsChecked == true)
            App.Autostart.Enable();
        else
            App.Autostart.Disable();
    }

    private void OnConfermaChanged(object? sender, RoutedEventArgs e)
    {
        if (_initializing) return;
        App.Config.MostraConferma = ConfermaCheck.IsChecked ?? false;
        App.Config.Save();
    }

    private void OnSecondiChanged(object? sender, NumericUpDownValueChangedEventArgs e)
    {
        if (_initializing) return;
        // A cleared field (null) is stored as 30, and fractions are truncated, so 12.7 becomes 12.
        App.Config.SecondiConferma = (int)(e.NewValue ?? 30);
        App.Config.Save();
    }

    private void OnDebugChanged(object? sender, RoutedEventArgs e)
    {
        if (_initializing) return;
        var enabled = DebugCheck.IsChecked ?? false;
        App.Config.DebugMode = enabled;
        App.Config.Save();
        // The flag is set on App.Commands directly, as well as in config.
        App.Commands.DebugMode = enabled;
    }
}
