/*
 * Checks TextFix in the stub scene. A bet text placed under a slot machine must take the level's
 * world-text font and material, and a bet text under another parent must wait for an Update about
 * three seconds later. A usable default font must win over the world font, and destroying the
 * plugin must leave no postfix on SetupSlotMachines.
 */
using System.Linq;
using System.Threading;
using HarmonyLib;
using REPOGambling;
using TMPro;
using UnityEngine;
using Xunit;

namespace REPOGamblingCompatibilityFix
{
    // The plugin and the scene are global: each test builds the example's level and destroys it.
    public class TextFixTests : System.IDisposable
    {
        private readonly TMP_FontAsset worldFont = Program.BuildLevel();
        private readonly TextFix plugin = new GameObject("BepInEx_Manager").AddComponent<TextFix>();

        public void Dispose()
        {
            // This also destroys the plugin, unless a test already did; in that case the stub's
            // Destroy skips it.
            foreach (Object made in Object.FindObjectsOfType<Object>()) Object.Destroy(made);
        }

        /// <summary>
        /// A text counts as placed when it has a parent, so the loose text in the first test must
        /// keep no font.
        /// </summary>
        private static TMP_Text[] PlacedBetTexts() => Object.FindObjectsOfType<TMP_Text>().Where(t => t.transform.parent != null).ToArray();

        [Fact]
        public void PlacedBetTextTakesWorldTextFont()
        {
            TMP_Text loose = new GameObject("Bet Text").AddComponent<TextMeshPro>();
            EnvironmentPlacementPatch.SetupSlotMachines();
            TMP_Text bet = PlacedBetTexts().Single();
            Assert.Same(worldFont, bet.font);
            Assert.Same(worldFont.material, bet.fontSharedMaterial);
            Assert.Null(loose.font);
        }

        [Fact]
        public void RepairRulesAndUnpatchOnDestroy()
        {
            plugin.gameObject.SendMessage("Update");
            TMP_Text bet = new GameObject("Bet Text").AddComponent<TextMeshPro>();
            bet.transform.parent = new GameObject("Wheel Machine").transform;
            plugin.gameObject.SendMessage("Update");
            Assert.Null(bet.font);
            Thread.Sleep(3100);
            plugin.gameObject.SendMessage("Update");
            Assert.Same(worldFont, bet.font);

            bet.font = null;
            TMP_Settings.defaultFontAsset = Program.UsableFont("Default Font");
            EnvironmentPlacementPatch.SetupSlotMachines();
            Assert.Null(bet.font);
            Assert.Single(PlacedBetTexts(), t => t.font == TMP_Settings.defaultFontAsset);

            Object.Destroy(plugin);
            Assert.Empty(Harmony.GetPatchInfo(typeof(EnvironmentPlacementPatch).GetMethod("SetupSlotMachines")).Postfixes);
        }
    }
}
