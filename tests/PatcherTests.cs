/*
 * Tests Patcher on the ChatManager in the Assembly-CSharp.dll beside the tests. xUnit builds a new
 * class instance for each test, so each test reads its own copy. Results are checked by counting
 * the PossessChat definitions and by capturing what the game prints when Program calls the
 * restored overload.
 */
using System;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Xunit;

namespace REPOGamblingCompatibilityFix
{
    public class PatcherTests
    {
        private readonly AssemblyDefinition game = AssemblyDefinition.ReadAssembly(Path.Combine(AppContext.BaseDirectory, "Assembly-CSharp.dll"));

        private MethodDefinition[] Overloads() => game.MainModule.GetType("ChatManager").Methods.Where(m => m.Name == "PossessChat").ToArray();

        // Returns what the game printed for the old overload's call.
        private string CallLegacy()
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            Program.CallLegacyPossessChat(game, "Hello");
            Console.SetOut(console);
            return output.ToString();
        }

        [Fact]
        public void RestoredOverloadForwardsEverythingOnce()
        {
            Patcher.Patch(game);
            Patcher.Patch(game);
            // The second Patch adds no copy, which leaves one new overload beside the original.
            Assert.Equal(2, Overloads().Length);
            Assert.Contains("PossessChat(Event, Hello, 0.5, UnityEngine.Color, 2, True, 3, UnityEngine.Events.UnityEvent, en)", CallLegacy());
        }

        [Fact]
        public void SkipAndNullDefaultBranches()
        {
            // Parameter 8 is the locale; when it has no default, no overload is added.
            Overloads()[0].Parameters[8].HasConstant = false;
            Patcher.Patch(game);
            Assert.Single(Overloads());
            // A null default still counts as a default, so the overload is added and forwards
            // null, which the game prints as null.
            Overloads()[0].Parameters[8].Constant = null;
            Patcher.Patch(game);
            Assert.Contains("UnityEvent, null)", CallLegacy());
            game.MainModule.Types.Remove(game.MainModule.GetType("ChatManager"));
            Patcher.Patch(game);
        }
    }
}
