/*
 * Adds an eight-parameter PossessChat overload to the game's ChatManager type when the type only
 * has a nine-parameter version. Patch checks ChatManager's instance void PossessChat methods
 * against a fixed list of types for the first eight parameters. If an eight-parameter match
 * already exists, nothing is added. Otherwise the new method forwards its eight arguments to the
 * nine-parameter version and passes that version's default value for the ninth parameter.
 */
using System.Collections.Generic;
using BepInEx.Logging;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace REPOGamblingCompatibilityFix;

public static class Patcher
{
	private static readonly ManualLogSource Log = Logger.CreateLogSource("REPOGamblingCompatibilityFix");

	/// <summary>
	/// The BepInEx preloader passes only the assemblies named here to Patch.
	/// </summary>
	public static IEnumerable<string> TargetDLLs
	{
		get
		{
			yield return "Assembly-CSharp.dll";
		}
	}

	public static void Patch(AssemblyDefinition assembly)
	{
		TypeDefinition chatManager = assembly.MainModule.GetType("ChatManager");
		if (chatManager == null)
		{
			return;
		}
		string[] prefixTypes = new string[]
		{
			"ChatManager/PossessChatID",
			"System.String",
			"System.Single",
			"UnityEngine.Color",
			"System.Single",
			"System.Boolean",
			"System.Int32",
			"UnityEngine.Events.UnityEvent"
		};
		MethodDefinition legacyBase = null;
		foreach (MethodDefinition method in chatManager.Methods)
		{
			if (method.Name != "PossessChat" || method.IsStatic || method.ReturnType.FullName != "System.Void")
			{
				continue;
			}
			if (method.Parameters.Count != 8 && method.Parameters.Count != 9)
			{
				continue;
			}
			bool compatiblePrefix = true;
			// Indexing up to seven is in range because the count check above guarantees at least
			// eight parameters.
			for (int i = 0; i < prefixTypes.Length; i++)
			{
				if (method.Parameters[i].ParameterType.FullName != prefixTypes[i])
				{
					compatiblePrefix = false;
					break;
				}
			}
			if (!compatiblePrefix)
			{
				continue;
			}
			// If the old signature already exists, adding the overload again would create a
			// duplicate signature.
			if (method.Parameters.Count == 8)
			{
				Log.LogInfo("Legacy PossessChat already available; skipping.");
				return;
			}
			// The ninth parameter needs a compile-time default because the forwarder passes that
			// constant. If several methods qualify, the last one found is used.
			if (method.Parameters[8].ParameterType.FullName == "System.String" && method.Parameters[8].HasConstant)
			{
				legacyBase = method;
			}
		}
		if (legacyBase == null)
		{
			Log.LogWarning("Unknown PossessChat signature; skipping.");
			return;
		}
		MethodDefinition legacyMethod = new MethodDefinition("PossessChat", MethodAttributes.Public | MethodAttributes.HideBySig, assembly.MainModule.TypeSystem.Void);
		for (int i = 0; i < prefixTypes.Length; i++)
		{
			legacyMethod.Parameters.Add(new ParameterDefinition(legacyBase.Parameters[i].Name, ParameterAttributes.None, legacyBase.Parameters[i].ParameterType));
		}
		ILProcessor ilProcessor = legacyMethod.Body.GetILProcessor();
		// Argument 0 is the instance, so the forwarder calls the nine-parameter method on the same
		// object.
		ilProcessor.Emit(OpCodes.Ldarg_0);
		foreach (ParameterDefinition parameter in legacyMethod.Parameters)
		{
			ilProcessor.Emit(OpCodes.Ldarg, parameter);
		}
		object defaultLocale = legacyBase.Parameters[8].Constant;
		// A null default needs ldnull because ldstr cannot load null.
		if (defaultLocale == null)
		{
			ilProcessor.Emit(OpCodes.Ldnull);
		}
		else
		{
			ilProcessor.Emit(OpCodes.Ldstr, (string)defaultLocale);
		}
		ilProcessor.Emit(OpCodes.Call, legacyBase);
		ilProcessor.Emit(OpCodes.Ret);
		chatManager.Methods.Add(legacyMethod);
		Log.LogInfo("Restored legacy PossessChat overload, forwarding all arguments and the game's default locale. Memory only.");
	}
}
