// Stand-in for the mod loader (Celeste.Mod): only what the mod and the start reach.

namespace Celeste.Mod
{
    public abstract class EverestModule
    {
        public virtual Type SessionType => typeof(EverestModuleSession);
        public EverestModuleSession _Session;

        public abstract void Load();
        public abstract void Unload();
    }

    public class EverestModuleSession { }

    public enum LogLevel { Verbose }

    public static class Logger
    {
        public static void SetLogLevel(string tag, LogLevel level) { }
    }
}

namespace Celeste.Mod.Entities
{
    public class CustomEntityAttribute(params string[] ids) : Attribute
    {
        public readonly string[] IDs = ids;
    }
}
