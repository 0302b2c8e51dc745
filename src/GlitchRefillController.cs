/*
 * Decides each frame whether the player may regain dashes, from the step sound index of the solids
 * just under the player. The map-placed constructor writes its settings to the module session. The
 * module uses them to rebuild a controller in later rooms, and the Global tag keeps an instance
 * alive across room changes. Awake folds duplicates into the tracked instance. The trigger and the
 * spring hook find that instance through the tracker and read its Active flag.
 */
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;
using Monocle;
using System.Linq;

namespace Celeste.Mod.TilesetActionHelper
{
    [Tracked(false)]
    [CustomEntity("Aftermath/GlitchRefillController")]
    public class GlitchRefillController : Entity
    {
        private static TilesetActionHelperModuleSession Session => TilesetActionHelperModule.Session;

        /// <summary>
        /// Used by the module when a level loads without a controller; it restores only the active
        /// flag, because the other settings are already in the session.
        /// </summary>
        internal GlitchRefillController()
        {
            Active = Session.glitchRefillActive;
            AddTag(Tags.Global);
        }

        /// <summary>
        /// Map-placed form: saves index (default 40), invert and the start state to the session so
        /// they outlive this entity; the position is ignored.
        /// </summary>
        public GlitchRefillController(EntityData data, Vector2 _)
        {
            Session.glitchRefillSoundIndex = data.Int("index", 40);
            Session.glitchRefillInvert = data.Bool("invert", false);
            Active = Session.glitchRefillActive = !data.Bool("startInactive", false);
            Session.glitchRefillCreated = true;
            AddTag(Tags.Global);
        }

        public override void Awake(Scene scene)
        {
            base.Awake(scene);

            // Global tag means a room's controller can meet a carried-over one; only the tracked
            // one stays, and takes this one's state.
            if (scene.Tracker.GetEntity<GlitchRefillController>() is var tracked && tracked != this)
            {
                tracked.Active = Active;
                RemoveSelf();
            }
        }

        /// <summary>
        /// Monocle skips Update on inactive entities, so while disabled this leaves NoRefills at
        /// whatever it last set.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (SceneAs<Level>().Tracker.GetEntity<Player>() is Player player)
            {
                Vector2 offset = Vector2.UnitX * 4f;

                // NoRefills is true when no solid under the player matches, flipped by invert;
                // e.g. with invert false and no match, null == null gives true, true ^ false stays
                // true, and refills are blocked.
                SceneAs<Level>().Session.Inventory.NoRefills = (player.CollideAll<Solid>(player.Position + Vector2.UnitY)
                    .Cast<Solid>()
                    .FirstOrDefault(s =>
                    {
                        // The player's own spot is tested first, then 4 px right and 4 px left, so
                        // standing across a tile edge still counts; each shift is undone before
                        // the next test.
                        bool valid = s.GetStepSoundIndex(player) == Session.glitchRefillSoundIndex;
                        if (!valid)
                        {
                            player.Position += offset;
                            valid = s.GetStepSoundIndex(player) == Session.glitchRefillSoundIndex;
                            player.Position -= offset;
                        }
                        if (!valid)
                        {
                            player.Position -= offset;
                            valid = s.GetStepSoundIndex(player) == Session.glitchRefillSoundIndex;
                            player.Position += offset;
                        }
                        return valid;
                    })
                    == null) ^ Session.glitchRefillInvert;
            }
        }
    }
}
