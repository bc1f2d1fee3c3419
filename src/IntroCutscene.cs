/*
 * Plays a scripted intro that flickers four background layers and the foreground on and off to a
 * sound cue, then switches the music and launches the player upward. Each layer is shown or hidden
 * through a session flag named "hide_" plus its tag, so visibility lives in the session rather
 * than in this entity. Routine runs the timed sequence and then calls EndCutscene. OnEnd resets
 * every flag to visible and returns control, using the player and level stored by OnBegin.
 */
using Microsoft.Xna.Framework;
using Celeste.Mod.Entities;
using Monocle;
using System.Collections;

namespace Celeste.Mod.turnstilecataract;

public class IntroCutscene : CutsceneEntity
{
    private Player player;
    private Level level;

    /// <summary>
    /// The camera is locked and the cutscene cannot be skipped, so the timed sequence plays in
    /// full.
    /// </summary>
    public IntroCutscene() : base(cameraLock: true, canSkip: false)
    {
    }

    public override void OnBegin(Level level)
    {
        // Stores the player and level for both Routine and OnEnd; the tracker lookup expects a
        // player to be in the scene.
        player = Scene.Tracker.GetEntity<Player>();
        this.level = level;
        Add(new Coroutine(Routine()));
    }

    private IEnumerator Routine()
    {
        // Pausing is blocked and the player is put in the dummy state so no input interrupts the
        // frame-timed sequence; OnEnd undoes both.
        level.PauseLock = true;
        player.StateMachine.State = Player.StDummy;
        // Every layer and the foreground start hidden before the sound plays, so the first reveal
        // lines up with the cue.
        SetVisibility("rain", visibility: false);
        SetVisibility("blue", visibility: false);
        SetVisibility("mist", visibility: false);
        SetVisibility("city", visibility: false);
        level.Session.SetFlag("hide_FG", true);

        // untoggle foreground map
        yield return frames(64);

        Audio.Play("event:/calsavik_cipater/intro");

        // toggle background 1 (rain)
        SetVisibility("rain", visibility: true);
        yield return frames(72);

        // toggle background 2 (mist, blue)
        SetVisibility("blue", visibility: true);
        SetVisibility("mist", visibility: true);
        yield return frames(66);

        // untoggle background 2
        SetVisibility("blue", visibility: false);
        SetVisibility("mist", visibility: false);
        yield return frames(4);

        // untoggle background 1
        SetVisibility("rain", visibility: false);
        yield return frames(35);

        // toggle and untoggle background 1
        SetVisibility("rain", visibility: true);
        // Short shows like these make the flashes; each frames(1) waits about one frame.
        yield return frames(6);
        SetVisibility("rain", visibility: false);
        yield return frames(50);
        SetVisibility("rain", visibility: true);
        yield return frames(1);
        SetVisibility("rain", visibility: false);
        yield return frames(55);
        SetVisibility("rain", visibility: true);
        yield return frames(1);
        SetVisibility("rain", visibility: false);
        yield return frames(42);

        // toggle background 3
        SetVisibility("city", visibility: true);
        yield return frames(19);

        // untoggle background 3; also toggle background 1
        SetVisibility("city", visibility: false);
        yield return frames(10);
        SetVisibility("rain", visibility: true);
        yield return frames(1);
        SetVisibility("rain", visibility: false);

        // also toggle background 2
        yield return frames(6);
        SetVisibility("blue", visibility: true);
        SetVisibility("rain", visibility: true);
        yield return frames(1);
        SetVisibility("rain", visibility: false);

        // untoggle background 2
        yield return frames(48);
        SetVisibility("blue", visibility: false);

        // toggle and untoggle background 1
        yield return frames(1);
        SetVisibility("rain", visibility: true);
        yield return frames(1);
        SetVisibility("rain", visibility: false);

        // toggle background 3
        yield return frames(7);
        SetVisibility("city", visibility: true);
        yield return frames(9);
        SetVisibility("city", visibility: false);

        // toggle background 1
        yield return frames(72);
        SetVisibility("rain", visibility: true);

        // untoggle background 1; also toggle both background 2s
        yield return frames(42);
        SetVisibility("rain", visibility: false);
        SetVisibility("mist", visibility: true);
        SetVisibility("blue", visibility: true);
        yield return frames(19);

        // also untoggle both background 2s; also toggle and untoggle background 1
        SetVisibility("mist", visibility: false);
        SetVisibility("blue", visibility: false);
        SetVisibility("rain", visibility: true);
        yield return frames(1);
        SetVisibility("rain", visibility: false);
        yield return frames(9);
        SetVisibility("rain", visibility: true);
        yield return frames(2);
        SetVisibility("rain", visibility: false);
        yield return frames(15);
        SetVisibility("rain", visibility: true);
        yield return frames(1);
        SetVisibility("rain", visibility: false);

        // cataract music start
        yield return frames(26);
        SetVisibility("rain", visibility: true);
        yield return frames(1);
        SetVisibility("rain", visibility: false);
        yield return frames(89);
        // Apply makes the changed music event take effect for the session.
        level.Session.Audio.Music.Event = "event:/calsavik_cipater/cipater";
        level.Session.Audio.Apply();

        // slowly toggle some shapes
        SetVisibility("rain", visibility: true);
        yield return frames(1);
        SetVisibility("rain", visibility: false);
        yield return frames(14);
        SetVisibility("blue", visibility: true);
        yield return frames(2);
        SetVisibility("blue", visibility: false);
        yield return frames(14);
        SetVisibility("mist", visibility: true);
        yield return frames(16);
        SetVisibility("city", visibility: true);

        // so many shapes it's overwhelming
        yield return frames(8);
        SetVisibility("rain", visibility: true);
        SetVisibility("blue", visibility: true);
        yield return frames(23);

        // let go sodium
        level.Session.SetFlag("hide_FG", false);
        yield return frames(17);
        // Negative Y is upward, so this throws the player up, paired with the spring sound.
        player.Speed.Y = -322.5f;
        Audio.Play("event:/game/general/spring");
        yield return frames(32);
        // EndCutscene leads to OnEnd, which restores the flags and the player's state.
        EndCutscene(level);
    }

    /// <summary>
    /// Converts a frame count into seconds for the coroutine's float wait, using the raw delta of
    /// the frame on which the yield is reached; at 60 fps, frames(64) = 64 × 1/60 ≈ 1.07 s.
    /// </summary>
    private static float frames(int f) => f * Engine.RawDeltaTime;

    /// <summary>
    /// Visibility is inverted into the flag: showing a layer sets hide_&lt;tag&gt; to false, and
    /// hiding it sets the flag to true.
    /// </summary>
    private void SetVisibility(string tag, bool visibility) => level.Session.SetFlag("hide_" + tag, !visibility);

    public override void OnEnd(Level level)
    {
        // Sets all four layers to visible and the foreground to shown, whatever state the sequence
        // left them in, then unlocks pausing and gives control back.
        level.PauseLock = false;
        player.StateMachine.State = Player.StNormal;
        SetVisibility("rain", visibility: true);
        SetVisibility("blue", visibility: true);
        SetVisibility("mist", visibility: true);
        SetVisibility("city", visibility: true);
        level.Session.SetFlag("hide_FG", value: false);
    }
}
