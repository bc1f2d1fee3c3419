using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;

namespace Celeste.Mod.turnstilecataract;

[CustomEntity("turnstilecataract/introtrigger")]
public class IntroTrigger : Trigger
{
    public IntroTrigger(EntityData data, Vector2 offset) : base(data, offset)
    {
    }

    public override void OnEnter(Player player)
    {
        base.OnEnter(player);
        SceneAs<Level>().Add(new IntroCutscene());
        // Disabled so a second entry can't start the cutscene again.
        Collidable = false;
    }
}
