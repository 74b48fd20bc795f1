/*
 * Drives both add-on parts without the game. For each DLL that Patcher targets, it reads the
 * assembly from the program's folder, patches it, and calls the restored PossessChat overload on a
 * copy loaded from memory. It then builds a level of three texts, adds TextFix to a manager object
 * and places a slot machine. Update goes to that object eight times half a second apart, and a
 * second machine is placed on the fifth pass. Destroying the plugin at the end runs its OnDestroy
 * through the engine.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Mono.Cecil;
using REPOGambling;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace REPOGamblingCompatibilityFix
{
    // Does the loader's and the engine's part for both add-on parts.
    public static class Program
    {
        public static void Main()
        {
            foreach (string dll in Patcher.TargetDLLs)
            {
                AssemblyDefinition game = AssemblyDefinition.ReadAssembly(Path.Combine(AppContext.BaseDirectory, dll));
                Patcher.Patch(game);
                // This call loads whatever game holds at this point, so it must come after Patch.
                CallLegacyPossessChat(game, "Built against the old game, still heard.");
            }

            BuildLevel();
            TextFix plugin = new GameObject("BepInEx_Manager").AddComponent<TextFix>();
            EnvironmentPlacementPatch.SetupSlotMachines();
            for (int frame = 0; frame < 8; frame++)
            {
                if (frame == 4) EnvironmentPlacementPatch.SetupSlotMachines();
                plugin.gameObject.SendMessage("Update");
                Thread.Sleep(500);
            }
            UnityEngine.Object.Destroy(plugin);
        }

        // Calls the restored overload, as an add-on built for the old game would.
        public static void CallLegacyPossessChat(AssemblyDefinition game, string message)
        {
            MemoryStream patched = new MemoryStream();
            game.Write(patched);
            Type chatManager = Assembly.Load(patched.ToArray()).GetType("ChatManager");
            // The game's own PossessChat takes nine parameters, so the eight-parameter method is
            // the overload Patch added. Single throws if there is none or more than one.
            MethodInfo legacy = chatManager.GetMethods().Single(m => m.GetParameters().Length == 8);
            // The enum lives in the loaded assembly: 1 is PossessChatID.Event.
            legacy.Invoke(Activator.CreateInstance(chatManager), new object[] { 1, message, 0.5f, new Color(), 2f, true, 3, new UnityEvent() });
        }

        // The default font has no material; a world text stands between two UI texts.
        public static TMP_FontAsset BuildLevel()
        {
            TMP_Settings.defaultFontAsset = new TMP_FontAsset("Default Font", null, null, "");
            new GameObject("Menu").AddComponent<TextMeshProUGUI>().font = UsableFont("Menu Font");
            TMP_FontAsset worldFont = UsableFont("Sign Font");
            new GameObject("Sign").AddComponent<TextMeshPro>().font = worldFont;
            new GameObject("Hud").AddComponent<TextMeshProUGUI>().font = UsableFont("Hud Font");
            return worldFont;
        }

        /// <summary>
        /// The font has a supported shader, a texture and the characters $ and 0 to 9. With it,
        /// ForceMeshUpdate counts all four characters of a text like $100.
        /// </summary>
        public static TMP_FontAsset UsableFont(string name)
        {
            return new TMP_FontAsset(name, new Material(new Shader("TextMeshPro/Distance Field", true)), new Texture2D(), "$0123456789");
        }
    }
}
