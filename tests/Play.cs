// One play with its own statics: stand-in, scripts and example loaded into a fresh load context.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Play
{
    class Context : AssemblyLoadContext
    {
        protected override Assembly Load(AssemblyName name) =>
            name.Name is "UnityEngine" or "Game" or "Example"
                ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
    }

    readonly Assembly unity, game, example;
    public readonly string prefs;
    /// Starts the game at level 0; prefs is the PlayerPrefs file (a fresh one if none is given).
    public Play(string prefs = null)
    {
        var context = new Context();
        unity = context.LoadFromAssemblyName(new AssemblyName("UnityEngine"));
        game = context.LoadFromAssemblyName(new AssemblyName("Game"));
        example = context.LoadFromAssemblyName(new AssemblyName("Example"));
        this.prefs = prefs ?? Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        unity.GetType("UnityEngine.Host").GetProperty("prefs_file").SetValue(null, this.prefs);
        invoke(example.GetType("Program").GetMethod("start"));
    }

    /// Level 1 with the intro cleared (keys do nothing when a save skips it).
    public static Play level(string prefs = null)
    {
        var p = new Play(prefs);
        p.run("run 140");
        p.keys(8);
        return p;
    }
    public string keys(int n) => string.Concat(Enumerable.Range(0, n).Select(_ => run("key", "run 1")));
    /// Walks into the first dialogue zone and clears its two lines.
    public string zone() => run("Vertical 1", "run 90", "Vertical 0") + keys(4);

    static object invoke(MethodInfo m, params object[] args) =>
        m.Invoke(null, BindingFlags.DoNotWrapExceptions, null, args, null);

    /// Runs the example's input commands; returns what they print.
    public string run(params string[] commands)
    {
        var output = new StringWriter();
        MethodInfo command = example.GetType("Program").GetMethod("command");
        foreach (string c in commands) invoke(command, c, output);
        return output.ToString();
    }

    Type find(string type) =>
        (type.StartsWith("UnityEngine.") ? unity : game).GetType(type) ?? throw new ArgumentException(type);

    /// Calls a public static method of a script (or of the stand-in: "UnityEngine.Name").
    public object call(string type, string method, params object[] args) => invoke(find(type).GetMethods()
        .First(m => m.IsStatic && m.Name == method && m.GetParameters().Length == args.Length), args);

    /// Reads a public static field or property.
    public dynamic get(string type, string field)
    {
        Type t = find(type);
        FieldInfo f = t.GetField(field);
        return f != null ? f.GetValue(null) : t.GetProperty(field).GetValue(null);
    }
}
