// The start: builds the scene, then reads commands, one a line, as the game's UI, touch controls and device would give them.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Each input line is one command: "wait seconds", "tilt x", "print Path", "Path = value", or
/// "Path.Method arg arg…". Each Path starts with a component type's name, followed by a dot and
/// then each member name.
/// </summary>
static class Program
{
    /// <summary>
    /// Lets Member reach private and static fields and properties too, not only public instance
    /// ones.
    /// </summary>
    const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    static void Main()
    {
        // The scene must exist before the loop, since every command finds its components through
        // Read.
        Scene.Build();
        string line;
        // ReadLine gives null at the end of input, which ends the program.
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped.
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            try
            {
                Execute(line);
            }
            catch (Exception e)
            {
                // Reflection's SetValue and Invoke wrap what the game code throws in another
                // exception, so the inner one's message is shown. A failing line is reported and
                // the loop goes on.
                Console.WriteLine("Can't do \"" + line + "\": " + (e.InnerException ?? e).Message);
            }
        }
    }

    static void Execute(string line)
    {
        // Splits only at the first space, so the argument keeps any inner spaces:
        // "GUIController.Foo 2 3" gives "GUIController.Foo" and "2 3".
        string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        if (words[0] == "wait")
        {
            // Parsed with the invariant culture, so "0.5" works in any locale; the status line
            // shows the state after the wait.
            PlayerLoop.Run(float.Parse(argument, CultureInfo.InvariantCulture));
            Console.WriteLine(Status());
        }
        else if (words[0] == "tilt")
            Input.acceleration.x = float.Parse(argument, CultureInfo.InvariantCulture);
        else if (words[0] == "print")
            Console.WriteLine(argument + " = " + Read(argument.Split('.')));
        else if (line.Contains('='))
        {
            // "PlayerStats.score = 5" gives path [PlayerStats, score]: owner is the PlayerStats
            // component, and "5" is converted to score's float type.
            string[] path = line.Substring(0, line.IndexOf('=')).Trim().Split('.');
            object owner = Read(path.SkipLast(1).ToArray());
            MemberInfo member = Member(owner, path.Last());
            string text = line.Substring(line.IndexOf('=') + 1).Trim();
            if (member is FieldInfo field)
                field.SetValue(owner, Parse(text, field.FieldType));
            else
                ((PropertyInfo)member).SetValue(owner, Parse(text, ((PropertyInfo)member).PropertyType));
        }
        else
        {
            string[] path = words[0].Split('.');
            object owner = Read(path.SkipLast(1).ToArray());
            string[] arguments = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Only public methods are searched, matched by name and argument count; among
            // overloads with the same count, the first that GetMethods returns wins.
            MethodInfo method = owner.GetType().GetMethods().FirstOrDefault(m => m.Name == path.Last() && m.GetParameters().Length == arguments.Length)
                ?? throw new ArgumentException("no public method " + path.Last() + " with " + arguments.Length + " arguments");
            // Each argument's text is converted, by position, to its parameter's type.
            method.Invoke(owner, method.GetParameters().Select((p, i) => Parse(arguments[i], p.ParameterType)).ToArray());
        }
    }

    /// <summary>The first name is a component type of the scene; each next one a field or property of the value before.</summary>
    static object Read(string[] path)
    {
        // Assembly.GetType needs the full name, so game types go by their plain names and engine
        // types by names such as "UnityEngine.Camera".
        Type type = new[] { typeof(GameManager), typeof(UnityEngine.Object), typeof(UILabel) }
            .Select(a => a.Assembly.GetType(path[0])).FirstOrDefault(t => t != null)
            ?? throw new ArgumentException("no type " + path[0]);
        // Takes the first matching component on an active object; an inactive one is not found.
        object value = UnityEngine.Object.FindObjectOfType(type) ?? throw new ArgumentException("no " + path[0] + " in the scene");
        foreach (string name in path.Skip(1))
        {
            MemberInfo member = Member(value, name);
            // A null value part-way makes the next step throw, and the command fails.
            value = member is FieldInfo field ? field.GetValue(value) : ((PropertyInfo)member).GetValue(value);
        }
        return value;
    }

    static MemberInfo Member(object owner, string name)
    {
        // GetMember does not return private members declared in base classes, so each base type is
        // searched in turn.
        for (Type type = owner.GetType(); type != null; type = type.BaseType)
        {
            MemberInfo member = type.GetMember(name, MemberTypes.Field | MemberTypes.Property, Members).FirstOrDefault();
            if (member != null)
                return member;
        }
        throw new ArgumentException("no member " + name + " in " + owner.GetType().Name);
    }

    /// <summary>
    /// Enums parse by name; other values go through Convert.ChangeType, so numbers and
    /// "true"/"false" work, but types such as Vector3 or GameObject can't be set.
    /// </summary>
    static object Parse(string text, Type type) =>
        type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);

    /// <summary>The open panel, the chosen rider and, during a run, the bike and the clocks.</summary>
    static string Status()
    {
        GUIController gui = GUIController.instance;
        // Every public GUIController field whose name starts with "panel" is read as a GameObject;
        // active ones are listed without the prefix, so panelGame gives "Game". activeSelf is
        // checked, not the hierarchy.
        string panels = string.Join(",", typeof(GUIController).GetFields().Where(f => f.Name.StartsWith("panel"))
            .Where(f => ((GameObject)f.GetValue(gui)).activeSelf).Select(f => f.Name.Substring(5)));
        // Invariant formatting keeps a decimal point in every locale.
        string status = FormattableString.Invariant($"t={Time.time:F2} panel={panels} rider={GameManager.instance.selectedMotor}");
        BikeBehaviour bike = GameManager.instance.bikeBehaviour;
        PlayerStats stats = PlayerStats.instance;
        // There is no bike outside a run, so its fields and the run's clocks are shown only then.
        if (bike != null)
            status += FormattableString.Invariant($" bike={bike.transform.position} speed={bike.speed:F1} dead={bike.dead} score={stats.score:F0} checkpointTime={stats.checkPointTime:F1} totalTime={stats.totalTime:F1}");
        return status;
    }
}
