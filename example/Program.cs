// Does the game's part for the mod's three jobs and prints what each did.
using System.Reflection;
using Celeste;
using Celeste.Mod.Entities;
using Celeste.Mod.turnstilecataract;
using Microsoft.Xna.Framework;
using Monocle;

// Without arguments the example runs in the area where the camera tests expect an extra full turn,
// and any other SID should leave the ease as the game does it.
string sid = args.Length > 0 ? args[0] : "calsavik_renvetro/catplush";
string text = args.Length > 1 ? args[1] : "the water turns to mist";

turnstilecataractModule module = new turnstilecataractModule();
// Load has to run before the mountain updates, since the camera tests see the changed ease only
// between Load and Unload.
module.Load();

SaveData.Instance = new SaveData { LastArea = new AreaKey(sid) };
MountainRenderer mountain = new MountainRenderer { RotationAngle = 1f };
mountain.EaseCameraRotationAngle(0.5f);
// Sixty frames of the stub's fixed 1/60 s add up to exactly one second, so the ease reaches its
// end and later calls change nothing.
for (int i = 0; i < 60; i++)
{
    mountain.orig_Update();
}
Console.WriteLine($"Mountain camera, last area {sid}: from 1.00 toward 0.50, ended at {mountain.RotationAngle:F2}");

// The cataract trigger reads this dialog key through its "text" value, which Place fills in.
Dialog.Languages["english"].Dialog["cataract_text"] = text;
Level level = new Level();
Player player = new Player();
level.Add(player);
// The two triggers sit at x 100 and x 200 with 16 by 16 bounds, so the player placed on one is
// outside the other.
Entity cataract = Place("turnstilecataract/cataracttext", 100, "cataract_text");
Entity intro = Place("turnstilecataract/introtrigger", 200, "");

Console.WriteLine("Cataract text (blue characters in brackets):");
player.Position = cataract.Position;
// The frame counts add up, because each call steps further before it draws: the text is checked
// after 20, 80, 125 and 145 frames.
ShowText(20, "fading in");
ShowText(60, "holding");
ShowText(45, "fading out");
ShowText(20, "after");
Console.WriteLine($"  trigger still in the level: {level.Entities.Contains(cataract)}");

Console.WriteLine("Intro cutscene:");
player.Position = intro.Position;
// Two frames let the player enter on the first and the cutscene take its first step on the second,
// so "frame 140" and "frame 880" count from after that start.
ShowIntro(2, "start");
ShowIntro(140, "frame 140");
ShowIntro(740, "frame 880");
// The last 23 frames bring the total to 905, the point by which the intro test also expects
// everything to be given back.
ShowIntro(23, "end");
Console.WriteLine($"  cutscene still in the level: {level.Tracker.GetEntity<IntroCutscene>() != null}");

module.Unload();

// The loader's part: makes the class whose CustomEntity attribute names the id, from map data.
Entity Place(string id, float x, string textKey)
{
    // Single throws if no type carries the id, or if more than one does.
    Type type = typeof(turnstilecataractModule).Assembly.GetTypes().Single(t => t.GetCustomAttribute<CustomEntityAttribute>()?.ID == id);
    EntityData data = new EntityData { Position = new Vector2(x, 0f), Width = 16, Height = 16, Values = { ["text"] = textKey } };
    // The arguments fit a constructor taking (EntityData, Vector2), the shape that both triggers'
    // base class has.
    Entity entity = (Entity)Activator.CreateInstance(type, data, Vector2.Zero);
    level.Add(entity);
    return entity;
}

void Step(int frames)
{
    for (int i = 0; i < frames; i++)
    {
        level.Update();
    }
}

void ShowText(int frames, string moment)
{
    Step(frames);
    PixelFont font = Dialog.Languages["english"].Font;
    font.Drawn.Clear();
    cataract.Render();
    // Grey draws as e0e0e0 and blue as 4040e0, so blue > green picks out exactly the blue glyphs.
    string drawn = string.Concat(font.Drawn.Select(d => d.Color.B > d.Color.G ? $"[{d.Text}]" : d.Text));
    Console.WriteLine(font.Drawn.Count == 0 ? $"  {moment}: nothing drawn" : $"  {moment}: \"{drawn}\" alpha {font.Drawn[0].Color.A / 255f:F2}");
}

void ShowIntro(int frames, string moment)
{
    Step(frames);
    // The flags are sorted because a HashSet's order is not stable from run to run.
    Console.WriteLine($"  {moment}: hidden [{string.Join(" ", level.Session.Flags.Order())}], pause lock {level.PauseLock}, "
        + $"state {player.StateMachine.State}, Speed.Y {player.Speed.Y}, sounds [{string.Join(" ", Audio.Played)}], music [{Audio.CurrentMusic}]");
}
