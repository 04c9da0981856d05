// Stand-in for the Unity engine (Physics module): LayerMask and the layer table read from ProjectSettings/Layers.txt.
using System;
using System.IO;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static string[] names;
        private static string loadedFrom;

        public static int NameToLayer(string layerName)
        {
            string[] table = Table();
            for (int i = 0; i < table.Length; i++)
            {
                if (table[i] != null && table[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            // A null array gives 0 here; Unity's GetMask throws ArgumentNullException for it.
            if (layerNames == null)
            {
                return 0;
            }
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }

        private static string[] Table()
        {
            // Layer names come from a tab-separated index and name file, cached until the data
            // path changes; Unity reads them from the project's tag manager.
            string path = Path.Combine(EngineHost.DataPath ?? AppContext.BaseDirectory, "ProjectSettings", "Layers.txt");
            if (names != null && loadedFrom == path)
            {
                return names;
            }
            string[] table = new string[32];
            table[0] = "Default";
            table[1] = "TransparentFX";
            table[2] = "Ignore Raycast";
            table[4] = "Water";
            table[5] = "UI";
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    string[] parts = line.Split('\t');
                    if (parts.Length >= 2 && int.TryParse(parts[0].Trim(), out int index) && index >= 0 && index < 32)
                    {
                        table[index] = parts[1].Trim();
                    }
                }
            }
            names = table;
            loadedFrom = path;
            return table;
        }
    }
}
