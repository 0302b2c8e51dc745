// Stand-in for the hooks that the mod loader generates; the latest added is outermost.
using Game = Celeste;

namespace On.Celeste;

public static class Level
{
    public delegate void orig_LoadLevel(Game.Level self, Game.Player.IntroTypes playerIntro, bool isFromLoader);
    public delegate void hook_LoadLevel(orig_LoadLevel orig, Game.Level self, Game.Player.IntroTypes playerIntro, bool isFromLoader);
    public static event hook_LoadLevel LoadLevel;

    internal static orig_LoadLevel Wrap(orig_LoadLevel body) => (LoadLevel?.GetInvocationList() ?? []).Cast<hook_LoadLevel>()
        .Aggregate(body, (inner, hook) => (self, playerIntro, isFromLoader) => hook(inner, self, playerIntro, isFromLoader));
}

public static class Spring
{
    public delegate void orig_OnCollide(Game.Spring self, Game.Player player);
    public delegate void hook_OnCollide(orig_OnCollide orig, Game.Spring self, Game.Player player);
    public static event hook_OnCollide OnCollide;

    internal static orig_OnCollide Wrap(orig_OnCollide body) => (OnCollide?.GetInvocationList() ?? []).Cast<hook_OnCollide>()
        .Aggregate(body, (inner, hook) => (self, player) => hook(inner, self, player));
}
