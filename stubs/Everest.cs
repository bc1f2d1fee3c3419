// Stand-in for the game's mod loader: the module base class, its logger, its extra tags and the
// attribute by which a map names a custom entity.
namespace Celeste.Mod
{
    public abstract class EverestModule
    {
        public abstract void Load();

        public abstract void Unload();
    }

    public enum LogLevel
    {
        Info
    }

    public static class Logger
    {
        public static void SetLogLevel(string tag, LogLevel level)
        {
        }
    }

    public static class TagsExt
    {
        public const int SubHUD = 2;
    }
}

namespace Celeste.Mod.Entities
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CustomEntityAttribute : Attribute
    {
        public readonly string ID;

        public CustomEntityAttribute(string id)
        {
            ID = id;
        }
    }
}
