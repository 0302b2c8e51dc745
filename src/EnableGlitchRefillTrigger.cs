/*
 * Turns the glitch refill controller on or off when the player enters, and stores the choice in
 * the session so controllers rebuilt later keep it.
 */
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;

namespace Celeste.Mod.TilesetActionHelper;

[CustomEntity("Aftermath/EnableGlitchRefillTrigger")]
public class EnableGlitchRefillTrigger : Trigger
{
    private readonly bool state;

    public EnableGlitchRefillTrigger(EntityData data, Vector2 offset) : base(data, offset)
    {
        state = data.Bool("state", false);
    }

    public override void OnEnter(Player player)
    {
        base.OnEnter(player);

        if (player.level.Tracker.GetEntity<GlitchRefillController>() is GlitchRefillController controller) {
            controller.Active = TilesetActionHelperModule.Session.glitchRefillActive = state;
        }

        // A disabled controller stops updating, so NoRefills would stay at its last value;
        // clearing it gives normal refills back.
        if (!state)
            SceneAs<Level>().Session.Inventory.NoRefills = false;
    }
}
