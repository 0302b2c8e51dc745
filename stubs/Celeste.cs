// Stand-in for the game (Celeste): only what the mod and the start reach.
using System.Reflection;
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste;

public class EntityData
{
    public string Name;
    public Vector2 Position;
    public int Width, Height;
    public Dictionary<string, object> Values = new();

    /// <summary>
    /// A value stored as a string makes this cast throw, whereas the game's EntityData.Bool also
    /// parses strings and falls back to the default.
    /// </summary>
    public bool Bool(string key, bool defaultValue) => (bool)Values.GetValueOrDefault(key, defaultValue);
    public int Int(string key, int defaultValue) => (int)Values.GetValueOrDefault(key, defaultValue);
}

public class PlayerInventory
{
    public bool NoRefills;
}

public class Session
{
    public PlayerInventory Inventory = new();
}

public class Level : Scene
{
    public Session Session = new();
    public EntityData[] Room = [];

    public void LoadLevel(Player.IntroTypes playerIntro, bool isFromLoader) =>
        On.Celeste.Level.Wrap((self, _, _) => self.BuildRoom())(this, playerIntro, isFromLoader);

    /// <summary>
    /// Builds the room only from Room, creating each entry as the CustomEntity type whose IDs hold
    /// its Name, and at once removes every entity but the player and Global-tagged ones; the game's
    /// LoadLevel reads the map's own data instead.
    /// </summary>
    private void BuildRoom()
    {
        foreach (Entity entity in Entities.ToList())
            if (entity is not Player && (entity.Tag & Tags.Global) == 0)
                entity.RemoveSelf();
        foreach (EntityData data in Room)
            Add((Entity)Activator.CreateInstance(AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "Celeste"))
                .SelectMany(a => a.GetTypes())
                .First(t => t.GetCustomAttribute<CustomEntityAttribute>()?.IDs.Contains(data.Name) == true), data, Vector2.Zero));
    }
}

// Position is at the feet.
public class Player : Entity
{
    public enum IntroTypes { Respawn }

    public Level level;
    public int Dashes;
    private List<Entity> triggers = new();

    public Player(Vector2 position)
    {
        Position = position;
        Hitbox = new(-4, -8, 8, 8);
    }

    public override void Awake(Scene scene) => level = scene as Level;

    public override void Update()
    {
        if (CollideAll<Solid>(Position + Vector2.UnitY).Count > 0)
            RefillDash();
        List<Entity> now = CollideAll<Trigger>(Position);
        foreach (Trigger trigger in now.Except(triggers))
            trigger.OnEnter(this);
        triggers = now;
        foreach (Spring spring in CollideAll<Spring>(Position))
            spring.OnCollide(this);
    }

    internal void RefillDash()
    {
        if (!level.Session.Inventory.NoRefills)
            Dashes = 1;
    }
}

public class Trigger : Entity
{
    public Trigger(EntityData data, Vector2 offset)
    {
        Position = data.Position + offset;
        Hitbox = new(0, 0, data.Width, data.Height);
    }

    public virtual void OnEnter(Player player) { }
}

// Position is where it is mounted; the hitbox stands out from there.
public class Spring : Entity
{
    public enum Orientations { Floor, WallLeft, WallRight }

    public Orientations Orientation;

    public Spring(Vector2 position, Orientations orientation)
    {
        Position = position;
        Orientation = orientation;
        Hitbox = orientation switch { Orientations.Floor => new(-8, -8, 16, 8), Orientations.WallLeft => new(0, -8, 8, 16), _ => new(-8, -8, 8, 16) };
    }

    internal void OnCollide(Player player) => On.Celeste.Spring.Wrap((_, player) => player.RefillDash())(this, player);
}

public class Solid : Entity
{
    public virtual int GetStepSoundIndex(Entity entity) => -1;
}

// 8x8 tiles from the level's origin, [row, column], each with its surface sound index; 0 is no tile.
public class SolidTiles(int[,] tiles) : Solid
{
    public override int GetStepSoundIndex(Entity entity) => TileAt(entity.Position) is int index and not 0 ? index : -1;

    internal override bool Overlaps(Rectangle box)
    {
        for (int y = box.Top; y < box.Bottom; y++)
            for (int x = box.Left; x < box.Right; x++)
                if (TileAt(new(x, y)) != 0)
                    return true;
        return false;
    }

    private int TileAt(Vector2 at)
    {
        int x = (int)MathF.Floor(at.X / 8), y = (int)MathF.Floor(at.Y / 8);
        return y >= 0 && y < tiles.GetLength(0) && x >= 0 && x < tiles.GetLength(1) ? tiles[y, x] : 0;
    }
}
