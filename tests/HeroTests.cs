/*
 * These tests drive the hero through small levels that Play.Level builds from rows of characters.
 * Each test presses one button at a time, then checks the hero's cell, the sounds, the tile
 * characters and the shared values that follow. Rows are read top first, so a cell's y is the row
 * count minus one minus the row index: in a four-row level, the '@' in row 1 sits at y 2. Each
 * Play.Level call resets the engine, so a second level inside a test starts clean. The checks
 * treat AudioSource.played as holding only the sounds of the latest press.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HeroTests
{
    [Fact]
    public void StepOntoFloorMovesPlaysMoveAndNoteAndTicks()
    {
        // The hero starts at (1,2), and the 'b' in row 2, column 3 is cell (3,1).
        Scene s = Play.Level("#####", "#@..#", "#..b#", "#####");
        s.Press("Right");
        Assert.Equal(new Vector2Int(2, 2), s.HeroCell);
        // One step is one tick: the bud at (3,1) turns to 'B' on it, and the grow sound follows
        // move and do.
        Assert.Equal(new[] { "move", "do", "grow" }, AudioSource.played);
        Assert.Equal('B', s.At(3, 1));
        Assert.True(s.playerHasControl.value);
    }

    [Fact]
    public void WallOrMissingTerrainFailsWithoutTick()
    {
        // The space at (2,2) is a cell with no terrain, and the hero's left side is wall.
        Scene s = Play.Level("#####", "#@ b#", "#...#", "#####");
        s.Press("Right");
        Assert.Equal(new[] { "fail" }, AudioSource.played);
        s.Press("Left");
        Assert.Equal(new[] { "fail" }, AudioSource.played);
        Assert.Equal(new Vector2Int(1, 2), s.HeroCell);
        // Neither failed move ticks, so the bud at (3,2) is still a bud.
        Assert.Equal('b', s.At(3, 2));
    }

    [Fact]
    public void WaterShowsWaterSpriteWithoutShadowThenGroundAgain()
    {
        Scene s = Play.Level("#####", "#@~.#", "#####");
        s.Press("Right");
        // Entering water plays water first instead of move, and the next step onto floor switches
        // the sprite and shadow back.
        Assert.Equal("water", AudioSource.played[0]);
        Assert.Equal("heroWaterRight", s.gfx.sprite.name);
        Assert.False(s.shadow.enabled);
        s.Press("Right");
        Assert.Equal("move", AudioSource.played[0]);
        Assert.Equal("heroGroundRight", s.gfx.sprite.name);
        Assert.True(s.shadow.enabled);
    }

    [Fact]
    public void RoomChangePansCameraRestoresOldRoomAndMovesSavePoint()
    {
        // The hero at (14,1) takes the key at (15,1), then steps to (16,1), which sets screenX to
        // 1 and puts both the camera target and the camera at x 24.
        Scene s = Play.Level("###################", "#.............@k..#", "###################");
        s.Press("Right");
        Assert.Equal(1, s.keyCount.value);
        s.Press("Right");
        Assert.Equal(1, s.screenX.value);
        Assert.Equal(new Vector3(24, 4.5f, 0), s.playerCam.value.position);
        Assert.Equal(new Vector3(24, 4.5f, 0), s.cameraTransform.position);
        // The room that was left is put back as saved, so the taken key is at (15,1) again while
        // keyCount stays 1.
        Assert.Equal('k', s.At(15, 1));
        s.Press("Right");
        s.Press("Reset");
        // Reset now returns the hero to (16,1), where it entered the new room, not to the level
        // start.
        Assert.Equal(new Vector2Int(16, 1), s.HeroCell);
    }

    [Fact]
    public void ResetPutsRoomBackAsSavedAndHeroOnSavePoint()
    {
        Scene s = Play.Level("######", "#@k..#", "######");
        s.Press("Right");
        s.Press("Right");
        // After the key is taken and the hero moves on, Reset brings back the key, a count of 0
        // and the hero's first cell.
        s.Press("Reset");
        Assert.Equal('k', s.At(2, 1));
        Assert.Equal(0, s.keyCount.value);
        Assert.Equal(new Vector2Int(1, 1), s.HeroCell);
    }

    [Fact]
    public void AttackKillsSlimeAndStrandedBudWhoseBurstIsAtItsCell()
    {
        // The hero at (1,1) faces the slime 'B' at (2,1), with the bud 'b' at (2,2) next to it.
        Scene s = Play.Level("#####", "#.b.#", "#@B.#", "#####");
        s.Press("Right");
        Assert.Equal(new Vector2Int(1, 1), s.HeroCell);
        Assert.Equal('.', s.At(2, 1));
        Assert.Equal('.', s.At(2, 2));
        // Zipping the list with itself shifted by one checks that squish is played right before
        // attack.
        Assert.Contains(("squish", "attack"), AudioSource.played.Zip(AudioSource.played.Skip(1)));
        // The ten-particle burst sits at the bud's cell (2,2), offset by half a cell, at z -3.
        Assert.Equal(new Vector3(2.5f, 2.5f, -3), s.particles.bursts.Single(b => b.count == 10).position);

        // With no slime beside it, the bud is walked into: the hero ends on (2,1) and that cell is
        // floor.
        s = Play.Level("####", "#@b#", "####");
        s.Press("Right");
        Assert.Equal(new Vector2Int(2, 1), s.HeroCell);
        Assert.Equal('.', s.At(2, 1));
    }

    [Fact]
    public void SlimeGrownOntoHeroKillsThenRoomComesBackAsSaved()
    {
        // R is at (1,2), the hero at (2,2), the key at (3,2) and G at (2,1); after the hero takes
        // the key and comes back, a green bud 'g' is on the hero's cell, and the third press kills
        // the hero.
        Scene s = Play.Level("######", "#R@k.#", "#.G..#", "######");
        s.Press("Right");
        s.Press("Left");
        Assert.Equal('g', s.At(2, 2));
        s.Press("Left");
        Assert.Contains("death", AudioSource.played);
        Assert.Contains(s.particles.bursts, b => b.count == 75 && b.colors.gradient == s.green && b.position == new Vector3(2.5f, 2.5f, -3));
        Assert.Equal("heroDeathGreen", s.deathSlime.sprite.name);
        // Death reloads the room as saved: the key is back at (3,2), the bud is gone, the count is
        // 0, and the hero is at its start with control and its normal sprite.
        Assert.Equal("#R.k.#", string.Concat(Enumerable.Range(0, 6).Select(x => s.At(x, 2))));
        Assert.Equal("#.G..#", string.Concat(Enumerable.Range(0, 6).Select(x => s.At(x, 1))));
        Assert.Equal(0, s.keyCount.value);
        Assert.Equal(new Vector2Int(2, 2), s.HeroCell);
        Assert.True(s.playerHasControl.value);
        Assert.True(s.gfx.enabled && !s.deathSlime.enabled);
    }

    [Fact]
    public void KeyIsCountedAndSlimedKeyBecomesPlainKey()
    {
        Scene s = Play.Level("#####", "#@kK#", "#####");
        s.Press("Right");
        Assert.Equal(1, s.keyCount.value);
        Assert.Equal('.', s.At(2, 1));
        Assert.Equal("get", AudioSource.played[0]);
        Assert.Equal("01", s.keyText.text);
        // Stepping toward the slimed key 'K' turns it into 'k', while the hero stays at (2,1).
        s.Press("Right");
        Assert.Equal('k', s.At(3, 1));
        Assert.Equal(new Vector2Int(2, 1), s.HeroCell);

        KeyTile key = (KeyTile)s.tiles['k'];
        // Fresh KeyTile objects give Assert.Same distinct targets for the green and red cases.
        key.greenSlimeKey = new KeyTile();
        key.redSlimeKey = new KeyTile();
        Assert.Same(key, key.GetSlimeTile(SlimeColor.NONE));
        Assert.Same(s.tiles['K'], key.GetSlimeTile(SlimeColor.BLUE));
        Assert.Same(key.greenSlimeKey, key.GetSlimeTile(SlimeColor.GREEN));
        Assert.Same(key.redSlimeKey, key.GetSlimeTile(SlimeColor.RED));
    }

    [Fact]
    public void EscapeHeldPastFourSecondsQuitsAndReleasedSoonerFadesBack()
    {
        Scene s = Play.Level("###", "#@#", "###");
        Input.SetButton("Escape", true);
        // Play.Run runs seconds divided by Scene.FRAME frames, rounded to a whole number.
        Play.Run(2);
        Input.SetButton("Escape", false);
        Play.Run(0.2f);
        // The button was released after 2 s: the fade is still above 0.5 after 0.2 s and is 0
        // after 0.3 s.
        Assert.True(s.escapeFade.alpha > 0.5f);
        Play.Run(0.1f);
        Assert.Equal(0, s.escapeFade.alpha);
        Input.SetButton("Escape", true);
        // On a fresh hold there is no quit at 3.9 s, but there is one by 4.1 s.
        Play.Run(3.9f);
        Assert.False(Application.hasQuit);
        Play.Run(0.2f);
        Assert.True(Application.hasQuit);
    }
}
