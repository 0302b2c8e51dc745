// Stand-in for the game's engine (Monocle): only what the mod and the start reach.
using Microsoft.Xna.Framework;

namespace Monocle;

public static class Tags
{
    public const int Global = 1;
}

public class TrackedAttribute : Attribute
{
    public TrackedAttribute(bool inherited) { }
}

public class Entity
{
    public Vector2 Position;
    public bool Active = true;
    public Scene Scene;
    // Relative to Position.
    public Rectangle Hitbox;
    internal int Tag;
    internal bool Awoken;

    public void AddTag(int tag) => Tag |= tag;
    public void RemoveSelf() => Scene?.Entities.Remove(this);
    public T SceneAs<T>() where T : Scene => Scene as T;
    public virtual void Awake(Scene scene) { }
    public virtual void Update() { }

    public List<Entity> CollideAll<T>(Vector2 at) where T : Entity =>
        Scene.Entities.Where(e => e is T && e != this && e.Overlaps(HitboxAt(at))).ToList();

    internal virtual bool Overlaps(Rectangle box) => HitboxAt(Position).Intersects(box);

    private Rectangle HitboxAt(Vector2 at) => new((int)at.X + Hitbox.X, (int)at.Y + Hitbox.Y, Hitbox.Width, Hitbox.Height);
}

public class Scene
{
    internal readonly List<Entity> Entities = new();

    public Tracker Tracker => new(this);

    public void Add(Entity entity)
    {
        entity.Scene = this;
        entity.Awoken = false;
        Entities.Add(entity);
    }

    public void Update()
    {
        foreach (Entity entity in Entities.ToList())
            if (!entity.Awoken)
            {
                entity.Awoken = true;
                entity.Awake(this);
            }
        foreach (Entity entity in Entities.ToList())
            if (entity.Active)
                entity.Update();
    }
}

public class Tracker(Scene scene)
{
    /// <summary>
    /// Finds any entity of type T with no Tracked attribute needed, unlike Monocle, whose Tracker
    /// throws for a type not marked Tracked.
    /// </summary>
    public T GetEntity<T>() where T : Entity => scene.Entities.OfType<T>().FirstOrDefault();
}
