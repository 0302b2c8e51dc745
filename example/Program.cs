// The start: plays the mod's jobs on the stand-in and prints what the mod did.
using Celeste;
using Celeste.Mod;
using Celeste.Mod.TilesetActionHelper;
using Monocle;
using static Start;

TilesetActionHelperModule module = LoadModule();
Player player = new(new(8, 24));
Level level = NewLevel(player, Controller(), Trigger(false));
GlitchRefillController controller = ControllerIn(level);
void Print(string step) => Console.WriteLine(
    $"{step}: controller active={ControllerIn(level)?.Active}, NoRefills={level.Session.Inventory.NoRefills}, dashes={player.Dashes}");

foreach (float x in new[] { 8f, 28f, 19f })
{
    Move(player, x);
    Print($"player stands at x={x}");
}
Move(player, -12);
Print("player enters the trigger (state false)");
LoadRoom(level);
Print($"second room, none in it: same controller={ControllerIn(level) == controller}");
level = NewLevel(player);
Print($"reload, none in it: new controller={ControllerIn(level) != controller}");
LoadRoom(level, Trigger(true));
Print("player enters a trigger (state true)");
foreach (Spring spring in new Spring[] { new(new(28, 24), Spring.Orientations.Floor), new(new(8, 24), Spring.Orientations.Floor), new(new(32, 4), Spring.Orientations.WallRight) })
{
    TouchSpring(level, player, spring);
    Print($"player touches a {spring.Orientation} spring at {spring.Position}");
}
module.Unload();
level = NewLevel(player);
TouchSpring(level, player, new(new(28, 24), Spring.Orientations.Floor));
Print("Unload, new level, player touches a Floor spring at x=28");

// The mod loader's and the game's part, as the start and the tests play it.
public static class Start
{
    // As the loader does: a session of the module's type, then Load.
    public static TilesetActionHelperModule LoadModule()
    {
        TilesetActionHelperModule module = new();
        module._Session = (EverestModuleSession)Activator.CreateInstance(module.SessionType);
        module.Load();
        return module;
    }

    public static GlitchRefillController ControllerIn(Level level) => level.Tracker.GetEntity<GlitchRefillController>();

    public static EntityData Controller(bool invert = false, bool startInactive = false) =>
        new() { Name = "Aftermath/GlitchRefillController", Values = { ["invert"] = invert, ["startInactive"] = startInactive } };

    public static EntityData Trigger(bool state) =>
        new() { Name = "Aftermath/EnableGlitchRefillTrigger", Position = new(-16, 16), Width = 8, Height = 8, Values = { ["state"] = state } };

    // A floor at y 24, of index 40 at x 0..16 and 7 at x 16..48; a wall of 40 at x 32..40.
    public static Level NewLevel(Player player, params EntityData[] room)
    {
        Level level = new();
        SolidTiles tiles = new(new[,] { { 0, 0, 0, 0, 40, 0 }, { 0, 0, 0, 0, 40, 0 }, { 0, 0, 0, 0, 40, 0 }, { 40, 40, 7, 7, 7, 7 } });
        tiles.AddTag(Tags.Global);
        level.Add(tiles);
        level.Add(player);
        LoadRoom(level, room);
        return level;
    }

    public static void LoadRoom(Level level, params EntityData[] room)
    {
        level.Room = room;
        level.LoadLevel(Player.IntroTypes.Respawn, false);
        level.Update();
    }

    // The controller updates after the player, so the second update shows its flag.
    public static void Move(Player player, float x, float y = 24)
    {
        player.Position = new(x, y);
        player.level.Update();
        player.Dashes = 0;
        player.level.Update();
    }

    // From the air, so only the spring can refill.
    public static int TouchSpring(Level level, Player player, Spring spring)
    {
        level.Add(spring);
        Move(player, spring.Position.X + spring.Hitbox.Center.X, spring.Position.Y + spring.Hitbox.Center.Y + 2);
        return player.Dashes;
    }
}
