// Stand-in for the game: level, player, triggers, cutscenes, save data, dialog, the mountain's
// camera, and audio that keeps what it was asked to play.
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste;

public static class Tags
{
    public const int Global = 1;
}

public class EntityData
{
    public Vector2 Position;
    public int Width;
    public int Height;
    public Dictionary<string, string> Values = new Dictionary<string, string>();

    public string Attr(string key, string defaultValue) => Values.GetValueOrDefault(key, defaultValue);
}

public class Trigger : Entity
{
    internal bool PlayerInside;
    internal readonly Rectangle Bounds;

    public Trigger(EntityData data, Vector2 offset)
    {
        Position = data.Position + offset;
        Bounds = new Rectangle(Position.ToPoint(), new Point(data.Width, data.Height));
    }

    public virtual void OnEnter(Player player)
    {
    }
}

public class StateMachine
{
    public int State;
}

public class Player : Entity
{
    public const int StNormal = 0;
    public const int StDummy = 1;
    public readonly StateMachine StateMachine = new StateMachine();
    public Vector2 Speed;
}

public class Level : Scene
{
    public readonly Session Session = new Session();
    public bool PauseLock;

    // After the entities, enters each Collidable trigger that the player has come into.
    public override void Update()
    {
        base.Update();
        Player player = Tracker.GetEntity<Player>();
        foreach (Trigger trigger in Entities.OfType<Trigger>().ToArray())
        {
            // The stub checks only the player's position point against the bounds set at
            // construction; the game tests the player's hitbox and triggers that move.
            bool inside = trigger.Collidable && trigger.Bounds.Contains(player.Position);
            if (inside && !trigger.PlayerInside) trigger.OnEnter(player);
            trigger.PlayerInside = inside;
        }
    }
}

public class Session
{
    public readonly HashSet<string> Flags = new HashSet<string>();
    public readonly AudioState Audio = new AudioState();

    public void SetFlag(string flag, bool value)
    {
        if (value) Flags.Add(flag);
        else Flags.Remove(flag);
    }
}

public class AudioState
{
    public readonly AudioTrackState Music = new AudioTrackState();

    public void Apply() => Celeste.Audio.CurrentMusic = Music.Event;
}

public class AudioTrackState
{
    public string Event;
}

public static class Audio
{
    public static readonly List<string> Played = new List<string>();
    public static string CurrentMusic;

    public static void Play(string path) => Played.Add(path);
}

public abstract class CutsceneEntity : Entity
{
    /// <summary>
    /// Both arguments are ignored here, while in the game they lock the camera and allow the
    /// cutscene to be skipped.
    /// </summary>
    public CutsceneEntity(bool cameraLock, bool canSkip)
    {
    }

    public override void Added(Scene scene)
    {
        base.Added(scene);
        OnBegin(SceneAs<Level>());
    }

    public abstract void OnBegin(Level level);

    public abstract void OnEnd(Level level);

    public void EndCutscene(Level level)
    {
        OnEnd(level);
        RemoveSelf();
    }
}

public static class Dialog
{
    public static readonly Dictionary<string, Language> Languages = new Dictionary<string, Language> { ["english"] = new Language() };

    public static string Get(string key) => Languages["english"].Dialog.GetValueOrDefault(key, "");
}

public class Language
{
    public readonly Dictionary<string, string> Dialog = new Dictionary<string, string>();
    public readonly PixelFont Font = new PixelFont();
    public readonly float FontFaceSize = 64f;
}

public class SaveData
{
    public static SaveData Instance;
    public AreaKey LastArea;
}

public readonly record struct AreaKey(string SID)
{
    public string GetSID() => SID;
}

public class MountainRenderer
{
    public float RotationAngle;
    private float easeCameraRotationAngleFrom;
    private float easeCameraRotationAngleTo;
    private float easeProgress = 1f;

    public void EaseCameraRotationAngle(float angle)
    {
        easeCameraRotationAngleFrom = RotationAngle;
        easeCameraRotationAngleTo = angle;
        easeProgress = 0f;
    }

    // Eases the angle over one second from where the ease began to its target.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void orig_Update()
    {
        if (easeProgress >= 1f) return;
        easeProgress = MathF.Min(easeProgress + Engine.DeltaTime, 1f);
        RotationAngle = MathHelper.Lerp(easeCameraRotationAngleFrom, easeCameraRotationAngleTo, easeProgress);
    }
}
