// Adds to Lib.Harmony 2.4.3, which does the patching, the one call form the plug-in uses and the package lacks.
using System;

namespace HarmonyLib
{
    public static class HarmonyExtensions
    {
        extension(Harmony)
        {
            public static Harmony CreateAndPatchAll(Type type)
            {
                Harmony harmony = new(type.FullName);
                harmony.CreateClassProcessor(type).Patch();
                return harmony;
            }
        }
    }
}
