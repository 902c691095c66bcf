// Stand-in for the Unity engine: LayerMask with the game's fixed layer table.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        /// <summary>
        /// Layer names come from this fixed table, whereas Unity reads them from the project's
        /// layer settings.
        /// </summary>
        static readonly string[] Layers = new string[32];

        static LayerMask()
        {
            Layers[0] = "Default";
            Layers[1] = "TransparentFX";
            Layers[2] = "Ignore Raycast";
            Layers[4] = "Water";
            Layers[5] = "UI";
            Layers[8] = "Player";
            Layers[9] = "Coral";
            Layers[10] = "Bomb";
            Layers[11] = "Jelly";
            Layers[12] = "Crab";
            Layers[13] = "Collectables";
            Layers[14] = "Wall";
            Layers[15] = "PassCollider";
            Layers[16] = "UIParticles";
            Layers[17] = "CharacterStore";
        }

        [SerializeField] int m_Mask;

        public int value { get { return m_Mask; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            return layerName == null ? -1 : Array.IndexOf(Layers, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
