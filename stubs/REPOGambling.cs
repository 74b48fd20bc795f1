// Stand-in for the REPOGambling add-on: places one slot machine, whose font's shader does not run.
using TMPro;
using UnityEngine;

namespace REPOGambling
{
    public static class EnvironmentPlacementPatch
    {
        public static void SetupSlotMachines()
        {
            TMP_FontAsset font = new TMP_FontAsset("Gambling Font", new Material(new Shader("Gambling/Text", false)), new Texture2D(), "$0123456789");
            TextMeshPro bet = new GameObject("Bet Text").AddComponent<TextMeshPro>();
            bet.transform.parent = new GameObject("Slot Machine(Clone)").transform;
            bet.font = font;
            bet.fontSharedMaterial = font.material;
            bet.text = "$100";
        }
    }
}
