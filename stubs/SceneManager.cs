// Stand-in for the engine's scene loading: the host registers a builder for each scene by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public record struct Scene(string name);

public static class SceneManager
{
    public static Dictionary<string, Action> builders = new();
    internal static string requested;
    static Scene active;

    public static Scene GetActiveScene() => active;
    public static void LoadScene(string name) => requested = name;

    internal static void Load()
    {
        active = new Scene(requested);
        requested = null;
        builders[active.name]();
    }
}
