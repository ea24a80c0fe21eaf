// The engine's part for the menu scene ("Meta"): its prefabs and the objects the menu scripts look up or are handed, built in code.
using UnityEngine;

public static class MetaScene
{
    /// <summary>Builds the menu scene.</summary>
    public static void Build()
    {
    }
}
