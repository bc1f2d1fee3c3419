/*
 * Map builds a level, adds a player, and creates the mod's trigger for an id from map data at x
 * 100 with a 16 by 16 box, and Step advances the level a set number of frames.
 */
using System.Reflection;
using Celeste;
using Celeste.Mod.Entities;
using Celeste.Mod.turnstilecataract;
using Microsoft.Xna.Framework;

namespace Tests;

// The game's part: a level with a player and a trigger made from map data by its id.
internal static class Map
{
    public static (Level Level, Player Player, Trigger Trigger) Build(string id, string textKey = "")
    {
        Level level = new Level();
        Player player = new Player();
        level.Add(player);
        // Single throws unless exactly one type in the mod carries the id.
        Type type = typeof(turnstilecataractModule).Assembly.GetTypes().Single(t => t.GetCustomAttribute<CustomEntityAttribute>()?.ID == id);
        // The default empty text key serves triggers that do not read it, such as the intro
        // trigger.
        EntityData data = new EntityData { Position = new Vector2(100f, 0f), Width = 16, Height = 16, Values = { ["text"] = textKey } };
        Trigger trigger = (Trigger)Activator.CreateInstance(type, data, Vector2.Zero);
        level.Add(trigger);
        return (level, player, trigger);
    }

    public static void Step(Level level, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            level.Update();
        }
    }
}
