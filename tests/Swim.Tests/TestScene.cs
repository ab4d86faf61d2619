using System;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the scene's part: sets the serialized fields a scene file would set.
static class TestScene
{
    public static void Set(object target, string field, object value)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) { f.SetValue(target, value); return; }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    // Starts a clean engine that surfaces game exceptions.
    public static void Fresh()
    {
        UnityEngine.EngineHost.Reset();
        UnityEngine.EngineHost.RethrowExceptions = true;
    }

    public static void Run(float seconds, float frame = 0.05f)
    {
        for (float t = 0; t < seconds - 1e-4f; t += frame) UnityEngine.EngineHost.Step(frame);
    }
}
