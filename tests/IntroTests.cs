/*
 * These tests check the intro trigger's cutscene. On entry it hides five layers through session
 * flags, sets the pause lock and puts the player in the dummy state, then shows and hides layers
 * on a schedule. By frame 880 the music is set, the player has been launched with a spring sound,
 * and the flags are clear. Whether it runs to its end or EndCutscene is called early, every flag,
 * the pause lock and the player state are given back, and the cutscene is not repeated.
 */
using Celeste;
using Celeste.Mod.turnstilecataract;
using Xunit;

namespace Tests;

public class IntroTests
{
    /// <summary>
    /// The flags are sorted ordinally so the joined string can be compared exactly.
    /// </summary>
    private static string Hidden(Level level) => string.Join(" ", level.Session.Flags.Order(StringComparer.Ordinal));

    private static (Level Level, Player Player) Enter()
    {
        Audio.Played.Clear();
        (Level level, Player player, Trigger trigger) = Map.Build("turnstilecataract/introtrigger");
        player.Position = trigger.Position;
        // The player enters on the first frame; the cutscene's first step runs on the second.
        Map.Step(level, 2);
        return (level, player);
    }

    private static void AssertGivenBack(Level level, Player player)
    {
        Assert.Equal("", Hidden(level));
        Assert.False(level.PauseLock);
        Assert.Equal(Player.StNormal, player.StateMachine.State);
        Assert.Null(level.Tracker.GetEntity<IntroCutscene>());
    }

    [Fact]
    public void IntroHidesTheLayersLaunchesThePlayerAndGivesEverythingBack()
    {
        (Level level, Player player) = Enter();
        // The flags are named as hide_ layers, so a listed flag means that layer is hidden.
        Assert.Equal("hide_FG hide_blue hide_city hide_mist hide_rain", Hidden(level));
        Assert.True(level.PauseLock);
        Assert.Equal(Player.StDummy, player.StateMachine.State);

        Map.Step(level, 880);
        Assert.Equal("event:/calsavik_cipater/cipater", Audio.CurrentMusic);
        // Speed.Y is negative, which means upward, as in the engine's screen coordinates.
        Assert.Equal(-322.5f, player.Speed.Y);
        Assert.Equal(new[] { "event:/calsavik_cipater/intro", "event:/game/general/spring" }, Audio.Played);
        Assert.Equal("", Hidden(level));
        // The pause lock is still held after 880 frames, while the flags are already clear.
        Assert.True(level.PauseLock);

        // Leaves and comes back: no second cutscene.
        player.Position.X += 50f;
        Map.Step(level, 1);
        player.Position.X -= 50f;
        // After the 1 frame away and 22 frames back, 23 frames later than frame 880, the cutscene
        // has ended, so entering again did not start a new one.
        Map.Step(level, 22);
        AssertGivenBack(level, player);
    }

    [Fact]
    public void FlagsFollowTheScheduleAndAnEarlyEndGivesEverythingBack()
    {
        (Level level, Player player) = Enter();
        // By 66 frames after entry the intro sound has played and hide_rain is off; by 138,
        // hide_blue and hide_mist are off too; by 204, both are back on.
        Map.Step(level, 64);
        Assert.Equal(new[] { "event:/calsavik_cipater/intro" }, Audio.Played);
        Assert.Equal("hide_FG hide_blue hide_city hide_mist", Hidden(level));
        Map.Step(level, 72);
        Assert.Equal("hide_FG hide_city", Hidden(level));
        Map.Step(level, 66);
        Assert.Equal("hide_FG hide_blue hide_city hide_mist", Hidden(level));

        // Ending here, in the middle of the schedule, must still clear every flag the cutscene
        // set.
        level.Tracker.GetEntity<IntroCutscene>().EndCutscene(level);
        AssertGivenBack(level, player);
    }
}
