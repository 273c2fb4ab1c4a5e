/*
 * Turns held direction or reset buttons into one grid step at a time and drives the room tick
 * after each step. A step asks the entity tile at the target, then the terrain tile, whether to
 * move, attack or fail. It then plays a coroutine animation that holds isMoving and, when done,
 * calls MoveEnd, which raises the tick and applies collisions at the landing cell. Crossing into
 * another screen pans the camera and re-runs the room reset, init and save events instead of
 * ticking. Death and reset arrive as game events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using TaldeTec;

public class PlayerController : MonoBehaviour
{
    [Header("Referances")]
    public Tilemap terrain;
    public Tilemap entities;
    public PixelSnapVariable playerCam;
    public EntityController entityController;
    public SpriteRenderer deathSlime;
    public SpriteRenderer gfx, shadow;

    [Header("Variables")]
    public BoolVariable playerHasControl;
    public IntVariable screenX, screenY, screenWidth, screenHeight;

    [Header("Game Events")]
    public GameEvent deathEvent;
    public GameEvent initEvent, saveEvent, resetEvent, playerResetEvent, tickEvent;
    
    [Header("Sound Effects")]
    public GameEvent playSong;
    public GameEvent playMoveSound, playMoveWaterSound, playFailSound, playDeathSound, playAttackSound;

    [Header("Sprites")]
    public Sprite heroGroundUp, heroGroundLeft, heroGroundRight, heroGroundDown;
    public Sprite heroWaterUp, heroWaterLeft, heroWaterRight, heroWaterDown;
    public Sprite heroDeathBlue, heroDeathGreen, heroDeathRed;
    public Gradient bombSmoke, blueSlimeDeath, greenSlimeDeath, redSlimeDeath;

    MethodEvent deathMethod, playerResetMethod;

    enum KeyType {
        NONE,
        RESET,
        UP, LEFT, RIGHT, DOWN
    }

    KeyType keyPress = KeyType.NONE;
    Vector2Int savePos;
    /// <summary>
    /// 0 down, 1 left, 2 right, 3 up; read by UpdateGFX.
    /// </summary>
    int facing = 0;
    bool inWater, isDying, isMoving;

    /// <summary>
    /// How long a press stays buffered after the button was last seen held, so a tap during a move
    /// is acted on when the move ends.
    /// </summary>
    static readonly float KEY_COOLDOWN = 0.05f;
    float keyCooldown = 0.0f;
    /// <summary>
    /// When set, no input is read until all four direction buttons are up; set after death so a
    /// held key does not move the player straight away.
    /// </summary>
    bool keyRelease;

    static readonly float MOVE_TIME = 0.25f, SCREEN_CHANGE_TIME = 0.5f;

    /// <summary>
    /// Static copy of the player's cell, updated as soon as a step is decided, before its animation
    /// ends.
    /// </summary>
    public static Vector2Int getPlayerPos;

    public enum DeathType {
        UNKNOWN,
        BOMB,
        BLUE_SLIME,
        GREEN_SLIME,
        RED_SLIME
    }
    /// <summary>
    /// Read and cleared to UNKNOWN by the death handling in Update; UNKNOWN falls to the default
    /// case with 50 smoke particles.
    /// </summary>
    public static DeathType deathType = DeathType.UNKNOWN;

    private class MethodEvent : IGameEventListener
    {
        private readonly Action method;

        public MethodEvent(Action method)
        {
            this.method = method;
        }

        public void OnEventRaised()
        {
            method();
        }
    }

    void Awake()
    {
        playerHasControl.value = true;
        foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>())
        {
            sr.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
        }

        // The rounded start position is the respawn point until the player enters another screen.
        savePos = new Vector2Int(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.y));
        deathMethod = new MethodEvent(PlayerDeath);
        playerResetMethod = new MethodEvent(PlayerReset);

        Vector2Int init = new Vector2Int(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.y));
        getPlayerPos = init;
        transform.position = Vec2To3(init);
        // Integer division picks the screen: x 37 with screenWidth 16 gives screen 2.
        screenX.value = init.x / screenWidth;
        screenY.value = init.y / screenHeight;
    }

    void Start()
    {
        // Centers the camera on the screen: screenX 2 with screenWidth 16 gives x 40.
        playerCam.value.position = new Vector3((screenX + 0.5f) * screenWidth, (screenY + 0.5f) * screenHeight, 0);
    }

    void OnEnable()
    {
        deathEvent.RegisterListener(deathMethod);
        playerResetEvent.RegisterListener(playerResetMethod);
    }

    void OnDisable()
    {
        deathEvent.UnregisterListener(deathMethod);
        playerResetEvent.UnregisterListener(playerResetMethod);
    }

    void Update()
    {
        // Death effects run once per PlayerDeath call: the flag is cleared and the frame ends
        // here, so no input is taken that frame.
        if (isDying)
        {
            playDeathSound.Raise();
            isDying = false;
            keyRelease = true;
            keyPress = KeyType.NONE;
            gfx.enabled = false;
            shadow.enabled = false;
            switch (deathType)
            {
                case DeathType.BLUE_SLIME:
                    ParticleController.Emit(getPlayerPos, 75, blueSlimeDeath);
                    deathSlime.sprite = heroDeathBlue;
                    deathSlime.enabled = true;
                break;
                case DeathType.GREEN_SLIME:
                    ParticleController.Emit(getPlayerPos, 75, greenSlimeDeath);
                    deathSlime.sprite = heroDeathGreen;
                    deathSlime.enabled = true;
                break;
                case DeathType.RED_SLIME:
                    ParticleController.Emit(getPlayerPos, 75, redSlimeDeath);
                    deathSlime.sprite = heroDeathRed;
                    deathSlime.enabled = true;
                break;
                case DeathType.BOMB:
                    ParticleController.Emit(getPlayerPos, 150, bombSmoke);
                break;
                default:
                    ParticleController.Emit(getPlayerPos, 50, bombSmoke);
                break;
            }
            deathType = DeathType.UNKNOWN;
            return;
        }
        // The flag is shared with EntityController, which clears it while a tick runs.
        if (!playerHasControl)
        {
            return;
        }

        if (keyRelease)
        {
            if (!Input.GetButton("Up") && !Input.GetButton("Left") && !Input.GetButton("Right") && !Input.GetButton("Down"))
            {
                keyRelease = false;
            }
        }
        else
        {
            // Buttons are checked in order Up, Left, Right, Down, Reset; only the first held one
            // is taken, and each held frame refreshes the cooldown.
            if (Input.GetButton("Up"))
            {
                keyPress = KeyType.UP;
                keyCooldown = KEY_COOLDOWN;
            }
            else if (Input.GetButton("Left"))
            {
                keyPress = KeyType.LEFT;
                keyCooldown = KEY_COOLDOWN;
            }
            else if (Input.GetButton("Right"))
            {
                keyPress = KeyType.RIGHT;
                keyCooldown = KEY_COOLDOWN;
            }
            else if (Input.GetButton("Down"))
            {
                keyPress = KeyType.DOWN;
                keyCooldown = KEY_COOLDOWN;
            }
            else if (Input.GetButton("Reset"))
            {
                keyPress = KeyType.RESET;
                keyCooldown = KEY_COOLDOWN;
            }
        }

        // At 60 frames per second the 0.05 cooldown drops by about 0.0167 a frame after release,
        // so the buffered key lasts about three more frames.
        if (keyCooldown <= 0.0f)
        {
            keyPress = KeyType.NONE;
        }
        else
        {
            keyCooldown -= Time.deltaTime;
        }

        // The buffer above keeps counting down while a move plays, so only a press held or made in
        // its last 0.05 seconds starts the next step.
        if (isMoving)
        {
            return;
        }

        if (keyPress != KeyType.NONE)
        {
            // playerPos becomes the target cell; playerPos1 keeps the cell the player stands on.
            Vector2Int playerPos = new Vector2Int(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.y));
            Vector2Int playerPos1 = playerPos;
            bool move = false;
            switch(keyPress)
            {
                // Reset raises the room reset event and jumps straight to savePos with no
                // animation and no tick.
                case KeyType.RESET:
                    resetEvent.Raise();
                    playerPos = savePos;
                    transform.position = Vec2To3(playerPos);
                    break;
                case KeyType.UP:
                    playerPos.y += 1;
                    move = true;
                    facing = 3;
                    break;
                case KeyType.LEFT:
                    playerPos.x += -1;
                    move = true;
                    facing = 1;
                    break;
                case KeyType.RIGHT:
                    playerPos.x += 1;
                    move = true;
                    facing = 2;
                    break;
                case KeyType.DOWN:
                    playerPos.y += -1;
                    move = true;
                    facing = 0;
                    break;
            }

            if (move)
            {
                UpdateGFX();
                // PLAYER COLLISION TIME
                InteractionResult result = InteractionResult.PASS;
                // The entity tile decides first; only a PASS from it, or no entity tile, lets the
                // terrain tile decide, and a cell with no terrain tile counts as FAILURE.
                IWorldTile terrainTile = terrain.GetTile(Vec2To3(playerPos)) as IWorldTile;
                IWorldTile entityTile = entities.GetTile(Vec2To3(playerPos)) as IWorldTile;
                if (entityTile != null) {
                    result = entityTile.TryInteraction(entities, playerPos1, playerPos);
                }
                if (result == InteractionResult.PASS) {
                    if (terrainTile != null) {
                        result = terrainTile.TryInteraction(terrain, playerPos1, playerPos);
                    }
                    else {
                        result = InteractionResult.FAILURE;
                    }
                }

                if (result == InteractionResult.MOVE)
                {
                    // A move from water onto water glides without a hop; entering water from land,
                    // or any move onto land, hops.
                    bool doMultistep = false;
                    IWorldTile currentTile = terrain.GetTile(Vec2To3(playerPos1)) as IWorldTile;
                    if (currentTile != null && currentTile.GetMaterial(playerPos1) == TileMaterial.WATER)
                    {
                        doMultistep = true;
                    }
                    if (terrainTile != null && terrainTile.GetMaterial(playerPos) == TileMaterial.WATER)
                    {
                        playMoveWaterSound.Raise();
                        StartCoroutine(PlayerMove(playerPos, MoveEnd, !doMultistep));
                    }
                    else
                    {
                        playMoveSound.Raise();
                        // Leaving water sets the land sprites before the move starts, while
                        // entering water only updates them in MoveEnd.
                        SetInWater(false);
                        StartCoroutine(PlayerMove(playerPos, MoveEnd, true));
                    }
                    getPlayerPos = playerPos;
                }
                else
                {
                    if (result == InteractionResult.FAILURE)
                    {
                        playFailSound.Raise();
                    }
                    if (result == InteractionResult.ATTACK)
                    {
                        playAttackSound.Raise();
                        StartCoroutine(PlayerAttack(playerPos1, playerPos, MoveEnd));
                    }
                    else if (result == InteractionResult.FAILURE)
                    {
                        // A failed step costs a 0.15 second pause with no tick.
                        StartCoroutine(PausePlayer(0.15f));
                    }
                    else
                    {
                        // Any other result replays a move onto the current cell, which still ends
                        // in MoveEnd and so still ticks the room; it hops unless the target cell
                        // is water.
                        StartCoroutine(PlayerMove(playerPos1, MoveEnd, terrainTile == null || terrainTile.GetMaterial(playerPos) != TileMaterial.WATER));
                    }
                    getPlayerPos = playerPos1;
                }
            }
        }
    }

    /// <summary>
    /// Lunges the body to the midpoint of the two cells while bumping the sprite 0.1 up, then
    /// returns, each half taking half of MOVE_TIME; endAction gets the starting cell, so tick and
    /// collisions apply where the player stands. Example: (3,4) toward (4,4) lunges to (3.5,4).
    /// </summary>
    private IEnumerator PlayerAttack(Vector2Int playerPos, Vector2Int targetPos, Action<Vector2Int> endAction)
    {
        isMoving = true;
        float moveTime = MOVE_TIME;

        Vector3 targetHit = new Vector3(0.5f * (playerPos.x + targetPos.x), 0.5f * (playerPos.y + targetPos.y), 0);
        // z follows y, matching the depth rule of Vec2To3.
        targetHit.z = targetHit.y;

        Vector3 gfxPos = gfx.transform.localPosition;
        StartCoroutine(Tweening.TransTranslate(transform, null, targetHit, moveTime * 0.5f, null, true, null));
        yield return Tweening.TransTranslate(gfx.transform, null, gfxPos + new Vector3(0, 0.1f, 0), moveTime * 0.5f, Easing.EASE_QUAD_OUT, false, null);

        StartCoroutine(Tweening.TransTranslate(transform, null, Vec2To3(playerPos), moveTime * 0.5f, null, true, null));
        playSong.Raise();
        yield return Tweening.TransTranslate(gfx.transform, null, gfxPos, moveTime * 0.5f, Easing.EASE_QUAD_IN, false, null);

        isMoving = false;

        endAction(playerPos);
    }

    private IEnumerator PausePlayer(float time)
    {
        isMoving = true;
        yield return new WaitForSeconds(time);
        isMoving = false;
    }
    /// <summary>
    /// Slides the player to playerPos over MOVE_TIME, or SCREEN_CHANGE_TIME when the cell lies in
    /// another screen, panning the camera to that screen's center at the same time; isMoving is
    /// held for the whole move.
    /// </summary>
    private IEnumerator PlayerMove(Vector2Int playerPos, Action<Vector2Int> endAction, bool hop)
    {
        isMoving = true;
        float moveTime = MOVE_TIME;
        int newScreenX = playerPos.x / screenWidth;
        int newScreenY = playerPos.y / screenHeight;

        if (screenX != newScreenX || screenY != newScreenY)
        {
            moveTime = SCREEN_CHANGE_TIME;
            StartCoroutine(Tweening.Generic<Vector3>((t) => playerCam.value.position = t, playerCam.value.position, new Vector3((newScreenX + 0.5f) * screenWidth, (newScreenY + 0.5f) * screenHeight, 0), moveTime, Easing.EASE_QUAD_OUT, null));
        }

        StartCoroutine(Tweening.TransTranslate(transform, null, Vec2To3(playerPos), moveTime, null, true, null));
        
        Vector3 gfxPos = gfx.transform.localPosition;
        // The hop raises the sprite 0.25 in the first half and lowers it in the second; without a
        // hop the same time is waited, so both take equal time.
        if (hop)
        {
            yield return Tweening.TransTranslate(gfx.transform, null, gfxPos + new Vector3(0, 0.25f, 0), 0.5f * moveTime, Easing.EASE_QUAD_OUT, false, null);
            playSong.Raise();
            yield return Tweening.TransTranslate(gfx.transform, null, gfxPos, 0.5f * moveTime, Easing.EASE_QUAD_IN, false, null);
        }
        else
        {
            yield return new WaitForSeconds(0.5f * moveTime);
            playSong.Raise();
            yield return new WaitForSeconds(0.5f * moveTime);
        }
        isMoving = false;

        // On a screen change the old room is reset while screenX and screenY still name it, then
        // the new screen is set, initialized and saved, and the entry cell becomes the respawn
        // point; MoveEnd is not called, so entering a screen does not tick.
        if (screenX != newScreenX || screenY != newScreenY)
        {
            resetEvent.Raise();
            screenX.value = newScreenX;
            screenY.value = newScreenY;
            initEvent.Raise();
            saveEvent.Raise();
            savePos = playerPos;
        }
        else
        {
            endAction(playerPos);
        }
    }

    private void SetInWater(bool inWater)
    {
        this.inWater = inWater;
        UpdateGFX();
    }

    /// <summary>
    /// Picks the sprite for facing from the water or ground set; the shadow shows only on ground.
    /// </summary>
    private void UpdateGFX()
    {
        if (inWater)
        {
            shadow.enabled = false;
            if (facing == 0)
            {
                gfx.sprite = heroWaterDown;
            }
            else if (facing == 1)
            {
                gfx.sprite = heroWaterLeft;
            }
            else if (facing == 2)
            {
                gfx.sprite = heroWaterRight;
            }
            else if (facing == 3)
            {
                gfx.sprite = heroWaterUp;
            }
        }
        else
        {
            shadow.enabled = true;
            if (facing == 0)
            {
                gfx.sprite = heroGroundDown;
            }
            else if (facing == 1)
            {
                gfx.sprite = heroGroundLeft;
            }
            else if (facing == 2)
            {
                gfx.sprite = heroGroundRight;
            }
            else if (facing == 3)
            {
                gfx.sprite = heroGroundUp;
            }
        }
    }

    /// <summary>
    /// Same mapping as EntityController: the z layer equals y.
    /// </summary>
    private Vector3Int Vec2To3(Vector2Int vec)
    {
        return new Vector3Int(vec.x, vec.y, vec.y);
    }

    // Called after a movement (should include animations)
    private void MoveEnd(Vector2Int playerPos)
    {
        // The tick runs before collisions, so PlayerCollide sees the room after this step's tick;
        // the terrain material then sets the water sprites.
        tickEvent.Raise();

        IWorldTile terrainTile = terrain.GetTile(Vec2To3(playerPos)) as IWorldTile;
        if (terrainTile != null)
        {
            terrainTile.PlayerCollide(terrain, playerPos);
            SetInWater(terrainTile.GetMaterial(playerPos) == TileMaterial.WATER);
        }
        
        terrainTile = entities.GetTile(Vec2To3(playerPos)) as IWorldTile;
        if (terrainTile != null) {
            terrainTile.PlayerCollide(entities, playerPos);
        }
    }
    /// <summary>
    /// Only sets a flag; the effects are played in the next Update.
    /// </summary>
    private void PlayerDeath()
    {
        isDying = true;
    }
    /// <summary>
    /// Restores the visuals hidden on death and puts the player back at savePos.
    /// </summary>
    private void PlayerReset()
    {
        gfx.enabled = true;
        shadow.enabled = true;
        deathSlime.enabled = false;
        transform.position = Vec2To3(savePos);
    }
}
