/*
 * Replaces the font on slot and wheel machine "Bet Text" labels with one that passes a set of
 * usability checks. Repair runs from a Harmony postfix on REPOGambling's SetupSlotMachines when
 * that method is found, and from Update every three seconds. It uses TMP's default font, or, if
 * that fails the checks, a font taken from an active text outside any machine. Each repaired
 * label's instance ID is recorded so it is changed only once. A static instance lets the static
 * postfix reach the plugin.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using HarmonyLib;
using TMPro;
using UnityEngine;

namespace REPOGamblingCompatibilityFix
{
    [BepInPlugin("local.REPOGamblingCompatibilityFix.Text", "REPOGambling Text Compatibility Fix", "0.1.1")]
    [BepInDependency("DirtyGames.REPOGambling", BepInDependency.DependencyFlags.HardDependency)]
    public class TextFix : BaseUnityPlugin
    {
        /// <summary>
        /// Instance IDs of labels already repaired; Repair skips these for the plugin's lifetime.
        /// </summary>
        private readonly HashSet<int> fixedTexts = new HashSet<int>();
        private float nextCheck;
        private Harmony harmony;
        private static TextFix instance;

        private void Awake()
        {
            instance = this;
            harmony = new Harmony("local.REPOGamblingCompatibilityFix.Text");
            Type source = AccessTools.TypeByName("REPOGambling.EnvironmentPlacementPatch");
            MethodInfo target = source == null ? null : AccessTools.Method(source, "SetupSlotMachines");
            // If the type or method is missing, nothing is patched and only the timed check in
            // Update performs repairs.
            if (target != null) harmony.Patch(target, postfix: new HarmonyMethod(typeof(TextFix), nameof(AfterSetup)));
            Logger.LogInfo("Bet Text font repair ready.");
        }

        private static void AfterSetup()
        {
            if (instance != null) instance.Repair();
        }

        private void Update()
        {
            // Unscaled time keeps the interval running even when Time.timeScale is zero.
            if (Time.unscaledTime < nextCheck) return;
            nextCheck = Time.unscaledTime + 3.0f;
            Repair();
        }

        private bool InSlot(Transform t)
        {
            while (t != null)
            {
                // Walks up to the root, so a text counts as machine text if it or any ancestor has
                // either name.
                if (t.name.Contains("Slot Machine") || t.name.Contains("Wheel Machine")) return true;
                t = t.parent;
            }
            return false;
        }

        /// <summary>
        /// Requires material, atlas, a supported shader, and glyphs for '0' and '$'.
        /// </summary>
        private bool Valid(TMP_FontAsset font)
        {
            return font != null && font.material != null && font.atlasTexture != null &&
                font.material.shader != null && font.material.shader.isSupported &&
                font.HasCharacter('0') && font.HasCharacter('$');
        }

        private void Repair()
        {
            try
            {
                TMP_Text[] all = FindObjectsOfType<TMP_Text>();
                TMP_FontAsset replacement = TMP_Settings.defaultFontAsset;
                if (!Valid(replacement))
                    foreach (TMP_Text candidate in all)
                        if (candidate.gameObject.activeInHierarchy && !InSlot(candidate.transform) && Valid(candidate.font))
                        {
                            replacement = candidate.font;
                            // A TextMeshPro font ends the search at once; other text types' fonts
                            // are only kept while searching continues, so the last valid one wins
                            // if no TextMeshPro qualifies.
                            if (candidate is TextMeshPro) break;
                        }
                if (!Valid(replacement)) return;

                foreach (TMP_Text t in all)
                {
                    if (t.name != "Bet Text" || !InSlot(t.transform) || fixedTexts.Contains(t.GetInstanceID())) continue;
                    string oldFont = t.font == null ? "null" : t.font.name;
                    string oldShader = t.fontSharedMaterial == null || t.fontSharedMaterial.shader == null
                        ? "null" : t.fontSharedMaterial.shader.name;
                    string value = t.text;
                    t.font = replacement;
                    t.fontSharedMaterial = replacement.material;
                    // Rebuilds the mesh now so the logged character count reflects the new font.
                    t.ForceMeshUpdate(true, true);
                    fixedTexts.Add(t.GetInstanceID());
                    Logger.LogInfo("Repaired Bet Text: font=" + oldFont + ", shader=" + oldShader +
                        " -> " + replacement.name + "; value=" + value + "; characters=" + t.textInfo.characterCount);
                }
            }
            catch (Exception ex)
            {
                // Failures only log; the next timed check or postfix call retries.
                Logger.LogWarning("Bet Text repair deferred: " + ex.Message);
            }
        }

        private void OnDestroy()
        {
            if (harmony != null) harmony.UnpatchSelf();
            if (instance == this) instance = null;
        }
    }
}
