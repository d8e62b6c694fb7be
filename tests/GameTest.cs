using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in's scene is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene, a zeroed clock, a fixed seed and no saved high score.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        Random.InitState(1);
    }

    protected static string Output(System.Action action)
    {
        TextWriter original = System.Console.Out;
        StringWriter writer = new StringWriter();
        System.Console.SetOut(writer);
        try
        {
            action();
        }
        finally
        {
            System.Console.SetOut(original);
        }
        return writer.ToString();
    }

    protected static T[] All<T>() where T : Object
    {
        return Object.FindObjectsOfType<T>();
    }

    protected static GameObject[] Named(string name)
    {
        return All<Component>().Select(c => c.gameObject).Distinct().Where(go => go.name == name).ToArray();
    }
}
