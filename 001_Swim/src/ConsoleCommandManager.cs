using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's developer console commands. Code registers a command by name with the action that
/// runs it; a typed line "name arguments" runs the command with the text after the name.
/// </summary>
public static class ConsoleCommandManager
{
    private class ConsoleCommand
    {
        public string name;
        public string description;
        public Action action;
        public Action<string> actionWithArgs;

        public Delegate Handler
        {
            get { return (actionWithArgs != null) ? (Delegate)actionWithArgs : action; }
        }
    }

    // Names are matched ignoring case; a second registration of a name replaces the first.
    private static readonly Dictionary<string, ConsoleCommand> _commands = new Dictionary<string, ConsoleCommand>(StringComparer.OrdinalIgnoreCase);

    /// <summary>Registers a command that takes no arguments; typed arguments are ignored.</summary>
    public static void RegisterConsoleCommand(string name, Action action, string description)
    {
        ConsoleCommand command = new ConsoleCommand();
        command.name = name;
        command.description = description;
        command.action = action;
        _commands[name] = command;
    }

    /// <summary>Registers a command that gets the text typed after its name (empty when none).</summary>
    public static void RegisterConsoleCommand(string name, Action<string> action, string description)
    {
        ConsoleCommand command = new ConsoleCommand();
        command.name = name;
        command.description = description;
        command.actionWithArgs = action;
        _commands[name] = command;
    }

    /// <summary>
    /// Runs a typed line: the first word names the command, the rest (trimmed) is its argument
    /// text. Returns false when the line names no registered command, or a command whose object
    /// has been destroyed; the known commands are then logged.
    /// </summary>
    public static bool RunConsoleCommand(string line)
    {
        string trimmed = (line ?? string.Empty).Trim();
        if (trimmed.Length == 0)
        {
            return false;
        }

        string name = trimmed;
        string args = string.Empty;
        int separator = trimmed.IndexOfAny(new char[] { ' ', '\t' });
        if (separator >= 0)
        {
            name = trimmed.Substring(0, separator);
            args = trimmed.Substring(separator + 1).Trim();
        }

        ConsoleCommand command;
        if (!_commands.TryGetValue(name, out command))
        {
            Debug.LogWarning("Console: unknown command '" + name + "'");
            logCommands();
            return false;
        }

        // A command registered by a scene object goes with it when the object is destroyed.
        UnityEngine.Object owner = command.Handler.Target as UnityEngine.Object;
        if (!ReferenceEquals(owner, null) && owner == null)
        {
            _commands.Remove(name);
            Debug.LogWarning("Console: command '" + name + "' is gone with the object that registered it");
            logCommands();
            return false;
        }

        Debug.Log("Console: " + trimmed);
        if (command.actionWithArgs != null)
        {
            command.actionWithArgs(args);
        }
        else
        {
            command.action();
        }
        return true;
    }

    private static void logCommands()
    {
        List<string> names = new List<string>(_commands.Keys);
        names.Sort(StringComparer.OrdinalIgnoreCase);
        foreach (string name in names)
        {
            ConsoleCommand command = _commands[name];
            Debug.Log("  " + command.name + (string.IsNullOrEmpty(command.description) ? string.Empty : " - " + command.description));
        }
    }
}
