/*
 * Checks the mod's refill controller, enable trigger and spring hook against the stub game through
 * Start's helpers. xUnit makes a fresh instance for each test, so the field initializer loads the
 * module and Dispose unloads it, keeping the static hooks from piling up across tests. Each test
 * builds its own levels around one shared player and reads the session's NoRefills, the player's
 * Dashes or the controller the tracker finds.
 */
using Celeste;
using Celeste.Mod.TilesetActionHelper;
using Xunit;
using static Celeste.Spring;
using static Start;

// One class, since the module and the hooks are static.
public class ModTests : IDisposable
{
    private readonly TilesetActionHelperModule module = LoadModule();
    private readonly Player player = new(new(8, 24));

    public void Dispose() => module.Unload();

    private int SpringDashes(Orientations orientation, float x, float y, params EntityData[] room) =>
        TouchSpring(NewLevel(player, room), player, new(new(x, y), orientation));

    [Fact]
    public void UnloadRemovesBothHooks()
    {
        // Unhooked, the spring obeys the controller's flag for the player in the air.
        module.Unload();
        Assert.Equal(0, SpringDashes(Orientations.Floor, 8, 24, Controller()));
        Assert.Null(ControllerIn(NewLevel(player)));
    }

    [Theory]
    [InlineData(28f, false, true)]
    [InlineData(19f, false, false)] // 4 px to the left is on index 40
    [InlineData(8f, true, true)]
    public void ControllerBlocksRefillsOffTheChosenTiles(float x, bool invert, bool noRefills)
    {
        // At x=28 the player's 8 px hitbox spans x 24..31, over column 3 of index 7 only, so the
        // plain controller is expected to block refills; at x=8 it covers columns 0 and 1 of index
        // 40, which are blocked only when inverted.
        NewLevel(player, Controller(invert));
        Move(player, x);
        Assert.Equal(noRefills, player.level.Session.Inventory.NoRefills);
        Assert.Equal(noRefills ? 0 : 1, player.Dashes);
    }

    [Fact]
    public void TriggerSwitchesTheControllerAndTheSession()
    {
        Level level = NewLevel(player, Controller(), Trigger(false));
        // Standing on index 7 first turns NoRefills on; at x=-12 the hitbox spans x -16..-8, y
        // 16..24, the trigger's box, and lies off every tile, so no ground refill can hide the
        // result.
        Move(player, 28);
        Move(player, -12);
        Assert.False(ControllerIn(level).Active || TilesetActionHelperModule.Session.glitchRefillActive
            || level.Session.Inventory.NoRefills);
    }

    [Fact]
    public void ControllerCarriesAcrossRoomsAndReloads()
    {
        Assert.Null(ControllerIn(NewLevel(player)));
        Level level = NewLevel(player, Controller(startInactive: true));
        GlitchRefillController placed = ControllerIn(level);
        LoadRoom(level);
        Assert.Same(placed, ControllerIn(level));
        level = NewLevel(player);
        Assert.False(ControllerIn(level).Active);

        // The carried one takes the room's state, so it blocks refills on index 40.
        LoadRoom(level, Controller(invert: true));
        Move(player, 8);
        Assert.True(level.Session.Inventory.NoRefills);
        Assert.True(TilesetActionHelperModule.Session.glitchRefillInvert);
    }

    [Fact]
    public void SpringRefillsByTheSurfaceItIsMountedOn()
    {
        Assert.Equal(1, SpringDashes(Orientations.Floor, 28, 24));
        Assert.Equal(0, SpringDashes(Orientations.Floor, 28, 24, Controller()));
        Assert.Equal(1, SpringDashes(Orientations.Floor, 20, 24, Controller())); // 8 px along is on index 40
        Assert.Equal(1, SpringDashes(Orientations.Floor, 28, 24, Controller(invert: true)));
        Assert.Equal(1, SpringDashes(Orientations.Floor, 28, 24, Controller(startInactive: true)));
        // At (32, 4) a WallRight spring's hitbox spans x 24..32, against the index 40 wall column,
        // and the WallLeft one at x 40 sits on that wall's other side.
        Assert.Equal(1, SpringDashes(Orientations.WallRight, 32, 4, Controller()));
        Assert.Equal(1, SpringDashes(Orientations.WallLeft, 40, 4, Controller()));
    }
}
