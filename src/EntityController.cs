/*
 * Keeps one screen-sized room of two tilemaps (terrain and the map on this object) in step with
 * game events. Init calls InitTile on each cell's tile, save stores each cell's tile in two arrays
 * and calls SaveTile, and reset writes them back and calls ResetTile. Tick runs every cell through
 * a fixed list of passes. The room starts at screenX*screenWidth, screenY*screenHeight, so all
 * routines must see the same screen values. Save needs the arrays init allocates, and reset needs
 * a prior save; the first Update runs init then save to set this up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using TaldeTec;

public class EntityController : MonoBehaviour
{
    /// <summary>
    /// Pass ids handed to each tile's TickTile; the run order comes from UPDATE_PASSES below, not
    /// from these numbers.
    /// </summary>
    public static readonly int SLIME_GROW_PASS = 0;
    public static readonly int SLIME_BUD_PASS = 1;
    public static readonly int BOMB_PASS = 2;
    public static readonly int BUTTON_PREPASS = 7;
    public static readonly int BUTTON_VALIDATE = 4;
    public static readonly int BUTTON_INVALIDATE = 5;
    public static readonly int DOOR_TOGGLE = 6;
    public static readonly int GRAPHICS_PASSES = 3;
    
    /// <summary>
    /// Order of tick passes: slime growth, slime budding, bombs, then button prepass (7), validate,
    /// invalidate, door toggle, and the graphics pass (3) last; every cell of both maps finishes
    /// one pass before the next begins.
    /// </summary>
    public static readonly int[] UPDATE_PASSES =
    {
        SLIME_GROW_PASS,
        SLIME_BUD_PASS,
        BOMB_PASS,
        BUTTON_PREPASS,
        BUTTON_VALIDATE,
        BUTTON_INVALIDATE,
        DOOR_TOGGLE,

        GRAPHICS_PASSES
    };

    public Tilemap terrain;

    public BoolVariable playerHasControl;
    public IntVariable screenX, screenY;
    public IntVariable screenWidth, screenHeight;
    public IntVariable keyCount;

    public GameEvent initEvent, saveEvent, resetEvent, tickEvent;

    /// <summary>
    /// Tiles whose FrameAnimation coroutine is started at the start of every tick; each tile must
    /// implement ITileTickAnimation or the cast in DoTickRoom throws.
    /// </summary>
    public TickAnimation[] animatedTiles;

    private Tilemap entities;
    private MethodEvent initMethod, saveMethod, resetMethod, tickMethod;

    /// <summary>
    /// Row-major snapshots of the room taken by SaveRoom, index y*screenWidth + x, and written back
    /// by ResetRoom.
    /// </summary>
    private TileBase[] terrainTiles, entityTiles;

    [System.Serializable]
    public struct TickAnimation
    {
        public TileBase tile;
        public bool blocking;
    }

    /// <summary>
    /// Adapts a private method to IGameEventListener so it can be registered on a GameEvent; the
    /// same instance must be passed to register and unregister.
    /// </summary>
    private class MethodEvent : IGameEventListener
    {
        private readonly System.Action method;

        public MethodEvent(System.Action method)
        {
            this.method = method;
        }

        public void OnEventRaised()
        {
            method();
        }
    }

    /// <summary>
    /// Listeners are built here because Awake runs before OnEnable, which registers them.
    /// </summary>
    void Awake()
    {
        entities = GetComponent<Tilemap>();
        initMethod = new MethodEvent(InitRoom);
        saveMethod = new MethodEvent(SaveRoom);
        resetMethod = new MethodEvent(ResetRoom);
        tickMethod = new MethodEvent(TickRoom);
    }

    void OnEnable()
    {
        initEvent.RegisterListener(initMethod);
        saveEvent.RegisterListener(saveMethod);
        resetEvent.RegisterListener(resetMethod);
        tickEvent.RegisterListener(tickMethod);
    }

    void OnDisable()
    {
        initEvent.UnregisterListener(initMethod);
        saveEvent.UnregisterListener(saveMethod);
        resetEvent.UnregisterListener(resetMethod);
        tickEvent.UnregisterListener(tickMethod);
    }

    private bool firstTick = true;
    /// <summary>
    /// On the first frame, capture the starting room: InitRoom allocates the arrays that SaveRoom
    /// fills, so the order cannot be swapped.
    /// </summary>
    void Update()
    {
        if (firstTick)
        {
            InitRoom();
            SaveRoom();
            firstTick = false;
        }
    }

    /// <summary>
    /// Uses y as the z coordinate, so every cell read or written here is (x, y, y); the player code
    /// uses the same mapping.
    /// </summary>
    private Vector3Int Vec2To3(Vector2Int vec)
    {
        return new Vector3Int(vec.x, vec.y, vec.y);
    }

    private void InitRoom()
    {
        terrainTiles = new TileBase[screenWidth * screenHeight];
        entityTiles = new TileBase[screenWidth * screenHeight];
        // Example: screenX 2 with screenWidth 16 gives xStart 32, so columns 32 to 47 are covered.
        int xStart = screenX * screenWidth, yStart = screenY * screenHeight;
        int i = 0;
        for (int y = 0; y < screenHeight; y++)
        {
            for (int x = 0; x < screenWidth; x++)
            {
                IWorldTile t = terrain.GetTile(Vec2To3(new Vector2Int(xStart + x, yStart + y))) as IWorldTile;
                if (t != null)
                {
                    t.InitTile(terrain, new Vector2Int(xStart + x, yStart + y));
                }

                t = entities.GetTile(Vec2To3(new Vector2Int(xStart + x, yStart + y))) as IWorldTile;
                if (t != null)
                {
                    t.InitTile(entities, new Vector2Int(xStart + x, yStart + y));
                }
                i++;
            }
        }
    }

    private void SaveRoom()
    {
        int xStart = screenX * screenWidth, yStart = screenY * screenHeight;
        int i = 0;
        for (int y = 0; y < screenHeight; y++)
        {
            for (int x = 0; x < screenWidth; x++)
            {
                // Each cell's tile is stored before SaveTile runs, so ResetRoom can put the same
                // tile object back.
                terrainTiles[i] = terrain.GetTile(Vec2To3(new Vector2Int(xStart + x, yStart + y)));
                
                IWorldTile t = terrainTiles[i] as IWorldTile;
                if (t != null)
                {
                    t.SaveTile(terrain, new Vector2Int(xStart + x, yStart + y));
                }

                entityTiles[i] = entities.GetTile(Vec2To3(new Vector2Int(xStart + x, yStart + y)));

                t = entityTiles[i] as IWorldTile;
                if (t != null)
                {
                    t.SaveTile(entities, new Vector2Int(xStart + x, yStart + y));
                }
                i++;
            }
        }
    }

    /// <summary>
    /// keyCount is zeroed first, then each cell gets its saved tile back before ResetTile runs on
    /// it; a null entry clears a cell that was empty when saved.
    /// </summary>
    private void ResetRoom()
    {
        keyCount.value = 0;

        int xStart = screenX * screenWidth, yStart = screenY * screenHeight;
        int i = 0;
        for (int y = 0; y < screenHeight; y++)
        {
            for (int x = 0; x < screenWidth; x++)
            {
                terrain.SetTile(Vec2To3(new Vector2Int(xStart + x, yStart + y)), terrainTiles[i]);
                IWorldTile t = terrainTiles[i] as IWorldTile;
                if (t != null)
                {
                    t.ResetTile(terrain, new Vector2Int(xStart + x, yStart + y));
                }

                entities.SetTile(Vec2To3(new Vector2Int(xStart + x, yStart + y)), entityTiles[i]);

                t = entityTiles[i] as IWorldTile;
                if (t != null)
                {
                    t.ResetTile(entities, new Vector2Int(xStart + x, yStart + y));
                }
                i++;
            }
        }
    }

    private void TickRoom()
    {
        StartCoroutine(DoTickRoom());
    }

    /// <summary>
    /// Nothing yields before the end, so every pass over the whole room runs within this one call
    /// and playerHasControl is false only during it; the started FrameAnimation coroutines run on
    /// afterwards.
    /// </summary>
    private IEnumerator DoTickRoom()
    {
        playerHasControl.value = false;
        foreach (TickAnimation tickTile in animatedTiles)
        {
            StartCoroutine(((ITileTickAnimation)tickTile.tile).FrameAnimation());
        }
        int xStart = screenX * screenWidth, yStart = screenY * screenHeight;
        int i = 0;
        foreach (int pass in UPDATE_PASSES)
        {
            for (int y = 0; y < screenHeight; y++)
            {
                for (int x = 0; x < screenWidth; x++)
                {
                    // Tiles are re-read on every pass, so a tile placed or removed in an earlier
                    // pass is seen by later ones; per cell, terrain ticks before the entity map.
                    IWorldTile tile = terrain.GetTile(Vec2To3(new Vector2Int(xStart + x, yStart + y))) as IWorldTile;
                    if (tile != null)
                    {
                        tile.TickTile(terrain, new Vector2Int(xStart + x, yStart + y), pass);
                    }
                    tile = entities.GetTile(Vec2To3(new Vector2Int(xStart + x, yStart + y))) as IWorldTile;
                    if (tile != null)
                    {
                        tile.TickTile(entities, new Vector2Int(xStart + x, yStart + y), pass);
                    }
                    i++;
                }
            }
        }
        playerHasControl.value = true;


        yield break;
    }
}
