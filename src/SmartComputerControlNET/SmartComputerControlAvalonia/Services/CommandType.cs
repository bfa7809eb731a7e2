namespace SmartComputerControlAvalonia.Services;

public enum CommandType { Shutdown, Restart, Sleep, Lock, Mute, Volume }
