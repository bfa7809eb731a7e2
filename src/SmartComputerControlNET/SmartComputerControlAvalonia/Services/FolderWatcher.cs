using System;
using System.IO;
using System.Threading.Tasks;

namespace SmartComputerControlAvalonia.Services;

/// <summary>Monitora App.Config.Path: i file .txt per questo computer vengono letti, cancellati ed eseguiti.</summary>
public class FolderWatcher
{
    private FileSystemWatcher? _watcher;

    public void Restart()
    {
        _watcher?.Dispose();
        _watcher = null;
        if (!Directory.Exists(App.Config.Path)) return;

        _watcher = new FileSystemWatcher(App.Config.Path, "*.txt");
        _watcher.Created += OnFileArrived;
        // Dropbox sposta nella cartella i file completati
        _watcher.Renamed += OnFileArrived;
        _watcher.EnableRaisingEvents = true;
    }

    private async void OnFileArrived(object sender, FileSystemEventArgs e)
    {
        if (!ParsedCommand.IsForThisComputer(e.Name ?? "", App.Config)) return;
        try
        {
            // Attende che chi scrive il file abbia finito
            await Task.Delay(500);
            var text = await File.ReadAllTextAsync(e.FullPath);
            // Cancellato subito: IFTTT potra' ricreare lo stesso nome e il comando non si ripete
            File.Delete(e.FullPath);

            var cmd = ParsedCommand.Parse(text);
            if (cmd == null)
                Console.WriteLine($"Comando sconosciuto in {e.Name}: '{text.Trim()}'");
            else
                await App.Commands.Execute(cmd);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Errore con {e.Name}: {ex.Message}");
        }
    }
}
