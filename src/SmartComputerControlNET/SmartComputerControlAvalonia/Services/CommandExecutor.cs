using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Avalonia.Threading;
using SmartComputerControlAvalonia.Views;

namespace SmartComputerControlAvalonia.Services;

/// <summary>Esegue i comandi con il comando del sistema operativo, dopo la conferma per spegnimento e riavvio.</summary>
public class CommandExecutor
{
    /// <summary>Modalita' test: stampa il comando invece di eseguirlo.</summary>
    public bool DebugMode { get; set; }

    public async Task Execute(ParsedCommand cmd)
    {
        if (cmd.Type is CommandType.Shutdown or CommandType.Restart && App.Config.MostraConferma
            && !await Dispatcher.UIThread.InvokeAsync(() => Confirm(cmd)))
        {
            Console.WriteLine($"{cmd.DisplayName} annullato.");
            return;
        }

        var command = OsCommand(cmd);
        if (DebugMode)
        {
            Console.WriteLine($"[Modalità test] {string.Join(" ", command)}");
            return;
        }
        using var process = Process.Start(command[0], command[1..]);
        await process.WaitForExitAsync();
    }

    private static async Task<bool> Confirm(ParsedCommand cmd)
    {
        var window = new ShutdownConfirmWindow(App.Config.SecondiConferma, cmd);
        var closed = new TaskCompletionSource();
        window.Closed += (_, _) => closed.SetResult();
        window.Show();
        await closed.Task;
        return window.ShouldShutdown;
    }

    private static string[] OsCommand(ParsedCommand cmd)
    {
        if (OperatingSystem.IsWindows())
            return cmd.Type switch
            {
                CommandType.Shutdown => ["shutdown", "/s", "/t", "0"],
                CommandType.Restart => ["shutdown", "/r", "/t", "0"],
                CommandType.Sleep => ["rundll32.exe", "powrprof.dll,SetSuspendState", "0,1,0"],
                CommandType.Lock => ["rundll32.exe", "user32.dll,LockWorkStation"],
                // Tasti multimediali: 173 muto, 174 volume giu', 175 volume su (2% ogni pressione)
                CommandType.Mute => ["powershell", "-Command", "(New-Object -ComObject WScript.Shell).SendKeys([char]173)"],
                _ => ["powershell", "-Command",
                    "$s = New-Object -ComObject WScript.Shell; for ($i = 0; $i -lt 50; $i++) { $s.SendKeys([char]174) }; "
                    + $"for ($i = 0; $i -lt {cmd.Volume / 2}; $i++) {{ $s.SendKeys([char]175) }}"],
            };
        if (OperatingSystem.IsMacOS())
            return cmd.Type switch
            {
                CommandType.Shutdown => ["osascript", "-e", "tell application \"System Events\" to shut down"],
                CommandType.Restart => ["osascript", "-e", "tell application \"System Events\" to restart"],
                CommandType.Sleep => ["pmset", "sleepnow"],
                CommandType.Lock => ["pmset", "displaysleepnow"],
                CommandType.Mute => ["osascript", "-e", "set volume output muted true"],
                _ => ["osascript", "-e", $"set volume output volume {cmd.Volume}"],
            };
        return cmd.Type switch
        {
            CommandType.Shutdown => ["systemctl", "poweroff"],
            CommandType.Restart => ["systemctl", "reboot"],
            CommandType.Sleep => ["systemctl", "suspend"],
            CommandType.Lock => ["loginctl", "lock-session"],
            CommandType.Mute => ["pactl", "set-sink-mute", "@DEFAULT_SINK@", "1"],
            _ => ["pactl", "set-sink-volume", "@DEFAULT_SINK@", $"{cmd.Volume}%"],
        };
    }
}
