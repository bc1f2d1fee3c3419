/*
 * Hooks the overworld mountain's update so that, while the last area played is one given map, its
 * camera rotation eases to a target one full turn away. Load installs the IL hook and Unload
 * disposes it.
 */
using System;
using Celeste;
using Monocle;
using MonoMod.Cil;
using MonoMod.RuntimeDetour;
using System.Reflection;

namespace Celeste.Mod.turnstilecataract;
public class turnstilecataractModule : EverestModule
{
    public static turnstilecataractModule Instance { get; private set; }

    public turnstilecataractModule()
    {
        Instance = this;
        Logger.SetLogLevel("turnstilecataract", LogLevel.Info);
    }

    internal static ILHook ILHook_orig_Update;

    public override void Load()
    {
        ILHook_orig_Update = new ILHook(typeof(MountainRenderer).GetMethod("orig_Update", BindingFlags.Instance | BindingFlags.Public), MountainRenderer_orig_Update);
    }

    public override void Unload()
    {
        // The null check lets Unload run even if Load never created the hook.
        ILHook_orig_Update?.Dispose();
        ILHook_orig_Update = null;
    }

    public static void MountainRenderer_orig_Update(ILContext il)
    {
        // mess with the rotation values so it goes forward a loop instead
        ILCursor cursor = new ILCursor(il);
        if (cursor.TryGotoNext(MoveType.Before,
            instr => instr.MatchLdarg0(),
            instr => instr.MatchLdfld<MountainRenderer>("easeCameraRotationAngleTo")
            ))
        {
            // Duplicates the value already on top of the stack so the delegate gets it as its
            // first argument while the original code keeps its copy.
            cursor.EmitDup();
            // Skips past the two matched instructions so the delegate runs once the target angle
            // is loaded.
            cursor.Index += 2;
            cursor.EmitDelegate<Func<float, float, float>>(ReplaceToAngle);
        }

        static float ReplaceToAngle(float fromAngle, float toAngle)
        {
            if (!InTheRightMap()) return toAngle;
            // Example: a start of 0.5 and a target of 2.0 give sign −1, so the target becomes 2.0
            // − 2π ≈ −4.28; equal angles give sign 0 and stay unchanged.
            return toAngle + MathF.Sign(fromAngle - toAngle) * MathF.Tau;
        }
        static bool InTheRightMap() => SaveData.Instance?.LastArea.GetSID() == "calsavik_renvetro/catplush";
    }
}
