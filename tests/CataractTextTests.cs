/*
 * These tests check the cataract text trigger. After the player enters, the text behind the dialog
 * key is drawn fully opaque along the bottom, grey except for blue t's, and the trigger removes
 * itself once its showing is over. Nothing is drawn before entry, coming back while the fade runs
 * still ends fully shown, and a missing key draws nothing but still ends.
 */
using Celeste;
using Celeste.Mod.turnstilecataract;
using Microsoft.Xna.Framework;
using Monocle;
using Xunit;

namespace Tests;

public class CataractTextTests
{
    /// <summary>
    /// One font is shared by every test here, so each render clears what it recorded before.
    /// </summary>
    private static readonly PixelFont font = Dialog.Languages["english"].Font;

    private static int RenderedAlpha(Trigger text)
    {
        font.Drawn.Clear();
        text.Render();
        // An alpha of 0 stands for "nothing drawn" as well as for fully transparent, so both read
        // the same.
        return font.Drawn.Count == 0 ? 0 : font.Drawn[0].Color.A;
    }

    [Fact]
    public void EnteringShowsTheTextWithBlueTsThenTheTriggerGoes()
    {
        Dialog.Languages["english"].Dialog["cataract_at"] = "at t";
        (Level level, Player player, Trigger text) = Map.Build("turnstilecataract/cataracttext", "cataract_at");
        player.Position = text.Position;
        // At 80 frames the text is fully opaque, and the 60 further frames below are enough for it
        // to fade out and remove itself.
        Map.Step(level, 80);

        Assert.Equal(255, RenderedAlpha(text));
        Color grey = new Color(0xe0, 0xe0, 0xe0);
        Color blue = new Color(0x40, 0x40, 0xe0);
        Assert.Equal(new[] { "a", "t", " ", "t" }, font.Drawn.Select(d => d.Text));
        Assert.Equal(new[] { grey, blue, grey, blue }, font.Drawn.Select(d => d.Color));
        for (int i = 0; i < 4; i++)
        {
            // 32 is the stub's glyph width at face size 64, so the second glyph sits at x 20 +
            // 36.8 = 56.8 and every glyph sits at y 1060.
            Assert.Equal(new Vector2(20f + i * 32f * 1.15f, 1060f), font.Drawn[i].Position);
        }
        Map.Step(level, 60);
        Assert.Null(level.Tracker.GetEntity<CataractText>());
    }

    [Fact]
    public void DrawsNothingBeforeEntryFadesOnceAndGoesEvenWithoutText()
    {
        Dialog.Languages["english"].Dialog["cataract_once"] = "once";
        (Level level, Player player, Trigger text) = Map.Build("turnstilecataract/cataracttext", "cataract_once");
        // The player is still at the origin, outside the 16 by 16 box at x 100, so nothing has
        // started yet.
        Map.Step(level, 10);
        Assert.Equal(0, RenderedAlpha(text));

        // Leaves while the first fade is still fading in, comes back, and is checked while it holds.
        player.Position = text.Position;
        Map.Step(level, 30);
        player.Position = Vector2.Zero;
        Map.Step(level, 2);
        player.Position = text.Position;
        Map.Step(level, 28);
        Assert.Equal(255, RenderedAlpha(text));

        (Level emptyLevel, Player emptyPlayer, Trigger empty) = Map.Build("turnstilecataract/cataracttext", "cataract_missing");
        emptyPlayer.Position = empty.Position;
        // The stub's Dialog.Get gives an empty string for a missing key, so nothing is drawn, yet
        // the trigger still goes away after the same number of frames.
        Map.Step(emptyLevel, 80);
        Assert.Equal(0, RenderedAlpha(empty));
        Map.Step(emptyLevel, 60);
        Assert.Null(emptyLevel.Tracker.GetEntity<CataractText>());
    }
}
