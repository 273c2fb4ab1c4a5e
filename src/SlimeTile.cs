/*
 * Runs a spreading slime hazard on a Unity tilemap grid. On the bud pass, non-bud slime counts
 * down a timer for each direction; when a timer reaches zero it places its variant tile in that
 * neighbouring cell, if the cell is open. On the grow pass, bud tiles put their variant at their
 * own cell. Timers live in static arrays shared by every SlimeTile asset, with SaveTile taking a
 * snapshot and ResetTile restoring it. Tiles sit at a z equal to their y, and the rule-tile
 * overrides read and refresh neighbours at that depth.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using System.Collections.Generic;
using TaldeTec;

[CreateAssetMenu(menuName = "Tiles/Slime Tile")]
public class SlimeTile : RuleTile, IWorldTile
{
    /// <summary>
    /// Unit offsets to the four orthogonal neighbours; y grows upward, so TOP is +1 in y.
    /// </summary>
    private static readonly Vector2Int LEFT = new Vector2Int(-1, 0);
    private static readonly Vector2Int RIGHT = new Vector2Int(1, 0);
    private static readonly Vector2Int TOP = new Vector2Int(0, 1);
    private static readonly Vector2Int BOTTOM = new Vector2Int(0, -1);
    /// <summary>
    /// Neighbor codes handled by RuleMatch; any other code matches every tile.
    /// </summary>
    private const int RuleMatchIndividual = 1;
    private const int RuleMatchNotIndividual = 2;
    public IntVariable screenWidth;
    public IntVariable screenHeight;
    public GameEvent deathEvent;
    public TilemapVariable terrainMap;
    public TilemapVariable entityMap;
    /// <summary>
    /// Picks the asset's behaviour: buds are solid, harmless on contact and grow into variant on
    /// the grow pass; non-buds kill on contact and bud variant around them.
    /// </summary>
    public bool isBud;
    /// <summary>
    /// Number of open bud passes a side needs before it spawns, and the value each counter restarts
    /// from.
    /// </summary>
    public int clockCycle;
    /// <summary>
    /// Cast to IWorldTile and initialised right after every placement, so it has to implement that
    /// interface.
    /// </summary>
    public TileBase variant;
    public GameEvent playGrowSound;
    public GameEvent playDeathSound;
    public Gradient particleColors;
    public SlimeColor slimeColor;
    public List<TileBase> ruleMatches;
	/// <summary>
	/// Remaining bud passes, per side, before the slime in a cell spawns toward that side.
	/// </summary>
	struct FourWayCounter {
	   public int top;
	   public int left;
	   public int right;
	   public int bottom;
	}
	/// <summary>
	/// Static, so every SlimeTile asset shares the same per-cell counters.
	/// </summary>
	private static FourWayCounter[] budSave = null;
	private static FourWayCounter[] budCounters = null;
	/// <summary>
	/// Runs for each enabled SlimeTile asset; every run replaces both arrays, dropping counters set
	/// before.
	/// </summary>
	void OnEnable() {
		budSave = new FourWayCounter[screenWidth * screenHeight];
		budCounters = new FourWayCounter[screenWidth * screenHeight];
	}
    public EntityCollision GetEntityCollision(Vector2Int tilePos) {
	   return this.isBud ? EntityCollision.SOLID : EntityCollision.OPEN;
	}
    /// <summary>
    /// Every slime tile blocks slime, so CanExpand never spreads onto a cell already holding slime.
    /// </summary>
    public SlimeCollision GetSlimeCollision(Vector2Int tilePos) {
	   return SlimeCollision.BLOCKING;
	}
	public TileMaterial GetMaterial(Vector2Int tilePos) {
	   return TileMaterial.NORMAL;
	}
    /// <summary>
    /// Each side starts at clockCycle, so the first spawn toward any side needs clockCycle open bud
    /// passes.
    /// </summary>
    public void InitTile(Tilemap tilemap, Vector2Int tilePos) {
	   if(!isBud) {
	       int index = GetIndex(tilePos);
	       // Cells with x or y at zero get no counter; their slime never buds or saves state.
	       if(index >= 0) {
	           budCounters[index] = new FourWayCounter() {
                   top = clockCycle,
                   left = clockCycle,
                   right = clockCycle,
                   bottom = clockCycle
               };
	       }
	   }
	}
    public void SaveTile(Tilemap tilemap, Vector2Int tilePos) {
	    int index = GetIndex(tilePos);
	    if(index >= 0) {
		    // Whole structs are copied, so a reset restores all four sides together.
		    budSave[index] = budCounters[index];
	    }
	}
	public void ResetTile(Tilemap tilemap, Vector2Int tilePos) {
	    int index = GetIndex(tilePos);
	    if(index >= 0) {
		    budCounters[index] = budSave[index];
	    }
	}
    public void TickTile(Tilemap tilemap, Vector2Int tilePos, int updatePass) {
	    int index = GetIndex(tilePos);
	    // Cells GetIndex rejects are skipped entirely, so slime there neither grows nor buds.
	    if(index >= 0) {
    	    // The variant goes on the entity map at this cell. Neighbouring non-bud slime then
    	    // restarts its count on the sides facing this cell.
    	    if(this.isBud && updatePass == EntityController.SLIME_GROW_PASS) {
    		    playGrowSound.Raise();
    			this.entityMap.value.SetTile(Vec2To3(tilePos), this.variant);
    			((IWorldTile)this.variant).InitTile(this.entityMap.value, tilePos);
    			ResetAdjacentBudding(tilemap, tilePos);
    		}
    		else if(!this.isBud && updatePass == EntityController.SLIME_BUD_PASS) {
    		    // FourWayCounter is a struct, so this is a copy; only the write-back after the
    		    // four sides keeps the changes.
    		    FourWayCounter counters = budCounters[index];
    			// Top is skipped when y+1 is a multiple of screenHeight: with screenHeight 10, y =
    			// 9 gives 10 % 10 = 0, so slime never spreads past a screen's top row.
    			if((tilePos.y + 1) % screenHeight > 0 && this.CanExpand(tilePos + TOP)) {
    				// A side only counts down while its target is open; a blocked side keeps its
    				// value. With clockCycle 3, the third open pass spawns and resets to 3.
    				--counters.top;
    				if(counters.top <= 0) {
    				    counters.top = clockCycle;
    					playGrowSound.Raise();
    					this.entityMap.value.SetTile(Vec2To3(tilePos + TOP), this.variant);
    					((IWorldTile)this.variant).InitTile(this.entityMap.value, tilePos + TOP);
    				}
    			}
    			// Bottom is skipped when y is a multiple of screenHeight, a screen's first row.
    			if(tilePos.y % screenHeight > 0 && this.CanExpand(tilePos + BOTTOM)) {
    				--counters.bottom;
    				if(counters.bottom <= 0) {
    				    counters.bottom = clockCycle;
    					playGrowSound.Raise();
    					this.entityMap.value.SetTile(Vec2To3(tilePos + BOTTOM), this.variant);
    					((IWorldTile)this.variant).InitTile(this.entityMap.value, tilePos + BOTTOM);
    				}
    			}
    			// Left and right use screenWidth the same way: x a multiple blocks left, x+1 a
    			// multiple blocks right.
    			if(tilePos.x % screenWidth > 0 && this.CanExpand(tilePos + LEFT)) {
    				--counters.left;
    				if(counters.left <= 0) {
    				    counters.left = clockCycle;
    					playGrowSound.Raise();
    					this.entityMap.value.SetTile(Vec2To3(tilePos + LEFT), this.variant);
    					((IWorldTile)this.variant).InitTile(this.entityMap.value, tilePos + LEFT);
    				}
    			}
    			if((tilePos.x + 1) % screenWidth > 0 && this.CanExpand(tilePos + RIGHT)) {
    				--counters.right;
    				if(counters.right <= 0) {
    				    counters.right = clockCycle;
    					playGrowSound.Raise();
    					this.entityMap.value.SetTile(Vec2To3(tilePos + RIGHT), this.variant);
    					((IWorldTile)this.variant).InitTile(this.entityMap.value, tilePos + RIGHT);
    				}
    			}
    			budCounters[index] = counters;
    		}
    	}
	}
	/// <summary>
	/// A bud emits 10 particles and lets the player move in. Grown slime emits 50, reports an
	/// attack and drops the buds it was supporting.
	/// </summary>
	public InteractionResult TryInteraction(Tilemap tilemap, Vector2Int playerPos, Vector2Int tilePos) {
		tilemap.SetTile(Vec2To3(tilePos), null);
		playDeathSound.Raise();
		ResetAdjacentBudding(tilemap, tilePos);
		if(this.isBud) {
			ParticleController.Emit(tilePos, 10, particleColors);
			return InteractionResult.MOVE;
		}
		else {
			// Runs after the clear, so this cell no longer supports the buds around it.
			CheckAdjacentSupport(tilemap, tilePos);
			ParticleController.Emit(tilePos, 50, particleColors);
			return InteractionResult.ATTACK;
		}
	}
	/// <summary>
	/// The colour picks the death type; a colour outside the three keeps the previous type but the
	/// death event still fires.
	/// </summary>
	public void PlayerCollide(Tilemap tilemap, Vector2Int tilePos) {
		if(!this.isBud) {
			if(slimeColor == SlimeColor.BLUE) PlayerController.deathType = PlayerController.DeathType.BLUE_SLIME;
			else if(slimeColor == SlimeColor.GREEN) PlayerController.deathType = PlayerController.DeathType.GREEN_SLIME;
			else if(slimeColor == SlimeColor.RED) PlayerController.deathType = PlayerController.DeathType.RED_SLIME;
			deathEvent.Raise();
		}
	}

	/// <summary>
	/// Neighbours the caller already supplied are kept; otherwise eight are gathered, top row
	/// first, left to right, skipping the centre.
	/// </summary>
	protected override void GetMatchingNeighboringTiles(ITilemap tilemap, Vector3Int position, ref UnityEngine.Tilemaps.TileBase[] neighboringTiles)
    {
        if (neighboringTiles != null)
            return;

        if (m_CachedNeighboringTiles == null || m_CachedNeighboringTiles.Length < NeighborCount)
            m_CachedNeighboringTiles = new UnityEngine.Tilemaps.TileBase[NeighborCount];

        int neighborIndex = 0;

        for (var yd = 1; yd >= -1; yd--)
            for (var xd = -1; xd <= 1; xd++)
                if (xd != 0 || yd != 0)
                {
                    // Looked up at z equal to the neighbour's own y, matching Vec2To3, then at z 0
                    // if nothing is there.
                    var offset = new Vector3Int(position.x + xd, position.y + yd, position.y + yd);
                    var tile = tilemap.GetTile(offset);
                    if(tile == null) {
                        offset = new Vector3Int(position.x + xd, position.y + yd, 0);
                        tile = tilemap.GetTile(offset);
                    }
                    m_CachedNeighboringTiles[neighborIndex++] = tile;
                }

        neighboringTiles = m_CachedNeighboringTiles;
    }
    public override void RefreshTile(Vector3Int location, ITilemap tileMap)
    {
        if (m_TilingRules != null && m_TilingRules.Count > 0)
        {
            for (int yd = -1; yd <= 1; yd++)
                for (int xd = -1; xd <= 1; xd++)
                {
                    // Refreshes the 3x3 block, shifting z with y so each neighbour is addressed at
                    // its own depth.
                    Vector3Int position = new Vector3Int(location.x + xd, location.y + yd, location.z + yd);
                    base.RefreshTile(position, tileMap);
                }
        }
        else
            base.RefreshTile(location, tileMap);
    }
    /// <summary>
    /// Code 1 matches tiles in ruleMatches and code 2 matches tiles outside it.
    /// </summary>
    public override bool RuleMatch(int neighbor, TileBase tile) {
	    switch (neighbor)
        {
            case RuleMatchIndividual: return ruleMatches.Contains(tile);
            case RuleMatchNotIndividual: return !ruleMatches.Contains(tile);
        }
        return true;
    }
    /// <summary>
    /// z copies y, so every lookup of a placed slime tile has to go through this to hit the same
    /// cell.
    /// </summary>
    private Vector3Int Vec2To3(Vector2Int vec) {
        return new Vector3Int(vec.x, vec.y, vec.y);
    }
    /// <summary>
    /// A bud fails support when none of its orthogonal neighbours is its variant tile; it is then
    /// removed. Its particles use this tile's colours and the bud's own death sound.
    /// </summary>
    private void CheckAdjacentSupport(Tilemap tilemap, Vector2Int tilePos) {
        SlimeTile adj = tilemap.GetTile(Vec2To3(tilePos + TOP)) as SlimeTile;
        if(adj != null && adj.isBud) {
            if(!adj.CheckSupport(tilemap, tilePos + TOP)) {
                tilemap.SetTile(Vec2To3(tilePos + TOP), null);
                adj.playDeathSound.Raise();
                ParticleController.Emit(tilePos + TOP, 10, particleColors);
            }
        }
        adj = tilemap.GetTile(Vec2To3(tilePos + LEFT)) as SlimeTile;
        if(adj != null && adj.isBud) {
            if(!adj.CheckSupport(tilemap, tilePos + LEFT)) {
                tilemap.SetTile(Vec2To3(tilePos + LEFT), null);
                adj.playDeathSound.Raise();
                ParticleController.Emit(tilePos + LEFT, 10, particleColors);
            }
        }
        adj = tilemap.GetTile(Vec2To3(tilePos + RIGHT)) as SlimeTile;
        if(adj != null && adj.isBud) {
            if(!adj.CheckSupport(tilemap, tilePos + RIGHT)) {
                tilemap.SetTile(Vec2To3(tilePos + RIGHT), null);
                adj.playDeathSound.Raise();
                ParticleController.Emit(tilePos + RIGHT, 10, particleColors);
            }
        }
        adj = tilemap.GetTile(Vec2To3(tilePos + BOTTOM)) as SlimeTile;
        if(adj != null && adj.isBud) {
            if(!adj.CheckSupport(tilemap, tilePos + BOTTOM)) {
                tilemap.SetTile(Vec2To3(tilePos + BOTTOM), null);
                adj.playDeathSound.Raise();
                ParticleController.Emit(tilePos + BOTTOM, 10, particleColors);
            }
        }
    }
    private bool CheckSupport(Tilemap tilemap, Vector2Int tilePos) {
        // Non-bud slime always counts as supported.
        if(isBud && tilemap.GetTile(Vec2To3(tilePos + TOP)) != variant && tilemap.GetTile(Vec2To3(tilePos + LEFT)) != variant && tilemap.GetTile(Vec2To3(tilePos + RIGHT)) != variant && tilemap.GetTile(Vec2To3(tilePos + BOTTOM)) != variant) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Called after a bud grows and after an interaction clears this cell.
    /// </summary>
    private void ResetAdjacentBudding(Tilemap tilemap, Vector2Int tilePos) {
        SlimeTile adj = tilemap.GetTile(Vec2To3(tilePos + LEFT)) as SlimeTile;
        if(adj != null && !adj.isBud && GetIndex(tilePos + LEFT) >= 0) {
            // Each neighbour's side facing this cell is reset to that neighbour's own clockCycle,
            // not this tile's. A neighbour that GetIndex can't index has no counter to reset.
            budCounters[GetIndex(tilePos + LEFT)].right = adj.clockCycle;
        }
        adj = tilemap.GetTile(Vec2To3(tilePos + RIGHT)) as SlimeTile;
        if(adj != null && !adj.isBud && GetIndex(tilePos + RIGHT) >= 0) {
            budCounters[GetIndex(tilePos + RIGHT)].left = adj.clockCycle;
        }
        adj = tilemap.GetTile(Vec2To3(tilePos + BOTTOM)) as SlimeTile;
        if(adj != null && !adj.isBud && GetIndex(tilePos + BOTTOM) >= 0) {
            budCounters[GetIndex(tilePos + BOTTOM)].top = adj.clockCycle;
        }
        adj = tilemap.GetTile(Vec2To3(tilePos + TOP)) as SlimeTile;
        if(adj != null && !adj.isBud && GetIndex(tilePos + TOP) >= 0) {
            budCounters[GetIndex(tilePos + TOP)].bottom = adj.clockCycle;
        }
    }
    private int GetIndex(Vector2Int position) {
        // Wraps into one screen, row-major. With width 16 and height 10, (3, 12) gives 3 + 16*2 =
        // 35, and x or y of 0 or less gives -1. Equal offsets on different screens share one
        // entry.
        return (position.x > 0 && position.y > 0) ? position.x % screenWidth + screenWidth * (position.y % screenHeight) : -1;
    }
    /// <summary>
    /// Tiles that aren't IWorldTile never block; either map reporting BLOCKING closes the cell.
    /// </summary>
    private bool CanExpand(Vector2Int tilePos) {
        var col = entityMap.value.GetTile(Vec2To3(tilePos)) as IWorldTile;
        if(col != null && col.GetSlimeCollision(tilePos) == SlimeCollision.BLOCKING) {
            return false;
        }
        col = terrainMap.value.GetTile(Vec2To3(tilePos)) as IWorldTile;
        if(col != null && col.GetSlimeCollision(tilePos) == SlimeCollision.BLOCKING) {
            return false;
        }
        return true;
    }
}
