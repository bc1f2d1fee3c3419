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
        // Adds a new cutscene each time the player enters this trigger.
        SceneAs<Level>().Add(new IntroCutscene());
    }
}
