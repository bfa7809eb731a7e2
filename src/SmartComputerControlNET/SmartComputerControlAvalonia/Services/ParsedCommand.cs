using System;

namespace SmartComputerControlAvalonia.Services;

/// <summary>Comando letto dal contenuto di un file .txt (Volume solo per CommandType.Volume).</summary>
public record ParsedCommand(CommandType Type, int Volume = 0)
{
    public string DisplayName => Type switch
    {
        CommandType.Shutdown => "Spegnimento",
        CommandType.Restart => "Riavvio",
        CommandType.Sleep => "Sospensione",
        CommandType.Lock => "Blocco",
        CommandType.Mute => "Muto",
        _ => $"Volume {Volume}%",
    };

    /// <summary>"" o shutdown, restart, sleep, lock, mute, volume:N (0-100); altrimenti null.</summary>
    public static ParsedCommand? Parse(string text)
    {
        var t = text.Trim().ToLowerInvariant();
        if (t.StartsWith("volume:"))
            return int.TryParse(t[7..], out var volume) && volume is >= 0 and <= 100
                ? new ParsedCommand(CommandType.Volume, volume)
                : null;
        return t switch
        {
            "" or "shutdown" => new ParsedCommand(CommandType.Shutdown),
            "restart" => new ParsedCommand(CommandType.Restart),
            "sleep" => new ParsedCommand(CommandType.Sleep),
            "lock" => new ParsedCommand(CommandType.Lock),
            "mute" => new ParsedCommand(CommandType.Mute),
            _ => null,
        };
    }

    /// <summary>Il file è per questo computer: &lt;nome&gt;.txt, all.txt, o google.txt se predefinito.</summary>
    public static bool IsForThisComputer(string fileName, AppConfig config)
    {
        if (!fileName.EndsWith(".txt", StringComparison.OrdinalIgnoreCase)) return false;
        var name = fileName[..^4];
        return (config.ComputerName != "" && name.Equals(config.ComputerName, StringComparison.OrdinalIgnoreCase))
            || name.Equals("all", StringComparison.OrdinalIgnoreCase)
            || (config.Predefinito && name.Equals("google", StringComparison.OrdinalIgnoreCase));
    }
}
