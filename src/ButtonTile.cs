/*
 * A tile asset that acts as a pressure button: entities can pass over it, slime can fill it, it
 * has normal material, and the player may move onto it. The pressed state lives in a shared
 * BoolVariable and changes over three tick passes. The prepass clears it. The validate pass sets
 * it when the entities tilemap holds a trigger tile at this position. For ALL_TRIGGERED buttons,
 * the invalidate pass clears it again if this position is not pressed. If those passes run in that
 * order over every button sharing one buttonState, the state ends as an OR of the buttons for
 * ANY_TRIGGERED and as an AND for ALL_TRIGGERED.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using TaldeTec;
[CreateAssetMenu(menuName = "Tiles/Button Tile")]
public class ButtonTile : Tile, IWorldTile
{
        public enum ButtonType
        {
                ANY_TRIGGERED,
                ALL_TRIGGERED
        };
        public TilemapVariable entities;
        public ButtonType buttonType;
        public IntVariable screenWidth;
        public IntVariable screenHeight;
        public GameEvent playButtonSound;
        public BoolVariable buttonState;
        public List<TileBase> triggerEntities;
        public EntityCollision GetEntityCollision(Vector2Int tilePos)
        {
                return EntityCollision.OPEN;
        }

        public SlimeCollision GetSlimeCollision(Vector2Int tilePos)
        {
                return SlimeCollision.FILLABLE;
        }
        public TileMaterial GetMaterial(Vector2Int tilePos)
        {
                return TileMaterial.NORMAL;

        }
        public void InitTile(Tilemap tilemap, Vector2Int tilePos)
        {

        }
        public void SaveTile(Tilemap tilemap, Vector2Int tilePos)
        {

        }
        public void ResetTile(Tilemap tilemap, Vector2Int tilePos)
        {


        }
        /// <summary>
        /// Reacts only to the three button passes and ignores any other updatePass value.
        /// </summary>
        public void TickTile(Tilemap tilemap, Vector2Int tilePos, int updatePass)
        {
                if (updatePass == EntityController.BUTTON_PREPASS)
                {

                        buttonState.value = false;

                }
                else if (updatePass == EntityController.BUTTON_VALIDATE)
                {

                        // This step only ever sets the state to true, so one pressed button in
                        // this pass is enough to turn the shared state on.
                        if (ButtonActive(tilePos))
                        {

                                buttonState.value = true;
                        }

                }
                else if (buttonType == ButtonType.ALL_TRIGGERED
                        && updatePass == EntityController.BUTTON_INVALIDATE)
                {

                        // ANY_TRIGGERED buttons skip this pass, so an unpressed button of that
                        // type never clears a state that another button set.
                        if (!ButtonActive(tilePos))
                        {

                                buttonState.value = false;
                        }

                }
        }

        public InteractionResult TryInteraction(Tilemap tilemap, Vector2Int playerPos, Vector2Int tilePos)
        {
                return InteractionResult.MOVE;


        }
        public void PlayerCollide(Tilemap tilemap, Vector2Int tilePos)
        {


        }
        private bool ButtonActive(Vector2Int position)
        {
                // The cell is looked up through Vec2To3, so the entity tile must sit at z equal to
                // its row for the check to match.
                return triggerEntities.Contains(entities.value.GetTile(Vec2To3(position)));

        }
        private int GetIndex(Vector2Int position)
        {
                if (position.x > 0 && position.y > 0)
                {
                        return position.x % screenWidth + screenWidth * (position.y % screenHeight);
                }
                else return -1;
        }
        private Vector3Int Vec2To3(Vector2Int vec)
        {
                // The z value copies y, which matches tilemaps whose cells were moved to z equal
                // to their row, as TileMapFixer does; for example, (3,5) becomes (3,5,5).
                return new Vector3Int(vec.x, vec.y, vec.y);
        }
        private Vector2Int Vec3To2(Vector3Int vec)
        {
                return new Vector2Int(vec.x, vec.y);
        }

}
