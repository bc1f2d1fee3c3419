/*
 * These tests check the mod's hook on the mountain camera ease. With the module loaded and the
 * save's last area set to calsavik_renvetro/catplush, an ease from 1 to 0.5 ends one full turn
 * (Tau) past 0.5, and after Unload it ends at 0.5 again. The ease stays as the game has it in
 * another area, with no save data, and when start and target are equal. Turn runs the stub
 * renderer for sixty frames, which is its whole one-second ease.
 */
using Celeste;
using Celeste.Mod.turnstilecataract;
using Xunit;

namespace Tests;

public class CameraLoopTests
{
    private static float Turn(float from, float to)
    {
        MountainRenderer mountain = new MountainRenderer { RotationAngle = from };
        mountain.EaseCameraRotationAngle(to);
        for (int i = 0; i < 60; i++)
        {
            mountain.orig_Update();
        }
        return mountain.RotationAngle;
    }

    [Fact]
    public void TurnRunsAFullExtraLoopInTheAreaUntilUnload()
    {
        SaveData.Instance = new SaveData { LastArea = new AreaKey("calsavik_renvetro/catplush") };
        turnstilecataractModule module = new turnstilecataractModule();
        module.Load();
        float looped = Turn(1f, 0.5f);
        module.Unload();

        Assert.Equal(0.5f + MathF.Tau, looped, 3);
        Assert.Equal(0.5f, Turn(1f, 0.5f), 3);
    }

    [Fact]
    public void TurnIsUnchangedElsewhereWithoutASaveAndBetweenEqualAngles()
    {
        turnstilecataractModule module = new turnstilecataractModule();
        module.Load();
        SaveData.Instance = new SaveData { LastArea = new AreaKey("other/map") };
        float elsewhere = Turn(1f, 0.5f);
        // With no save data the hook must not throw, and the ease ends at its target as usual.
        SaveData.Instance = null;
        float noSave = Turn(1f, 0.5f);
        SaveData.Instance = new SaveData { LastArea = new AreaKey("calsavik_renvetro/catplush") };
        float equal = Turn(0.5f, 0.5f);
        module.Unload();

        Assert.Equal(0.5f, elsewhere, 3);
        Assert.Equal(0.5f, noSave, 3);
        Assert.Equal(0.5f, equal, 3);
    }
}
