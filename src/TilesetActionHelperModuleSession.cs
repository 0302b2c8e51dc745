/*
 * Holds the glitch refill settings shared by the controller, trigger and module hooks for the
 * current session.
 */
namespace Celeste.Mod.TilesetActionHelper;

public class TilesetActionHelperModuleSession : EverestModuleSession
{
    public bool glitchRefillCreated = false;
    public int glitchRefillSoundIndex = 0;
    public bool glitchRefillActive = false;
    public bool glitchRefillInvert = false;
}
