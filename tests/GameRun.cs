// Starts the game the way the program does (its own scene set-ups) and captures what it prints.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameRun : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter original = Console.Out;
    public readonly string DataDir = Path.Combine(Path.GetTempPath(), "workshop-tests-" + Guid.NewGuid().ToString("N"));

    /// <summary>Behind the licence check: the game's scenes, with the USBdog switched off before its first frame.</summary>
    public GameRun(ProjectEnum edition = ProjectEnum.None, string scene = "Pre", bool dongleOff = true)
    {
        Directory.CreateDirectory(DataDir);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataDir);
        Console.SetOut(output);
        FreshStatics();
        ProjectSettingInit.projectEnum = edition;
        Scenes.Register();
        if (dongleOff) SceneManager.afterSetup += SwitchOffDongle;
        TextPlayer.Start(scene);
        TextPlayer.Frame();
    }

    /// <summary>Each run is a new start of the program: the scripts' static fields get back the values they had before
    /// the first run, as in a new process (lists and objects as fresh copies; compiler-made caches are left alone).</summary>
    static Dictionary<FieldInfo, object> initial;
    static void FreshStatics()
    {
        if (initial == null)
        {
            var types = typeof(Program).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition && !t.Name.Contains('<')).ToList();
            types.AddRange(types.SelectMany(Bases).Where(b => b.IsConstructedGenericType && b.Assembly == typeof(Program).Assembly).ToList());
            initial = types.Distinct()
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral && !f.IsInitOnly)
                .ToDictionary(f => f, f => Copy(f.GetValue(null)));
        }
        foreach (var kv in initial) kv.Key.SetValue(null, Copy(kv.Value));
    }
    static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
    static object Copy(object v) => v switch
    {
        null or string or ValueType or Delegate or UnityEngine.Object or Type => v,
        Array a => a.Clone(),
        System.Collections.IList l when v.GetType().IsGenericType => Activator.CreateInstance(v.GetType(), l),
        System.Collections.IDictionary d when v.GetType().IsGenericType => Activator.CreateInstance(v.GetType(), d),
        _ => memberwiseClone.Invoke(v, null),
    };
    static IEnumerable<Type> Bases(Type t) { for (var b = t.BaseType; b != null; b = b.BaseType) yield return b; }

    static void SwitchOffDongle(string scene)
    {
        var dog = UnityEngine.Object.FindObjectOfType<USBdog>();
        if (dog != null) dog.enabled = false;
    }

    public string Output => output.ToString();
    public string Run(params string[] commands)
    {
        int from = output.GetStringBuilder().Length;
        foreach (var c in commands) TextPlayer.Run(c);
        return output.ToString().Substring(from);
    }

    public void Dispose()
    {
        SceneManager.afterSetup -= SwitchOffDongle;
        EngineLoop.Reset();
        Console.SetOut(original);
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}
