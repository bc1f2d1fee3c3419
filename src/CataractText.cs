/*
 * Shows a line of dialog text along the bottom of the HUD after the player enters the trigger. A
 * coroutine fades the text in, holds it, fades it out and removes the entity. Render draws the
 * text character by character, with 't' in blue.
 */
using Microsoft.Xna.Framework;
using Celeste;
using Celeste.Mod.Entities;
using Monocle;
using System.Collections;

namespace Celeste.Mod.turnstilecataract;

[CustomEntity("turnstilecataract/cataracttext")]
public class CataractText : Trigger
{
    private readonly string text;

    private const float padding = 20f;
    private const float drawY = 1060f;
    private const float drawScale = 1.15f;

    private float drawAlpha;

    public CataractText(EntityData data, Vector2 offset) : base(data, offset)
    {
        // SubHUD draws in screen coordinates over the level; Global keeps the entity through room
        // transitions so the fade can finish.
        Tag = TagsExt.SubHUD | Tags.Global;
        text = Dialog.Get(data.Attr("text", ""));
        Visible = true;
    }

    public override void OnEnter(Player player)
    {
        base.OnEnter(player);
        Add(new Coroutine(AutomateTextAlpha()));
        // Turning collision off stops a second entry from starting another fade coroutine.
        Collidable = false;
    }

    private IEnumerator AutomateTextAlpha()
    {
        float p = 0f;
        while (p < 1f)
        {
            drawAlpha = Ease.CubeOut(p);
            yield return null;
            p += Engine.DeltaTime / 0.75f;
        }
        drawAlpha = 1f;
        // Holds full opacity for one second before the half-second fade out.
        yield return 1f;
        p = 1f;
        while (p > 0f)
        {
            drawAlpha = Ease.CubeOut(p);
            yield return null;
            p -= Engine.DeltaTime / 0.5f;
        }
        drawAlpha = 0f;
        RemoveSelf();
    }

    public override void Render()
    {
        if (drawAlpha <= 0) return;

        base.Render();
        PixelFont font = Dialog.Languages["english"].Font;
        float face = Dialog.Languages["english"].FontFaceSize;
        PixelFontSize fontSize = font.Get(face);
        float x = padding;

        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            Color color = (c == 't') ? Calc.HexToColor("#4040e0") : Calc.HexToColor("#e0e0e0");

            font.DrawOutline(face, c.ToString(), new Vector2(x, drawY), new Vector2(0f, 1f), Vector2.One * drawScale, color * drawAlpha, 2f, Color.Black * drawAlpha);
            // Advances by the character's measured width, scaled to match the drawn size.
            x += fontSize.Measure(c).X * drawScale;
        }
    }
}
