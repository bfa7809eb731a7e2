using System;
using System.IO;
using System.Text.Json;

namespace SmartComputerControlAvalonia.Services;

/// <summary>Impostazioni del programma, salvate in &lt;ApplicationData&gt;/SmartComputerControl/config.json.</summary>
public class AppConfig
{
    public string Path { get; set; } = "";
    public string ComputerName { get; set; } = "";
    public bool Predefinito { get; set; }
    public bool MostraConferma { get; set; } = true;
    public int SecondiConferma { get; set; } = 30;
    public bool DebugMode { get; set; }

    private static string FilePath => System.IO.Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify),
        "SmartComputerControl", "config.json");

    public static AppConfig Load() =>
        File.Exists(FilePath) ? JsonSerializer.Deserialize<AppConfig>(File.ReadAllText(FilePath)) ?? new() : new();

    public void Save()
    {
        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(FilePath)!);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(this));
    }
}
