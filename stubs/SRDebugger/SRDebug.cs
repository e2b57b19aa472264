// Stand-in for SRDebugger (SRDebugger asset): Settings.Instance with IsEnabled and AutoLoad both on, and
// SRDebug.Init, which logs "SRDebugger: initialized" once (again after Engine.Reset).
using UnityEngine;

namespace SRDebugger
{
    public class Settings
    {
        public static Settings Instance { get; } = new Settings();

        public bool IsEnabled => true;
        public bool AutoLoad => true;
    }
}

public static class SRDebug
{
    private static bool s_initialized;

    static SRDebug()
    {
        Engine.onReset += () => s_initialized = false;
    }

    public static void Init()
    {
        if (s_initialized) return;
        s_initialized = true;
        Engine.Log("SRDebugger: initialized");
    }
}
