/*
 * Hooks level loading and spring collisions to carry the glitch refill rule across rooms and apply
 * it to springs. After each level load, a controller is re-added from session state if a map
 * controller was created before. When a spring is touched and the controller is active, the refill
 * rule follows the tileset under the spring, but only while the original spring handler runs. Load
 * attaches the two hooks and Unload detaches the same two.
 */
using System;
using Microsoft.Xna.Framework;
using System.Linq;

namespace Celeste.Mod.TilesetActionHelper;

public class TilesetActionHelperModule : EverestModule
{
    public static TilesetActionHelperModule Instance { get; private set; }

    public override Type SessionType => typeof(TilesetActionHelperModuleSession);
    /// <summary>
    /// The cast holds because SessionType makes Everest create this session class.
    /// </summary>
    public static TilesetActionHelperModuleSession Session => (TilesetActionHelperModuleSession)Instance._Session;

    public TilesetActionHelperModule()
    {
        Instance = this;
        Logger.SetLogLevel(nameof(TilesetActionHelperModule), LogLevel.Verbose);
    }

    public override void Load()
    {
        On.Celeste.Level.LoadLevel += AddGlitchRefillController;
        On.Celeste.Spring.OnCollide += OnTilesetCheck;
    }

    public override void Unload()
    {
        On.Celeste.Level.LoadLevel -= AddGlitchRefillController;
        On.Celeste.Spring.OnCollide -= OnTilesetCheck;
    }

    /// <summary>
    /// Runs after the original load; a new controller is added only when the tracker shows none and
    /// a map controller was created earlier in this session.
    /// </summary>
    private void AddGlitchRefillController(On.Celeste.Level.orig_LoadLevel orig, Level self, Player.IntroTypes playerIntro, bool isFromLoader)
    {
        orig.Invoke(self, playerIntro, isFromLoader);

        if (self.Tracker.GetEntity<GlitchRefillController>() == null && Session.glitchRefillCreated)
            self.Add(new GlitchRefillController());
    }

    private static void OnTilesetCheck(On.Celeste.Spring.orig_OnCollide orig, Spring self, Player player)
    {
        GlitchRefillController controller = player.level.Tracker.GetEntity<GlitchRefillController>();
        // With no controller, or an inactive one, the spring behaves as usual.
        if (controller == null || !controller.Active)
        {
            orig.Invoke(self, player);
            return;
        }

        // Pushes the spring into the surface it is mounted on, 1 px down for floor springs and 4
        // px out for wall ones, so the overlap test finds that solid.
        Vector2 offset = self.Orientation switch
        {
            Spring.Orientations.Floor => Vector2.UnitY,
            Spring.Orientations.WallLeft => Vector2.UnitX * -4f,
            Spring.Orientations.WallRight => Vector2.UnitX * 4f,
            _ => Vector2.Zero
        };

        self.Position += offset;

        bool state = (self.CollideAll<Solid>(self.Position)
            .Cast<Solid>()
            .FirstOrDefault(s =>
            {
                // Samples along the surface, at the pushed spot and 8 px either way, so a spring
                // on a tile edge still matches; each shift is undone.
                Vector2 offset = self.Orientation switch
                {
                    Spring.Orientations.Floor => Vector2.UnitX,
                    Spring.Orientations.WallLeft or Spring.Orientations.WallRight => Vector2.UnitY,
                    _ => Vector2.Zero
                } * 8f;

                bool valid = s.GetStepSoundIndex(self) == Session.glitchRefillSoundIndex;
                if (!valid)
                {
                    self.Position += offset;
                    valid = s.GetStepSoundIndex(self) == Session.glitchRefillSoundIndex;
                    self.Position -= offset;
                }
                if (!valid)
                {
                    self.Position -= offset;
                    valid = s.GetStepSoundIndex(self) == Session.glitchRefillSoundIndex;
                    self.Position += offset;
                }

                return valid;
            })
            == null) ^ Session.glitchRefillInvert;

        // The spring goes back to its real position before the original handler runs.
        self.Position -= offset;

        // NoRefills holds the tileset result only while the original handler runs, and the earlier
        // value is then put back, so the spring follows its own surface without changing the
        // player's ground state.
        bool noRefills = self.SceneAs<Level>().Session.Inventory.NoRefills;
        self.SceneAs<Level>().Session.Inventory.NoRefills = state;
        orig.Invoke(self, player);
        self.SceneAs<Level>().Session.Inventory.NoRefills = noRefills;
    }
}
