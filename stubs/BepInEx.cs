// Plain stand-in for the BepInEx mod loader: the plug-in base class and the attributes a plug-in carries.
using System;
using UnityEngine;

namespace BepInEx
{
    public class BaseUnityPlugin : MonoBehaviour { }

    public class BepInPlugin(string GUID, string Name, string Version) : Attribute
    {
        public readonly string GUID = GUID, Name = Name, Version = Version;
    }

    public class BepInProcess(string ProcessName) : Attribute
    {
        public readonly string ProcessName = ProcessName;
    }

    public class BepInDependency(string DependencyGUID, string MinimumVersion) : Attribute
    {
        public readonly string DependencyGUID = DependencyGUID, MinimumVersion = MinimumVersion;
    }

    public class BepInIncompatibility(string IncompatibilityGUID) : Attribute
    {
        public readonly string IncompatibilityGUID = IncompatibilityGUID;
    }
}
