/*
 * Builds a playable game from a level's text rows. Field initializers create the shared assets
 * (variables, events, sounds, gradients), MakeTiles turns them into the legend's tiles, and the
 * constructor paints two tilemaps and adds the hero, camera, death fade, particles, music, sounds,
 * key counter and quitter, wiring each component's fields to the same asset instances. Objects are
 * created inactive and activated together once every field is set, then one frame runs. Press and
 * Quit drive play by setting Input buttons and calling Engine.Frame. Report reads the result back
 * through screenX, screenY, HeroCell, At, keyText, buttonState and AudioSource.played.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TaldeTec;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>
/// Plays Unity's part for the game's scripts: makes the assets a Unity project would hold, builds
/// the scene from a level's rows, then presses buttons and runs frames through the engine
/// stand-in. Every game rule runs in the scripts.
/// </summary>
public class Scene
{
    /// <summary>
    /// Size of one room in cells. Report prints exactly one room this size, and the constructor
    /// writes the same numbers into screenWidth and screenHeight for the scripts.
    /// </summary>
    public const int ROOM_WIDTH = 16, ROOM_HEIGHT = 9;
    /// <summary>
    /// Fixed deltaTime for every frame; STEP_FRAMES * FRAME = 210 / 60 = 3.5 s.
    /// </summary>
    public const float FRAME = 1f / 60;
    /// <summary>
    /// Frames a pressed button runs for: 3.5 s of game time, enough for a whole death, which
    /// starts only once the 0.25 s step ends and then takes 2.8 s.
    /// </summary>
    public const int STEP_FRAMES = 210;

    /// <summary>
    /// Each Scene makes its own asset instances here, and they are shared by reference between the
    /// tiles and components that hold them.
    /// </summary>
    public readonly IntVariable screenX = Asset<IntVariable>("screenX"), screenY = Asset<IntVariable>("screenY");
    public readonly IntVariable screenWidth = Asset<IntVariable>("screenWidth"), screenHeight = Asset<IntVariable>("screenHeight");
    public readonly IntVariable keyCount = Asset<IntVariable>("keyCount");
    /// <summary>
    /// playerHasControl is handed to the player, the entity controller and the death animation
    /// alike; buttonState is also read by Report.
    /// </summary>
    public readonly BoolVariable playerHasControl = Asset<BoolVariable>("playerHasControl"), buttonState = Asset<BoolVariable>("buttonState");
    public readonly TilemapVariable terrainMap = Asset<TilemapVariable>("terrainMap"), entityMap = Asset<TilemapVariable>("entityMap");
    public readonly PixelSnapVariable playerCam = Asset<PixelSnapVariable>("playerCam");
    public readonly GameEvent initEvent = Asset<GameEvent>("init"), saveEvent = Asset<GameEvent>("save"), resetEvent = Asset<GameEvent>("reset");
    public readonly GameEvent tickEvent = Asset<GameEvent>("tick"), deathEvent = Asset<GameEvent>("death");
    public readonly GameEvent playerResetEvent = Asset<GameEvent>("playerReset"), playSong = Asset<GameEvent>("playSong");
    /// <summary>
    /// One event a sound, each playing the clip of its name.
    /// </summary>
    public readonly Dictionary<string, GameEvent> sounds = new[] { "move", "water", "fail", "death", "attack", "grow", "squish", "get", "button" }
        .ToDictionary(sound => sound, sound => Asset<GameEvent>(sound));
    /// <summary>
    /// These Gradient objects carry no data; the same instance goes to a slime tile and to the
    /// player's matching death field.
    /// </summary>
    public readonly Gradient blue = new Gradient(), green = new Gradient(), red = new Gradient(), smoke = new Gradient();

    /// <summary>
    /// The tile asset of each legend character.
    /// </summary>
    public readonly Dictionary<char, TileBase> tiles = new Dictionary<char, TileBase>();
    /// <summary>
    /// Both maps are assigned once in the constructor from Map.
    /// </summary>
    public readonly Tilemap terrain, entities;
    public readonly PlayerController player;
    public readonly SpriteRenderer gfx, shadow, deathSlime;
    public readonly ParticleSystem particles;
    public readonly Transform cameraTransform;
    public readonly Text keyText;
    public readonly CanvasGroup fader, escapeFade;

    /// <summary>
    /// Builds the scene from rows that run top to bottom, cell (0, 0) being the bottom-left, then
    /// runs its first frame.
    /// </summary>
    public Scene(string[] rows)
    {
        // Set before anything else so every tile and component reading them sees the room size.
        screenWidth.value = ROOM_WIDTH;
        screenHeight.value = ROOM_HEIGHT;
        // Must run before painting, because the loop below looks characters up in tiles.
        MakeTiles();
        // Collects every top-level object so all can be activated together at the end.
        List<GameObject> scene = new List<GameObject>();

        GameObject terrainObject = Inactive("Terrain", scene);
        terrain = Map(terrainObject, terrainMap, rows);
        GameObject entityObject = Inactive("Entities", scene);
        entities = Map(entityObject, entityMap, rows);
        for (int row = 0; row < rows.Length; row++)
        {
            for (int x = 0; x < rows[row].Length; x++)
            {
                char c = rows[row][x];
                // Rows run top to bottom but y grows upward; with 9 rows, row 0 lands on y 8 and
                // row 8 on y 0.
                Vector3Int cell = new Vector3Int(x, rows.Length - 1 - row, 0);
                // Wall, water, button and space are terrain characters; every other character
                // stands on floor.
                bool onFloor = !"#~_ ".Contains(c);
                // A space has no tile in the legend, so GetValueOrDefault leaves that terrain cell
                // empty.
                terrain.SetTile(cell, onFloor ? tiles['.'] : tiles.GetValueOrDefault(c));
                // Floor and the hero's start stay off the entity map; a character outside the
                // legend throws KeyNotFoundException here.
                if (onFloor && c != '.' && c != '@') entities.SetTile(cell, tiles[c]);
            }
        }
        EntityController entityController = entityObject.AddComponent<EntityController>();
        entityController.terrain = terrain;
        entityController.playerHasControl = playerHasControl;
        entityController.screenX = screenX;
        entityController.screenY = screenY;
        entityController.screenWidth = screenWidth;
        entityController.screenHeight = screenHeight;
        entityController.keyCount = keyCount;
        entityController.initEvent = initEvent;
        entityController.saveEvent = saveEvent;
        entityController.resetEvent = resetEvent;
        entityController.tickEvent = tickEvent;
        // Water is the only tile given as a TickAnimation; its other fields keep their defaults.
        entityController.animatedTiles = new[] { new EntityController.TickAnimation { tile = tiles['~'] } };

        GameObject hero = Inactive("Hero", scene);
        // Index of the last row holding '@'. With no '@' the Max is -1 and rows[-1] throws, so a
        // level needs one; within that row IndexOf takes the first '@'.
        int start = rows.Select((row, index) => row.Contains('@') ? index : -1).Max();
        // Same y flip as the tile loop, so the hero stands on the cell where '@' was drawn.
        hero.transform.position = new Vector3(rows[start].IndexOf('@'), rows.Length - 1 - start, 0);
        gfx = Child(hero, "gfx");
        gfx.sprite = Blank("heroGroundDown");
        shadow = Child(hero, "shadow");
        deathSlime = Child(hero, "deathSlime");
        deathSlime.enabled = false;
        player = hero.AddComponent<PlayerController>();
        player.terrain = terrain;
        player.entities = entities;
        player.playerCam = playerCam;
        player.entityController = entityController;
        player.deathSlime = deathSlime;
        player.gfx = gfx;
        player.shadow = shadow;
        player.playerHasControl = playerHasControl;
        player.screenX = screenX;
        player.screenY = screenY;
        player.screenWidth = screenWidth;
        player.screenHeight = screenHeight;
        player.deathEvent = deathEvent;
        player.initEvent = initEvent;
        player.saveEvent = saveEvent;
        player.resetEvent = resetEvent;
        player.playerResetEvent = playerResetEvent;
        player.tickEvent = tickEvent;
        player.playSong = playSong;
        player.playMoveSound = sounds["move"];
        player.playMoveWaterSound = sounds["water"];
        player.playFailSound = sounds["fail"];
        player.playDeathSound = sounds["death"];
        player.playAttackSound = sounds["attack"];
        player.heroGroundUp = Blank("heroGroundUp");
        player.heroGroundLeft = Blank("heroGroundLeft");
        player.heroGroundRight = Blank("heroGroundRight");
        // The very sprite object gfx starts with, so the hero starts already showing
        // heroGroundDown.
        player.heroGroundDown = gfx.sprite;
        player.heroWaterUp = Blank("heroWaterUp");
        player.heroWaterLeft = Blank("heroWaterLeft");
        player.heroWaterRight = Blank("heroWaterRight");
        player.heroWaterDown = Blank("heroWaterDown");
        player.heroDeathBlue = Blank("heroDeathBlue");
        player.heroDeathGreen = Blank("heroDeathGreen");
        player.heroDeathRed = Blank("heroDeathRed");
        player.bombSmoke = smoke;
        player.blueSlimeDeath = blue;
        player.greenSlimeDeath = green;
        player.redSlimeDeath = red;

        GameObject cameraObject = Inactive("Camera", scene);
        cameraTransform = cameraObject.transform;
        // 16:9 matches the 16 by 9 cell room.
        cameraObject.AddComponent<Camera>().aspect = 16f / 9;
        CameraScaler scaler = cameraObject.AddComponent<CameraScaler>();
        scaler.screenWidth = screenWidth;
        scaler.screenHeight = screenHeight;
        cameraObject.AddComponent<PixelSnap>();
        // The same playerCam asset handed to the player above links the player to this camera.
        cameraObject.AddComponent<PixelSnapStash>().variable = playerCam;

        GameObject death = Inactive("DeathAnimation", scene);
        fader = death.AddComponent<CanvasGroup>();
        // Starts fully transparent.
        fader.alpha = 0;
        DeathAnimation deathAnimation = death.AddComponent<DeathAnimation>();
        deathAnimation.deathEvent = deathEvent;
        deathAnimation.resetEvent = resetEvent;
        deathAnimation.playerReset = playerResetEvent;
        deathAnimation.playerHasControl = playerHasControl;
        deathAnimation.fader = fader;

        GameObject particleObject = Inactive("Particles", scene);
        particles = particleObject.AddComponent<ParticleSystem>();
        particleObject.AddComponent<ParticleController>();

        GameObject music = Inactive("Music", scene);
        music.AddComponent<AudioSource>();
        MusicSystem musicSystem = music.AddComponent<MusicSystem>();
        musicSystem.playNote = playSong;
        // The clips carry only names; nothing is played from them here.
        musicSystem.song = new[] { "do", "mi", "sol" }.Select(note => new AudioClip { name = note }).ToArray();

        GameObject soundObject = Inactive("Sounds", scene);
        // One shared AudioSource serves every sound event; each event gets its own forwarding
        // component.
        AudioSource source = soundObject.AddComponent<AudioSource>();
        foreach (KeyValuePair<string, GameEvent> sound in sounds)
        {
            GameEventToUnityEvent forward = soundObject.AddComponent<GameEventToUnityEvent>();
            forward.gameEvent = sound.Value;
            forward.response = new UnityEvent();
            // A new clip per sound, named after its key, so PlayOneShot records that name in
            // AudioSource.played for Report.
            AudioClip clip = new AudioClip { name = sound.Key };
            forward.response.AddListener(() => source.PlayOneShot(clip));
        }

        GameObject counter = Inactive("KeyCounter", scene);
        keyText = counter.AddComponent<Text>();
        // Starting text, so Report has a value before anything updates it.
        keyText.text = "00";
        ShowNumber showNumber = counter.AddComponent<ShowNumber>();
        showNumber.number = keyCount;
        showNumber.textUI = keyText;
        showNumber.minLength = 2;

        GameObject quitter = Inactive("Quitter", scene);
        escapeFade = quitter.AddComponent<CanvasGroup>();
        // Starts fully transparent.
        escapeFade.alpha = 0;
        quitter.AddComponent<StandAloneQuitter>().escapeFade = escapeFade;

        // Activation happens only now, after every component's fields are assigned.
        foreach (GameObject gameObject in scene)
        {
            gameObject.SetActive(true);
        }
        // The first frame runs Start, then Update, on every behaviour that is active.
        Engine.Frame(FRAME);
    }

    /// <summary>
    /// The legend's tile assets, each made once, their fields set before they load.
    /// </summary>
    void MakeTiles()
    {
        // Wall: solid to entities and blocking slime; floor: open and fillable by slime.
        tiles['#'] = World<WorldTile>("wall", EntityCollision.SOLID, SlimeCollision.BLOCKING, TileMaterial.NORMAL);
        tiles['.'] = World<WorldTile>("floor", EntityCollision.OPEN, SlimeCollision.FILLABLE, TileMaterial.NORMAL);
        TickAnimatedTile water = World<TickAnimatedTile>("water", EntityCollision.OPEN, SlimeCollision.FILLABLE, TileMaterial.WATER);
        // The water sprite itself is frame 0; three frames at 0.1 s span 0.3 s per tick animation.
        water.frames = new[] { water.sprite, Blank("water1"), Blank("water2") };
        water.frameTime = 0.1f;
        water.tilemap = terrainMap;
        tiles['~'] = water;
        SlimeColor[] colors = { SlimeColor.BLUE, SlimeColor.GREEN, SlimeColor.RED };
        Gradient[] gradients = { blue, green, red };
        // Upper-case letters make mature slimes and lower-case their buds, one pair per colour,
        // each registered in tiles by Slime.
        for (int i = 0; i < 3; i++)
        {
            SlimeTile mature = Slime("BGR"[i], colors[i], gradients[i], false);
            SlimeTile bud = Slime("bgr"[i], colors[i], gradients[i], true);
            // Each pair points to each other as variants.
            mature.variant = bud;
            bud.variant = mature;
            // One list instance is shared by both tiles of the pair.
            mature.ruleMatches = bud.ruleMatches = new List<TileBase> { mature, bud };
        }
        ButtonTile button = Asset<ButtonTile>("button");
        button.sprite = Blank("button");
        button.buttonType = ButtonTile.ButtonType.ANY_TRIGGERED;
        button.entities = entityMap;
        button.screenWidth = screenWidth;
        button.screenHeight = screenHeight;
        button.playButtonSound = sounds["button"];
        button.buttonState = buttonState;
        // The six slime tiles must exist already, so this follows the slime loop.
        button.triggerEntities = "BGRbgr".Select(c => tiles[c]).ToList();
        tiles['_'] = button;
        // The slimed key holds the blue mature slime tile, so it also needs the slime loop first.
        KeyTile key = Key('k', null), slimedKey = Key('K', (SlimeTile)tiles['B']);
        // Both keys point to the same plain and blue-slimed versions, whichever of the two a cell
        // holds.
        key.noSlimeKey = slimedKey.noSlimeKey = key;
        key.blueSlimeKey = slimedKey.blueSlimeKey = slimedKey;
        // OnEnable runs once per tile, after every field, cross link included, is set. The twelve
        // legend tiles: wall, floor, water, six slimes, button and two keys.
        foreach (ScriptableObject tile in tiles.Values)
        {
            Engine.Load(tile);
        }
    }

    /// <summary>
    /// Shared setup for plain world tiles; the sprite takes the asset's name.
    /// </summary>
    T World<T>(string name, EntityCollision entity, SlimeCollision slime, TileMaterial material) where T : WorldTile, new()
    {
        T tile = Asset<T>(name);
        tile.sprite = Blank(name);
        tile.entityCollision = entity;
        tile.slimeCollision = slime;
        tile.tileMaterial = material;
        return tile;
    }

    SlimeTile Slime(char c, SlimeColor color, Gradient particleColors, bool isBud)
    {
        SlimeTile tile = Asset<SlimeTile>(c.ToString());
        tile.m_DefaultSprite = Blank(tile.name);
        tile.screenWidth = screenWidth;
        tile.screenHeight = screenHeight;
        tile.deathEvent = deathEvent;
        tile.terrainMap = terrainMap;
        tile.entityMap = entityMap;
        tile.isBud = isBud;
        // Every slime colour and stage gets the same clockCycle of 2.
        tile.clockCycle = 2;
        tile.playGrowSound = sounds["grow"];
        tile.playDeathSound = sounds["squish"];
        tile.particleColors = particleColors;
        tile.slimeColor = color;
        // Registers the tile under its legend character, which also lets At map it back.
        tiles[c] = tile;
        return tile;
    }

    KeyTile Key(char c, SlimeTile slimeTile)
    {
        KeyTile tile = Asset<KeyTile>(c.ToString());
        tile.sprite = Blank(tile.name);
        tile.playGetSound = sounds["get"];
        tile.keyCount = keyCount;
        tile.slimeTile = slimeTile;
        tiles[c] = tile;
        return tile;
    }

    /// <summary>
    /// Only creates and names the asset; Engine.Load, for tiles, is a separate step.
    /// </summary>
    static T Asset<T>(string name) where T : ScriptableObject, new()
    {
        return new T { name = name };
    }

    /// <summary>
    /// A blank placeholder where the art would be.
    /// </summary>
    public static Sprite Blank(string name)
    {
        // 16 by 16 pixels at 16 pixels per unit gives a sprite exactly one cell wide, with its
        // pivot at the centre.
        Sprite sprite = Sprite.Create(new Texture2D(16, 16, TextureFormat.RGBA32, false, false), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f), 16);
        sprite.name = name;
        return sprite;
    }

    static GameObject Inactive(string name, List<GameObject> scene)
    {
        // Made inactive at once, so none of its components are active until the constructor
        // activates the list.
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(false);
        scene.Add(gameObject);
        return gameObject;
    }

    /// <summary>
    /// A tilemap painted at z 0, moved to z = y by its TileMapFixer, and stashed for the tiles.
    /// </summary>
    static Tilemap Map(GameObject gameObject, TilemapVariable variable, string[] rows)
    {
        Tilemap tilemap = gameObject.AddComponent<Tilemap>();
        TileMapFixer fixer = gameObject.AddComponent<TileMapFixer>();
        // The widest row sets the x bound; with rows of 16 and 18 characters it is 18.
        fixer.worldMaxX = rows.Max(row => row.Length);
        fixer.worldMaxY = rows.Length;
        gameObject.AddComponent<TilemapStash>().variable = variable;
        return tilemap;
    }

    /// <summary>
    /// The child is not added to the scene list; it belongs to its parent object.
    /// </summary>
    static SpriteRenderer Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child.AddComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Holds the button for one frame, then runs frames until 3.5 s of game time have passed.
    /// </summary>
    public void Press(string button)
    {
        // Cleared so Report lists only the clips of this press.
        AudioSource.played.Clear();
        // Held for exactly one frame, so GetButtonDown is true only in that frame; the loop then
        // starts at 1, giving 210 frames in all.
        Input.SetButton(button, true);
        Engine.Frame(FRAME);
        Input.SetButton(button, false);
        for (int frame = 1; frame < STEP_FRAMES; frame++)
        {
            Engine.Frame(FRAME);
        }
    }

    /// <summary>
    /// Holds Escape until the game asks to quit.
    /// </summary>
    public void Quit()
    {
        // Escape is never let go; the loop runs until Application.Quit sets hasQuit, and does not
        // end if it is never called.
        Input.SetButton("Escape", true);
        while (!Application.hasQuit)
        {
            Engine.Frame(FRAME);
        }
    }

    /// <summary>
    /// Rounds the position, so a hero midway through a move counts as standing on the nearer cell.
    /// </summary>
    public Vector2Int HeroCell => new Vector2Int(Mathf.RoundToInt(player.transform.position.x), Mathf.RoundToInt(player.transform.position.y));

    /// <summary>
    /// The legend character shown at a cell: its entity, else its terrain; read at z = y.
    /// </summary>
    public char At(int x, int y)
    {
        Vector3Int cell = new Vector3Int(x, y, y);
        // An entity hides the terrain under it.
        TileBase tile = entities.GetTile(cell) ?? terrain.GetTile(cell);
        // Reverse lookup by reference through the legend; an empty cell gives a space, and a tile
        // not in the legend makes First throw.
        return tile == null ? ' ' : tiles.First(t => t.Value == tile).Key;
    }

    /// <summary>
    /// The current room, top row first, with @ for the hero; the key counter; buttonState; and
    /// the clips played since the last press.
    /// </summary>
    public string Report()
    {
        StringBuilder text = new StringBuilder();
        for (int y = ROOM_HEIGHT - 1; y >= 0; y--)
        {
            for (int x = 0; x < ROOM_WIDTH; x++)
            {
                // With screenX 1 and screenY 0 this covers x 16 to 31 and y 0 to 8.
                Vector2Int cell = new Vector2Int(screenX * ROOM_WIDTH + x, screenY * ROOM_HEIGHT + y);
                // The hero is drawn over whatever the cell holds.
                text.Append(cell == HeroCell ? '@' : At(cell.x, cell.y));
            }
            text.AppendLine();
        }
        text.AppendLine($"keys {keyText.text}  button {(buttonState.value ? "on" : "off")}  played: {string.Join(" ", AudioSource.played)}");
        return text.ToString();
    }
}
