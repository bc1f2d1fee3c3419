// Stand-in for the game's engine: a 60 fps clock, scenes, entities, coroutines, helpers, and a
// font that keeps what it was asked to draw.
using System.Collections;
using Microsoft.Xna.Framework;

namespace Monocle;

public static class Engine
{
    /// <summary>
    /// This is fixed at one sixtieth here, while Monocle sets it every frame from the elapsed time
    /// and the time rate.
    /// </summary>
    public static float DeltaTime => 1f / 60f;
    public static float RawDeltaTime => 1f / 60f;
}

public class Component
{
    public virtual void Update()
    {
    }
}

public class Coroutine : Component
{
    private readonly IEnumerator routine;
    private int framesLeft;
    private bool finished;

    public Coroutine(IEnumerator routine)
    {
        this.routine = routine;
    }

    // Resumes one frame after null, and a float's seconds in whole frames later.
    public override void Update()
    {
        if (finished || --framesLeft > 0) return;
        finished = !routine.MoveNext();
        // A yielded IEnumerator only waits one frame here, while Monocle's Coroutine runs it as a
        // nested routine.
        framesLeft = routine.Current is float seconds ? (int)MathF.Round(seconds / Engine.DeltaTime) : 1;
    }
}

public class Entity
{
    public Vector2 Position;
    public int Tag;
    public bool Visible = true;
    public bool Collidable = true;
    public Scene Scene;
    private readonly List<Component> components = new List<Component>();

    public void Add(Component component) => components.Add(component);

    public void RemoveSelf() => Scene?.Remove(this);

    public T SceneAs<T>() where T : Scene => Scene as T;

    public virtual void Added(Scene scene) => Scene = scene;

    public virtual void Update()
    {
        foreach (Component component in components.ToArray())
        {
            component.Update();
        }
    }

    public virtual void Render()
    {
    }
}

public class Scene
{
    public readonly Tracker Tracker = new Tracker();

    public List<Entity> Entities => Tracker.Entities;

    public void Add(Entity entity)
    {
        // The entity is added and Added is called at once, while Monocle queues it and adds it
        // when the scene next updates its lists.
        Entities.Add(entity);
        entity.Added(this);
    }

    public void Remove(Entity entity)
    {
        Entities.Remove(entity);
        entity.Scene = null;
    }

    public virtual void Update()
    {
        foreach (Entity entity in Entities.ToArray())
        {
            if (entity.Scene == this) entity.Update();
        }
    }
}

public class Tracker
{
    internal readonly List<Entity> Entities = new List<Entity>();

    public T GetEntity<T>() where T : Entity => Entities.OfType<T>().FirstOrDefault();
}

public static class Ease
{
    public static float CubeOut(float t) => 1f - MathF.Pow(1f - t, 3f);
}

public static class Calc
{
    public static Color HexToColor(string hex)
    {
        int rgb = Convert.ToInt32(hex.TrimStart('#'), 16);
        return new Color(rgb >> 16, (rgb >> 8) & 0xff, rgb & 0xff);
    }
}

public class PixelFont
{
    public readonly List<(string Text, Vector2 Position, Color Color)> Drawn = new List<(string Text, Vector2 Position, Color Color)>();

    public PixelFontSize Get(float size) => new PixelFontSize { Size = size };

    public void DrawOutline(float size, string text, Vector2 position, Vector2 justify, Vector2 scale, Color color, float stroke, Color strokeColor) => Drawn.Add((text, position, color));
}

public class PixelFontSize
{
    public float Size;

    // Every glyph is half the face size wide.
    public Vector2 Measure(char c) => new Vector2(Size / 2f, Size);
}
