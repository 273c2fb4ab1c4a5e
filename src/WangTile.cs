/*
 * Draws each cell of a Unity tilemap with a sprite chosen from which of its eight neighbours
 * belong to the same tile group, composing those sprites at runtime from quadrant pieces. OnEnable
 * fills a shared 256-entry table that maps every neighbour bit mask to one of 47 atlas slots,
 * merging masks that differ only in corner bits that cannot change the picture. On the first
 * GetTileData call, UpdateAtlas walks that table and has MakeSprite build one 32x32 sprite per
 * slot. GetTileData then reads a cell's mask and looks up its sprite, while RefreshTile makes
 * matching cells around a change redraw.
 */
using TaldeTec;
using System;
using UnityEngine;
using UnityEngine.Tilemaps;

[Serializable] public class WangTile : TileBase
{
    /// <summary>
    /// The edge neighbours fill the upper four bits and the diagonal neighbours the lower four, so
    /// a mask splits into an edge block (mask &amp; 240) and a corner index (mask &amp; 15).
    /// </summary>
    private const int TOP = 128;
    private const int LEFT = 64;
    private const int RIGHT = 32;
    private const int BOTTOM = 16;
    private const int TOP_LEFT = 8;
    private const int TOP_RIGHT = 4;
    private const int BOTTOM_LEFT = 2;
    private const int BOTTOM_RIGHT = 1;

    /// <summary>
    /// Quadrant size in pixels: MakeSprite copies 16x16 blocks into a 32x32 composite, so quadrant
    /// sprite rects need this size to fill their blocks.
    /// </summary>
    private static int SPRITE_WIDTH = 16;

    /// <summary>
    /// Maps a full neighbour mask (0..255) to an atlas slot. It is static and shared by every
    /// WangTile, and each non-preview instance refills it with the same values in OnEnable.
    /// </summary>
    private static int[] atlasLookup = new int[256];

    /// <summary>
    /// Grid offsets of the eight neighbours with +y upward; GetTileData adds them to a cell
    /// position to test each neighbour.
    /// </summary>
    private static Vector3Int offsetT = new Vector3Int(0, 1, 0);
    private static Vector3Int offsetL = new Vector3Int(-1, 0, 0);
    private static Vector3Int offsetR = new Vector3Int(1, 0, 0);
    private static Vector3Int offsetB = new Vector3Int(0, -1, 0);
    private static Vector3Int offsetTL = new Vector3Int(-1, 1, 0);
    private static Vector3Int offsetTR = new Vector3Int(1, 1, 0);
    private static Vector3Int offsetBL = new Vector3Int(-1, -1, 0);
    private static Vector3Int offsetBR = new Vector3Int(1, -1, 0);

    /// <summary>
    /// Per tile asset: the atlas is built on the first non-preview GetTileData call and then reused
    /// for every cell this asset draws.
    /// </summary>
    private bool atlasInitialized = false;
    private Sprite[] atlas;

    // tileGroup name is used to determine which adjacent tiles influence RefreshTile()
    public string tileGroup;

    // This tile also can be previewed in the tiles palette using a default sprite
    public bool previewMode;
    /// <summary>
    /// Used for every cell while previewMode is set; in that mode no neighbour tests or atlas build
    /// happen.
    /// </summary>
    public Sprite defaultSprite;

    // We need to assign each quadrant of each variation. Yeah, this is the lazy way
    public Sprite topLeft_TLC_n;
    public Sprite topLeft_TL_C;
    public Sprite topLeft_T_L;
    public Sprite topLeft_L_T;
    public Sprite topLeft_n_TL;

    public Sprite topRight_TRC_n;
    public Sprite topRight_TR_C;
    public Sprite topRight_T_R;
    public Sprite topRight_R_T;
    public Sprite topRight_n_TR;

    public Sprite bottomLeft_BLC_n;
    public Sprite bottomLeft_BL_C;
    public Sprite bottomLeft_B_L;
    public Sprite bottomLeft_L_B;
    public Sprite bottomLeft_n_BL;

    public Sprite bottomRight_BRC_n;
    public Sprite bottomRight_BR_C;
    public Sprite bottomRight_B_R;
    public Sprite bottomRight_R_B;
    public Sprite bottomRight_n_BR;

    // Apply a collider in Tile Gameobject?
    public bool isSolid;

    #region Unity methods

    /// <summary>
    /// Builds the shared mask-to-slot table in 16 blocks of 16 masks, one block per edge-bit
    /// combination. Within a block, the corner index picks among 2^k slots, where k counts the
    /// corners whose two edges are both present, because MakeSprite ignores any other corner bit.
    /// Summed over the blocks, 1 + 4 + 10 + 16 + 16 gives the 47 slots UpdateAtlas allocates.
    /// </summary>
    private void OnEnable()
    {
        // Map of tile corners we need to sprites in the tile sheet
        if (!previewMode)
        {
            // spriteIdx is the first slot of the current block; sy and adjacentIdx both hold the
            // block's first mask.
            int spriteIdx = 0;
            int adjacentIdx = 0;
            for (int sy = 0; sy <= 240; sy += 16)
            {
                // Start with all 16 corner indices sharing one slot; the branches below split it
                // only by corners that count.
                atlasLookup[adjacentIdx] = spriteIdx;
                atlasLookup[adjacentIdx + 1] = spriteIdx;
                atlasLookup[adjacentIdx + 2] = spriteIdx;
                atlasLookup[adjacentIdx + 3] = spriteIdx;
                atlasLookup[adjacentIdx + 4] = spriteIdx;
                atlasLookup[adjacentIdx + 5] = spriteIdx;
                atlasLookup[adjacentIdx + 6] = spriteIdx;
                atlasLookup[adjacentIdx + 7] = spriteIdx;
                atlasLookup[adjacentIdx + 8] = spriteIdx;
                atlasLookup[adjacentIdx + 9] = spriteIdx;
                atlasLookup[adjacentIdx + 10] = spriteIdx;
                atlasLookup[adjacentIdx + 11] = spriteIdx;
                atlasLookup[adjacentIdx + 12] = spriteIdx;
                atlasLookup[adjacentIdx + 13] = spriteIdx;
                atlasLookup[adjacentIdx + 14] = spriteIdx;
                atlasLookup[adjacentIdx + 15] = spriteIdx;

                // A corner counts only when both of its edge bits are in the block. For example,
                // sy = 192 (TOP + LEFT) makes only tl true.
                bool tl = ((sy & (TOP + LEFT)) == TOP + LEFT);
                bool tr = ((sy & (TOP + RIGHT)) == TOP + RIGHT);
                bool bl = ((sy & (BOTTOM + LEFT)) == BOTTOM + LEFT);
                bool br = ((sy & (BOTTOM + RIGHT)) == BOTTOM + RIGHT);

                // One counting corner: the indices with its bit set (8 for top-left, so 8..15) get
                // the next slot.
                if (tl && !tr && !bl && !br)
                {
                    atlasLookup[adjacentIdx + 8] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 9] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 10] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 11] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 12] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 13] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 14] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 15] = spriteIdx + 1;
                    spriteIdx += 1;
                }
                else if (!tl && tr && !bl && !br)
                {
                    // The top-right bit is 4, set in 4..7 and 12..15.
                    atlasLookup[adjacentIdx + 4] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 5] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 6] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 7] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 12] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 13] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 14] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 15] = spriteIdx + 1;
                    spriteIdx += 1;
                }
                else if (!tl && !tr && bl && !br)
                {
                    // The bottom-left bit is 2, set in 2, 3, 6, 7, 10, 11, 14 and 15.
                    atlasLookup[adjacentIdx + 2] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 3] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 6] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 7] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 10] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 11] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 14] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 15] = spriteIdx + 1;
                    spriteIdx += 1;
                }
                else if (!tl && !tr && !bl && br)
                {
                    // The bottom-right bit is 1, set in every odd index.
                    atlasLookup[adjacentIdx + 1] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 3] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 5] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 7] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 9] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 11] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 13] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 15] = spriteIdx + 1;
                    spriteIdx += 1;
                }
                else if (tl && tr && !bl && !br)
                {
                    // Two counting corners give four slots, reached with edges TOP, LEFT and
                    // RIGHT: the base slot for neither bit, +1 for the top-right bit alone (4..7),
                    // +2 for top-left alone (8..11) and +3 for both (12..15).
                    atlasLookup[adjacentIdx + 4] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 5] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 6] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 7] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 8] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 9] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 10] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 11] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 12] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 13] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 14] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 15] = spriteIdx + 3;
                    spriteIdx += 3;
                }
                else if (tl && !tr && bl && !br)
                {
                    // For edges TOP, LEFT and BOTTOM: +1 for the bottom-left bit (2) alone, +2 for
                    // the top-left bit (8) alone and +3 for both.
                    atlasLookup[adjacentIdx + 2] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 3] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 6] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 7] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 8] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 9] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 10] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 11] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 12] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 13] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 14] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 15] = spriteIdx + 3;
                    spriteIdx += 3;
                }
                else if (tl && !tr && !bl && br)
                {
                    atlasLookup[adjacentIdx + 1] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 3] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 5] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 7] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 8] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 9] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 10] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 11] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 12] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 13] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 14] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 15] = spriteIdx + 3;
                    spriteIdx += 3;
                }
                else if (!tl && tr && bl && !br)
                {
                    atlasLookup[adjacentIdx + 2] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 3] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 4] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 5] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 6] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 7] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 10] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 11] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 12] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 13] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 14] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 15] = spriteIdx + 3;
                    spriteIdx += 3;
                }
                else if (!tl && tr && !bl && br)
                {
                    // For edges TOP, RIGHT and BOTTOM: +1 for the bottom-right bit (1) alone (1,
                    // 3, 9, 11), +2 for the top-right bit (4) alone (4, 6, 12, 14) and +3 for
                    // both.
                    atlasLookup[adjacentIdx + 1] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 3] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 4] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 5] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 6] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 7] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 9] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 11] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 12] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 13] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 14] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 15] = spriteIdx + 3;
                    spriteIdx += 3;
                }
                else if (!tl && !tr && bl && br)
                {
                    // For edges LEFT, RIGHT and BOTTOM: index & 3 gives the offset, so 1 maps to
                    // +1, 2 to +2 and 3 to +3 in each group of four.
                    atlasLookup[adjacentIdx + 1] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 2] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 3] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 5] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 6] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 7] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 9] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 10] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 11] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 13] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 14] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 15] = spriteIdx + 3;
                    spriteIdx += 3;
                }
                else if (tl && tr && bl && !br)
                {
                    atlasLookup[adjacentIdx + 2] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 3] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 4] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 5] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 6] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 7] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 8] = spriteIdx + 4;
                    atlasLookup[adjacentIdx + 9] = spriteIdx + 4;
                    atlasLookup[adjacentIdx + 10] = spriteIdx + 5;
                    atlasLookup[adjacentIdx + 11] = spriteIdx + 5;
                    atlasLookup[adjacentIdx + 12] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 13] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 14] = spriteIdx + 7;
                    atlasLookup[adjacentIdx + 15] = spriteIdx + 7;
                    spriteIdx += 7;
                }
                else if (tl && tr && !bl && br)
                {
                    atlasLookup[adjacentIdx + 1] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 3] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 4] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 5] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 6] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 7] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 8] = spriteIdx + 4;
                    atlasLookup[adjacentIdx + 9] = spriteIdx + 5;
                    atlasLookup[adjacentIdx + 10] = spriteIdx + 4;
                    atlasLookup[adjacentIdx + 11] = spriteIdx + 5;
                    atlasLookup[adjacentIdx + 12] = spriteIdx + 6;
                    atlasLookup[adjacentIdx + 13] = spriteIdx + 7;
                    atlasLookup[adjacentIdx + 14] = spriteIdx + 6;
                    atlasLookup[adjacentIdx + 15] = spriteIdx + 7;
                    spriteIdx += 7;
                }
                else if (tl && !tr && bl && br)
                {
                    atlasLookup[adjacentIdx + 1] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 2] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 3] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 5] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 6] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 7] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 8] = spriteIdx + 4;
                    atlasLookup[adjacentIdx + 9] = spriteIdx + 5;
                    atlasLookup[adjacentIdx + 10] = spriteIdx + 6;
                    atlasLookup[adjacentIdx + 11] = spriteIdx + 7;
                    atlasLookup[adjacentIdx + 12] = spriteIdx + 4;
                    atlasLookup[adjacentIdx + 13] = spriteIdx + 5;
                    atlasLookup[adjacentIdx + 14] = spriteIdx + 6;
                    atlasLookup[adjacentIdx + 15] = spriteIdx + 7;
                    spriteIdx += 7;
                }
                else if (!tl && tr && bl && br)
                {
                    atlasLookup[adjacentIdx + 1] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 2] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 3] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 4] = spriteIdx + 4;
                    atlasLookup[adjacentIdx + 5] = spriteIdx + 5;
                    atlasLookup[adjacentIdx + 6] = spriteIdx + 6;
                    atlasLookup[adjacentIdx + 7] = spriteIdx + 7;
                    atlasLookup[adjacentIdx + 9] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 10] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 11] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 12] = spriteIdx + 4;
                    atlasLookup[adjacentIdx + 13] = spriteIdx + 5;
                    atlasLookup[adjacentIdx + 14] = spriteIdx + 6;
                    atlasLookup[adjacentIdx + 15] = spriteIdx + 7;
                    spriteIdx += 7;
                }
                else if (tl && tr && bl && br)
                {
                    // With all four edges every corner bit counts, so each of the 16 indices gets
                    // its own slot, 31..46.
                    atlasLookup[adjacentIdx + 1] = spriteIdx + 1;
                    atlasLookup[adjacentIdx + 2] = spriteIdx + 2;
                    atlasLookup[adjacentIdx + 3] = spriteIdx + 3;
                    atlasLookup[adjacentIdx + 4] = spriteIdx + 4;
                    atlasLookup[adjacentIdx + 5] = spriteIdx + 5;
                    atlasLookup[adjacentIdx + 6] = spriteIdx + 6;
                    atlasLookup[adjacentIdx + 7] = spriteIdx + 7;
                    atlasLookup[adjacentIdx + 8] = spriteIdx + 8;
                    atlasLookup[adjacentIdx + 9] = spriteIdx + 9;
                    atlasLookup[adjacentIdx + 10] = spriteIdx + 10;
                    atlasLookup[adjacentIdx + 11] = spriteIdx + 11;
                    atlasLookup[adjacentIdx + 12] = spriteIdx + 12;
                    atlasLookup[adjacentIdx + 13] = spriteIdx + 13;
                    atlasLookup[adjacentIdx + 14] = spriteIdx + 14;
                    atlasLookup[adjacentIdx + 15] = spriteIdx + 15;
                    spriteIdx += 15;
                }

                // Step past the block's last slot. The all-edges block starts at 31, and spriteIdx
                // ends at 47, the atlas length.
                ++spriteIdx;
                adjacentIdx += 16;
            }
        }
    }

    /// <summary>
    /// Asks the tilemap to redraw this cell and its eight neighbours, because a matching
    /// neighbour's mask bit for this cell may have changed. Cells that are empty, not WangTiles or
    /// in another group are skipped.
    /// </summary>
    public override void RefreshTile(Vector3Int location, ITilemap tileMap)
    {
        // We look in all directions to refresh tiles
        for (int yd = -1; yd <= 1; yd++)
        {
            for (int xd = -1; xd <= 1; xd++)
            {
                // Keeps location.z, so only cells on the same layer are considered.
                Vector3Int position = new Vector3Int(location.x + xd, location.y + yd, location.z);
                if (TileMatch(tileMap, position))
                    tileMap.RefreshTile(position);
            }
        }
    }

    /// <summary>
    /// The tilemap calls this whenever the cell is refreshed, including the refreshes that
    /// RefreshTile requests.
    /// </summary>
    public override void GetTileData(Vector3Int location, ITilemap tileMap, ref TileData tileData)
    {
        // The identity transform and white colour leave the chosen sprite unrotated and untinted.
        tileData.transform = Matrix4x4.identity;
        tileData.color = Color.white;

        // Solid if tagged that way
        tileData.colliderType = isSolid ? Tile.ColliderType.Grid : Tile.ColliderType.None;

        // We have a default image to show in the palette so you don't have blanks when you make tiles
        if (previewMode)
        {
            tileData.sprite = defaultSprite;
        }
        else
        {
            // UpdateAtlas only reads the shared table, so it relies on OnEnable having filled it
            // first.
            if (!atlasInitialized)
            {
                UpdateAtlas();
                atlasInitialized = true;
            }

            // Determine what adjacent tiles match this one
            int adjacent = 0;
            // Each matching neighbour sets its bit, while empty cells and other groups leave it
            // clear, so a lone tile gives mask 0 and slot 0.
            if (TileMatch(tileMap, location + offsetT)) adjacent |= TOP;
            if (TileMatch(tileMap, location + offsetL)) adjacent |= LEFT;
            if (TileMatch(tileMap, location + offsetR)) adjacent |= RIGHT;
            if (TileMatch(tileMap, location + offsetB)) adjacent |= BOTTOM;
            if (TileMatch(tileMap, location + offsetTL)) adjacent |= TOP_LEFT;
            if (TileMatch(tileMap, location + offsetTR)) adjacent |= TOP_RIGHT;
            if (TileMatch(tileMap, location + offsetBL)) adjacent |= BOTTOM_LEFT;
            // Example: top, left and top-left matching gives 128 + 64 + 8 = 200, corner index 8 in
            // block 192, which is slot 22. Mask 192 gives slot 21, and 196 (top-right without
            // right) also gives 21 because that corner bit is ignored.
            if (TileMatch(tileMap, location + offsetBR)) adjacent |= BOTTOM_RIGHT;

            // Lookup the correct tile
            tileData.sprite = atlas[atlasLookup[adjacent]];
        }
    }

    #endregion

    #region Tile Initialization

    /// <summary>
    /// Builds each slot's sprite from the first mask of every run of equal lookup values. Masks
    /// sharing a slot differ only in ignored corner bits, so any of them yields the same sprite.
    /// Slots whose masks are not contiguous are built again at each run: in block 48 (RIGHT +
    /// BOTTOM) the values alternate 3, 4, 3, 4, so slot 3 is made from masks 48, 50, 52 and onward,
    /// and the last build is kept.
    /// </summary>
    private void UpdateAtlas()
    {
        // Assign each tile an index into the atlas
        int lastIndex = 0;
        // Sized to the 47 slots OnEnable assigns, numbered 0..46.
        atlas = new Sprite[47];
        int i = 0;
        // The inner loop always advances i at least once, since atlasLookup[i] equals lastIndex on
        // entry, so the walk ends after 256 entries.
        while (i < 256)
        {
            lastIndex = atlasLookup[i];
            atlas[lastIndex] = MakeSprite(i);

            // Skip past every tile that maps to that tile and look for new ones
            while (i < 256 && atlasLookup[i] == lastIndex)
                i += 1;
        }
    }

    #endregion

    #region Utils

    // Match if tiles are in the same tileGroup
    private bool TileMatch(ITilemap tileMap, Vector3Int position)
    {
        TileBase testTile = tileMap.GetTile(position);
        // An empty cell fails the type test. Groups compare by string value, so two null groups
        // also match.
        return (testTile is WangTile) && ((WangTile)testTile).tileGroup == tileGroup;
    }

    /// <summary>
    /// Each quadrant looks at its two edge bits and, only when both are set, at the corner bit
    /// between them. For example, mask 200 (TOP, LEFT, TOP_LEFT) gives topLeft_TLC_n, topRight_T_R
    /// and bottomLeft_L_B from their single edges, and bottomRight_n_BR with neither edge.
    /// </summary>
    private Sprite MakeSprite(int adjacents)
    {
        int tl = adjacents & (TOP + LEFT);
        int tr = adjacents & (TOP + RIGHT);
        int bl = adjacents & (BOTTOM + LEFT);
        int br = adjacents & (BOTTOM + RIGHT);

        Sprite topLeft = null;
        if (tl == (TOP + LEFT))
        {
            // The corner bit only chooses between the two both-edges sprites, which is why
            // OnEnable can merge masks that differ in it elsewhere.
            if ((adjacents & TOP_LEFT) > 0)
                topLeft = topLeft_TLC_n;
            else
                topLeft = topLeft_TL_C;
        }
        else if (tl == (TOP))
            topLeft = topLeft_T_L;
        else if (tl == (LEFT))
            topLeft = topLeft_L_T;
        else
            topLeft = topLeft_n_TL;

        // Same rule as the top-left quadrant, using TOP, RIGHT and the TOP_RIGHT corner.
        Sprite topRight = null;
        if (tr == (TOP + RIGHT))
        {
            if ((adjacents & TOP_RIGHT) > 0)
                topRight = topRight_TRC_n;
            else
                topRight = topRight_TR_C;
        }
        else if (tr == (TOP))
            topRight = topRight_T_R;
        else if (tr == (RIGHT))
            topRight = topRight_R_T;
        else
            topRight = topRight_n_TR;

        Sprite bottomLeft = null;
        if (bl == (BOTTOM + LEFT))
        {
            if ((adjacents & BOTTOM_LEFT) > 0)
                bottomLeft = bottomLeft_BLC_n;
            else
                bottomLeft = bottomLeft_BL_C;
        }
        else if (bl == (BOTTOM))
            bottomLeft = bottomLeft_B_L;
        else if (bl == (LEFT))
            bottomLeft = bottomLeft_L_B;
        else
            bottomLeft = bottomLeft_n_BL;

        Sprite bottomRight = null;
        if (br == (BOTTOM + RIGHT))
        {
            if ((adjacents & BOTTOM_RIGHT) > 0)
                bottomRight = bottomRight_BRC_n;
            else
                bottomRight = bottomRight_BR_C;
        }
        else if (br == (BOTTOM))
            bottomRight = bottomRight_B_R;
        else if (br == (RIGHT))
            bottomRight = bottomRight_R_B;
        else
            bottomRight = bottomRight_n_BR;


        // taking advantage of the fact that all tiles are 16x16 to shortcut stuff... 
        int midpoint = SPRITE_WIDTH;
        // Twice the quadrant size each way, so four 16x16 quadrants fill it exactly; it has no
        // mipmaps.
        Texture2D tempTexture = new Texture2D(2 * midpoint, 2 * midpoint, TextureFormat.RGBA32, false, false);
        // Point filtering and clamping keep pixel edges hard and stop sampling from wrapping
        // across the border.
        tempTexture.filterMode = FilterMode.Point;
        tempTexture.wrapMode = TextureWrapMode.Clamp;

        // clear texture for this tile
        Color clearAlpha = Color.clear;
        // Every pixel is cleared first, so a quadrant whose sprite field is null stays
        // transparent.
        Color[] clearPixels = new Color[tempTexture.width * tempTexture.height];
        for (int i = 0; i < clearPixels.Length; i++)
            clearPixels[i] = clearAlpha;

        tempTexture.SetPixels(clearPixels);

        // draw each sprite onto a texture to create custom composite sprite
        if (topLeft != null)
            tempTexture.SetPixels(0, midpoint, midpoint, midpoint, topLeft.texture.GetPixels((int)topLeft.textureRect.xMin, (int)topLeft.textureRect.yMin, (int)topLeft.textureRect.size.x, (int)topLeft.textureRect.size.y));
        // Texture rows start at the bottom, so the top quadrants go at y = 16 and the bottom ones
        // at y = 0. Each copy reads the source sprite's whole textureRect, which needs a readable
        // texture.
        if (topRight != null)
            tempTexture.SetPixels(midpoint, midpoint, midpoint, midpoint, topRight.texture.GetPixels((int)topRight.textureRect.xMin, (int)topRight.textureRect.yMin, (int)topRight.textureRect.size.x, (int)topRight.textureRect.size.y));
        if (bottomLeft != null)
            tempTexture.SetPixels(0, 0, midpoint, midpoint, bottomLeft.texture.GetPixels((int)bottomLeft.textureRect.xMin, (int)bottomLeft.textureRect.yMin, (int)bottomLeft.textureRect.size.x, (int)bottomLeft.textureRect.size.y));
        if (bottomRight != null)
            tempTexture.SetPixels(midpoint, 0, midpoint, midpoint, bottomRight.texture.GetPixels((int)bottomRight.textureRect.xMin, (int)bottomRight.textureRect.yMin, (int)bottomRight.textureRect.size.x, (int)bottomRight.textureRect.size.y));

        // Apply uploads the SetPixels changes to the GPU for rendering.
        tempTexture.Apply();

        // The pivot is at the centre and 32 pixels make one unit, so the composite spans one world
        // unit; each call makes a new texture and sprite.
        Sprite tempSprite = Sprite.Create(tempTexture, new Rect(0, 0, 2 * midpoint, 2 * midpoint), new Vector2(0.5f, 0.5f), 2 * midpoint);
        return tempSprite;
    }

    #endregion
}
