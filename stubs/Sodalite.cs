// Plain stand-in for the Sodalite modding library: preloading a folder of asset bundles.
using System.IO;

namespace Sodalite.Api
{
    public static class GameAPI
    {
        // Reads every bundle in the folder; a missing folder throws, as reading it would.
        public static void PreloadAllAssets(string path)
        {
            foreach (string bundle in Directory.GetFiles(path)) File.ReadAllBytes(bundle);
        }
    }
}
