/*
 * These tests run the game's tiles on the stub tilemap: slime budding and maturing tick by tick,
 * the buttons' shared state, water animation, TileMapFixer moving tiles to the z of their row,
 * WangTile composing corners and SlimeTile matching rules across layers. The level-based tests go
 * through Play.Level and Scene.Press, with y counted up from the bottom row. The others build a
 * Tilemap directly and read the sprite each cell chose at its last refresh.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class TileTests
{
    [Fact]
    public void MatureSlimeBudsOnOpenSidesAfterClockCycleAndBudMatures()
    {
        Scene s = Play.Level(
            "#################",
            "#................",
            "#@.............B.",
            "#..............#.",
            "#################");
        // With the hero at (1,2) and the slime B at (15,2), the first tick leaves (14,2) empty,
        // and the second puts buds on the slime's left side (14,2) and upper side (15,3).
        s.Press("Right");
        Assert.Equal('.', s.At(14, 2));
        s.Press("Left");
        Assert.Equal('b', s.At(14, 2));
        Assert.Equal('b', s.At(15, 3));
        // The right side (16,2) is floor yet gets no bud, and the wall below at (15,1) stays wall.
        Assert.Equal('.', s.At(16, 2));
        Assert.Equal('#', s.At(15, 1));
        Assert.Contains("grow", AudioSource.played);
        // One tick later both buds have matured to B.
        s.Press("Right");
        Assert.Equal('B', s.At(14, 2));
        Assert.Equal('B', s.At(15, 3));

        // With the slime at x 0, the bud at (1,1) and the hero at (2,1), the slime at the level's
        // left edge is still there after one tick.
        s = Play.Level("#####", "Bb@.#", "#####");
        s.Press("Right");
        Assert.Equal('B', s.At(1, 1));
    }

    [Fact]
    public void SlimeOnTheCellOfIndexZeroBuds()
    {
        // The space padding and eight empty rows place the slime at (16,9) in a 12-row level, with
        // the hero at (17,10).
        string[] rows = new[] { "                #####", "               #.@.#", "               #B..#", "               #####" }
            .Concat(Enumerable.Repeat("", 8)).ToArray();
        Scene s = Play.Level(rows);
        s.Press("Right");
        s.Press("Left");
        // After two ticks the slime buds up to (16,10) and right to (17,9).
        Assert.Equal('b', s.At(16, 10));
        Assert.Equal('b', s.At(17, 9));
    }

    [Fact]
    public void ButtonsAnyTriggeredSetsStateAllTriggeredClearsIt()
    {
        // The slime is at (1,1) and the buttons at (2,1) and (5,1), with only (2,1) next to the
        // slime; the state turns true on the second tick.
        Scene s = Play.Level("########", "#@.....#", "########", "#B_.._.#", "########");
        s.Press("Right");
        Assert.False(s.buttonState.value);
        s.Press("Left");
        Assert.True(s.buttonState.value);
        ((ButtonTile)s.tiles['_']).buttonType = ButtonTile.ButtonType.ALL_TRIGGERED;
        s.Press("Right");
        Assert.False(s.buttonState.value);
    }

    [Fact]
    public void WaterSpriteStepsThroughItsFramesOnATick()
    {
        Scene s = Play.Level("#####", "#@.~#", "#####");
        // Level tiles sit on the z of their row, so the water in row y 1 is at z 1.
        Vector3Int water = new Vector3Int(3, 1, 1);
        Assert.Equal("water", s.terrain.GetSprite(water).name);
        s.Press("Right");
        Assert.Equal("water2", s.terrain.GetSprite(water).name);
    }

    [Fact]
    public void TileMapFixerMovesTilesToZOfTheirRow()
    {
        Engine.Reset();
        GameObject map = new GameObject("map");
        Tilemap tilemap = map.AddComponent<Tilemap>();
        Tile tile = new Tile();
        tilemap.SetTile(new Vector3Int(0, 0, 0), tile);
        tilemap.SetTile(new Vector3Int(1, 2, 0), tile);
        // The fixer is added to an active object and so wakes before its bounds are set; the move
        // is checked only after one Engine.Frame.
        TileMapFixer fixer = map.AddComponent<TileMapFixer>();
        fixer.worldMaxX = fixer.worldMaxY = 3;
        Engine.Frame(Scene.FRAME);
        Assert.Same(tile, tilemap.GetTile(new Vector3Int(0, 0, 0)));
        // The tile in row 2 moves from z 0 to z 2, while the one in row 0 is already at its row's
        // z and stays.
        Assert.Same(tile, tilemap.GetTile(new Vector3Int(1, 2, 2)));
        Assert.Null(tilemap.GetTile(new Vector3Int(1, 2, 0)));
    }

    [Fact]
    public void WangTileComposesMatchingCornersAndIgnoresOtherGroups()
    {
        WangTile a = Wang("a"), b = Wang("b");
        GameObject map = new GameObject("map");
        Tilemap tilemap = map.AddComponent<Tilemap>();
        // Group a sits at (0,0) and to its right at (1,0), and group b sits above at (0,1).
        tilemap.SetTile(new Vector3Int(0, 0, 0), a);
        tilemap.SetTile(new Vector3Int(1, 0, 0), a);
        tilemap.SetTile(new Vector3Int(0, 1, 0), b);
        Texture2D texture = tilemap.GetSprite(new Vector3Int(0, 0, 0)).texture;
        // Quadrants of the composed texture are compared pixel by pixel with the corner pieces,
        // with y 16 as the top half; the b tile above is of another group and must not change
        // which pieces are chosen.
        Assert.Equal(a.topLeft_n_TL.texture.GetPixels(0, 0, 16, 16), texture.GetPixels(0, 16, 16, 16));
        Assert.Equal(a.topRight_R_T.texture.GetPixels(0, 0, 16, 16), texture.GetPixels(16, 16, 16, 16));
        Assert.Equal(a.bottomLeft_n_BL.texture.GetPixels(0, 0, 16, 16), texture.GetPixels(0, 0, 16, 16));
        Assert.Equal(a.bottomRight_R_B.texture.GetPixels(0, 0, 16, 16), texture.GetPixels(16, 0, 16, 16));
    }

    /// <summary>
    /// A Wang tile whose twenty corner pieces are each one solid colour of their own.
    /// </summary>
    static WangTile Wang(string group)
    {
        WangTile tile = new WangTile { tileGroup = group };
        // Every Sprite field other than defaultSprite is a corner piece, and each gets a solid
        // 16x16 texture with red at i/20, so no two pieces share a colour.
        FieldInfo[] corners = typeof(WangTile).GetFields().Where(f => f.FieldType == typeof(Sprite) && f.Name != "defaultSprite").ToArray();
        for (int i = 0; i < corners.Length; i++)
        {
            Texture2D texture = new Texture2D(16, 16, TextureFormat.RGBA32, false, false);
            texture.SetPixels(Enumerable.Repeat(new Color(i / 20f, 0, 0, 1), 256).ToArray());
            corners[i].SetValue(tile, Sprite.Create(texture, new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f), 16));
        }
        // Engine.Load runs the tile's OnEnable now that its fields are set.
        Engine.Load(tile);
        return tile;
    }

    [Fact]
    public void SlimeRulesMatchRuleMatchesOnRowLayerElseLayerZero()
    {
        SlimeTile slime = new SlimeTile { m_DefaultSprite = Scene.Blank("default") };
        slime.ruleMatches = new System.Collections.Generic.List<TileBase> { slime };
        RuleTile.TilingRule joined = new RuleTile.TilingRule { m_Sprite = Scene.Blank("joined") }, alone = new RuleTile.TilingRule { m_Sprite = Scene.Blank("alone") };
        // Index 1 of m_Neighbors is the cell straight above, since neighbours run top row first:
        // joined needs a slime there and alone needs none.
        joined.m_Neighbors[1] = RuleTile.Neighbor.This;
        alone.m_Neighbors[1] = RuleTile.Neighbor.NotThis;
        slime.m_TilingRules.AddRange(new[] { joined, alone });
        Tilemap tilemap = new GameObject("map").AddComponent<Tilemap>();
        Vector3Int cell = new Vector3Int(1, 1, 1);
        tilemap.SetTile(cell, slime);
        // At (1,1,1) nothing is above the slime yet.
        Assert.Equal("alone", tilemap.GetSprite(cell).name);
        // A slime above on layer z 2, the z of its row, counts as a neighbour.
        tilemap.SetTile(new Vector3Int(1, 2, 2), slime);
        Assert.Equal("joined", tilemap.GetSprite(cell).name);
        tilemap.SetTile(new Vector3Int(1, 2, 2), null);
        // With that slime removed, a slime above on layer 0 also counts; the cell is refreshed by
        // hand before the check.
        tilemap.SetTile(new Vector3Int(1, 2, 0), slime);
        tilemap.RefreshTile(cell);
        Assert.Equal("joined", tilemap.GetSprite(cell).name);
    }
}
