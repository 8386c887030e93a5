// The start: does the host's part that Unity's player does for a built game. It builds each scene from
// the game's own classes, fills their serialized fields as scene loading does, and runs the frame loop
// on typed lines (see README.md).
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// Set fills fields before any Awake runs, because Engine.Load turns waking off while a builder
/// runs and wakes each active object only after the builder returns.
/// </summary>
public static class Play
{
    public static void Main()
    {
        // Builders must be registered before the first Load, which only looks a name up and prints
        // a message when it is unknown.
        Register();
        Engine.Load("Boot");
        // Engine.quit is tested before ReadLine, so once a script quits no further line is read;
        // the end of input also ends the loop.
        for (string line; !Engine.quit && (line = Console.ReadLine()) != null;) Run(line);
    }

    /// <summary>
    /// Each name maps to a builder that Engine.Load runs after dropping the old scene's objects,
    /// coroutines and trigger contacts.
    /// </summary>
    public static void Register()
    {
        SceneManager.builders["Boot"] = () => new GameObject("Boot").AddComponent<loadScene>();
        SceneManager.builders["Pathfinding"] = Flat;
        // Set uses field names exactly as the scripts' classes spell them; a name that no instance
        // field has makes GetField return null and SetValue throw.
        SceneManager.builders["restart"] = () => new GameObject("Restart").AddComponent<scri>()
            .Set("SceneHandler", new GameObject("SceneHandler")).Set("NextSceneName", "Pathfinding");
        // The picture is chosen when the scene is built, from GameManager.gameOverScreen at that
        // moment: a value of 2 would show the sprite gameOver2.
        SceneManager.builders["GameOver"] = () => EndScreen("gameOver" + GameManager.gameOverScreen);
        SceneManager.builders["WinningScene"] = () => EndScreen("victory");
    }

    /// <summary>Runs one typed line: KEY[+KEY...] [SECONDS], wait SECONDS, look or click NAME.</summary>
    public static void Run(string line)
    {
        // Dropping empty entries lets repeated spaces pass, so "w   2" is still two words.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Without a second word, a command lasts one frame of FrameTime.
        float seconds = Engine.FrameTime;
        if (words.Length == 0) return;
        // Any second word, except after click, must parse as seconds; the invariant culture reads
        // "1.5" the same on every locale, and look accepts a number but ignores it.
        if (words.Length > 1 && words[0] != "click" && !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            Console.WriteLine($"Not a number of seconds: {words[1]}");
        else if (words[0] == "look") Console.Write(Engine.Screen());
        else if (words[0] == "click") Click(words.Length > 1 ? words[1] : "");
        else if (words[0] == "wait") Frames(seconds);
        else
        {
            // Keys joined by + are held together: "w+d 0.5" holds w and d for 25 frames.
            Frames(seconds, words[0].Split('+'));
            // A frame with nothing held follows, so GetKeyUp sees the release and the same key on
            // the next line counts as a fresh GetKeyDown.
            Frames(Engine.FrameTime);
        }
    }

    static void Frames(float seconds, params string[] keys)
    {
        // The count rounds seconds to whole frames with a floor of one: 0.5 s gives 25 frames,
        // while 0.01 s rounds to 0 and still runs 1. A quit stops the loop between frames.
        for (int i = Math.Max(1, (int)Math.Round(seconds / Engine.FrameTime)); i > 0 && !Engine.quit; i--) Engine.Frame(keys);
    }

    /// <summary>Presses a button of the shown pause menu, which calls that method as Unity's button does.</summary>
    static void Click(string button)
    {
        // Engine.Active skips inactive objects, so the menu is found only while its object is
        // shown.
        var menu = Object.FindObjectOfType<pauseMenu>();
        // GetMethod with a bare name finds only public methods and matches case exactly; Invoke
        // passes no arguments.
        var method = typeof(pauseMenu).GetMethod(button);
        if (menu == null) Console.WriteLine("There is nothing to click.");
        else if (method == null) Console.WriteLine($"The menu has no button {button}.");
        else
        {
            method.Invoke(menu, null);
            // The extra frame lets what the button did take effect; a LoadScene it called, for
            // one, is carried out only at the end of a frame.
            Frames(Engine.FrameTime);
        }
    }

    /// <summary>
    /// Looks the field up on the runtime type, public or private, and returns the target so calls
    /// can chain; the value must fit the field's type or SetValue throws.
    /// </summary>
    static T Set<T>(this T target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        return target;
    }

    /// <summary>
    /// Coordinates are world ones: the position is set first, and the stub's parent setter moves
    /// nothing, so a child placed at (8, 0, 0) stays there and afterwards follows the parent's
    /// moves.
    /// </summary>
    static Transform Place(string name, float x, float y, float z, Transform parent = null)
    {
        var placed = new GameObject(name).transform;
        placed.position = new Vector3(x, y, z);
        placed.parent = parent;
        return placed;
    }

    /// <summary>
    /// center offsets the box from the owner's position and size gives its full widths, so half of
    /// each is the box's reach on that axis.
    /// </summary>
    static BoxCollider Box(GameObject owner, bool isTrigger, Vector3 center, Vector3 size)
    {
        var box = owner.AddComponent<BoxCollider>();
        box.isTrigger = isTrigger;
        box.center = center;
        box.size = size;
        return box;
    }

    static void EndScreen(string picture)
    {
        var screen = new GameObject("Screen");
        screen.AddComponent<SpriteRenderer>().sprite = new Sprite(picture);
        // restart is the builder registered above, which goes on to Pathfinding.
        screen.AddComponent<managerG>().NextSceneName = "restart";
    }

    /// <summary>The flat: the owner's room west of the wall at x = 0, the player's room east of it, and the
    /// doorway north of the wall's end at z = 10.</summary>
    static void Flat()
    {
        // The camera is used only as the point given to every FaceCamera as pole.
        var pole = Place("Camera", 0, 15, -20);
        SpriteRenderer Icon(string name, Transform over)
        {
            // The icon floats 2.5 above the object's x and z as its child, so it moves with it;
            // its SpriteRenderer goes into a script field.
            var icon = Place(name, over.position.x, 2.5f, over.position.z, over);
            icon.gameObject.AddComponent<FaceCamera>().Set("pole", pole);
            return icon.gameObject.AddComponent<SpriteRenderer>();
        }

        // The wall spans x from -0.2 to 0.2, y from 0 to 3 and z from -10 to 10; because it is not
        // a trigger, Physics.Raycast can hit it.
        Box(Place("Wall", 0, 0, 0).gameObject, false, new Vector3(0, 1.5f, 0), new Vector3(0.4f, 3, 20));
        var roomDoor = Place("RoomDoor", 0, 0, 12).gameObject;
        // The trigger covers x from -1 to 1 and z from 10 to 14, the doorway north of the wall's
        // end, so the player's controller entering it sends OnTriggerEnter to openDoorWhenNear.
        Box(roomDoor, true, new Vector3(0, 1, 0), new Vector3(2, 3, 4));
        roomDoor.AddComponent<openDoorWhenNear>().Set("animator", roomDoor.AddComponent<Animator>());

        // The body walks and is seen; the model below it, tagged Player, is what snaps onto an object.
        var body = Place("Player", 8, 0.86f, 0);
        var model = Place("PlayerModel", 8, 0, 0, body).gameObject;
        model.tag = "Player";
        var playerAnimator = model.AddComponent<Animator>();
        // The stink cloud starts inactive, so nothing on it wakes or updates until something shows
        // it.
        var stinkCloud = Place("StinkCloud", 8, 0, 0, body).gameObject;
        stinkCloud.SetActive(false);
        // Engine.Triggers checks only CharacterControllers against triggers, so the moves of this
        // body are what raise trigger messages here.
        body.gameObject.AddComponent<CharacterController>();
        var needs = body.gameObject.AddComponent<PlayerStateController>().Set("animator", playerAnimator).Set("stinkCloud", stinkCloud);
        // PlayerSpawn is given no parent, so it stays at the start point while the body moves.
        body.gameObject.AddComponent<PlayerController>().Set("startPosition", Place("PlayerSpawn", 8, 0.86f, 0))
            .Set("iconRenderer", Icon("PlayerIcon", body)).Set("playerStateController", needs).Set("animator", playerAnimator);

        var owner = Place("Owner", -8, 0, 0).gameObject;
        owner.AddComponent<NavMeshAgent>();
        var ownerAnimator = owner.AddComponent<Animator>();
        var navigation = owner.AddComponent<Navigation>().Set("animator", ownerAnimator);
        owner.AddComponent<FlatOwner>().Set("navigation", navigation).Set("animator", ownerAnimator)
            .Set("smellSprite", new Sprite("smell")).Set("actionSpriteRenderer", Icon("OwnerIcon", owner.transform));

        void Chore(string name, float x, float z, float actionTime, string animation, float spotX, float spotZ)
        {
            // Chores are given no collider here, so they raise no trigger message and no ray hits
            // them; each icon sprite is the lowercased name, such as cooking.
            var chore = Place(name, x, 0, z).gameObject.AddComponent<FlatOwnerActionTarget>();
            chore.animationToPlay = animation;
            chore.actionTime = actionTime;
            chore.icon = new Sprite(name.ToLowerInvariant());
            chore.interactionTransform = Place(name + "Spot", spotX, 0, spotZ);
        }
        Chore("Cooking", -8, -7, 8, "Cook", -8.5f, -8);
        Chore("Reading", -2, 4, 10, "Read", -1.5f, 4);
        Chore("Cleaning", -15, 0, 6, "Clean", -15, 1);

        InteractionObject Thing(string name, InteractionObjectType type, float x, float z, string animation)
        {
            var thing = Place(name, x, 0, z).gameObject;
            // The trigger meets the player's 0.5-wide controller when the centres are within 1.5
            // on x and z: for the Fridge at (3, -6), that is x from 1.5 to 4.5 and z from -7.5 to
            // -4.5. The spot lies 0.5 north, at (3, 0, -5.5).
            Box(thing, true, new Vector3(0, 1, 0), new Vector3(2, 3, 2));
            var use = thing.AddComponent<InteractionObject>();
            use.type = type;
            use.animationToPlay = animation;
            use.icon = new Sprite(name.ToLowerInvariant());
            use.interactionTransform = Place(name + "Spot", x, 0, z + 0.5f);
            return use;
        }
        // Fridge, toilet and shower line the south side of the player's room at z -6; the bed,
        // closet and radio line the north side at z 6, all of them east of the wall.
        Thing("Fridge", InteractionObjectType.NeedFulfillment_Food, 3, -6, "Eat");
        Thing("Toilet", InteractionObjectType.NeedFulfillment_Toilet, 8, -6, "Poop");
        Thing("Shower", InteractionObjectType.NeedFulfillment_Shower, 13, -6, "Shower");
        Thing("Bed", InteractionObjectType.NeedFulfillment_Sleep, 3, 6, "Sleep");
        var closet = Thing("Closet", InteractionObjectType.HidingPlace, 8, 6, "Hide").gameObject;
        closet.AddComponent<openClosetDoorWhenNear>().Set("animator1", Place("ClosetDoorLeft", 7.5f, 0, 7).gameObject.AddComponent<Animator>())
            .Set("animator2", Place("ClosetDoorRight", 8.5f, 0, 7).gameObject.AddComponent<Animator>());
        var radio = Thing("Radio", InteractionObjectType.Distraction, 13, 6, "Radio");
        radio.audioSource = radio.gameObject.AddComponent<AudioSource>();
        radio.audioSource.clip = new AudioClip("music");
        radio.animatorToPlayOnUse = radio.gameObject.AddComponent<Animator>();

        var menu = new GameObject("PauseMenu");
        var canvas = menu.AddComponent<Canvas>();
        menu.AddComponent<pauseMenu>();
        // The menu starts inactive, so its pauseMenu does not wake and Click finds nothing until
        // something shows the object.
        menu.SetActive(false);
        var manager = new GameObject("GameManager");
        manager.AddComponent<AudioSource>();
        var game = manager.AddComponent<GameManager>().Set("canvas", canvas);
        game.victorySound = new AudioClip("victory");
        game.failureSound = new AudioClip("failure");

        var meters = new GameObject("Meters").AddComponent<PlayerValueTracker>();
        // Adding a RectTransform replaces the object's plain Transform, and look prints each
        // meter's localScale.x as its width.
        meters.toiletMeter = new GameObject("ToiletMeter").AddComponent<RectTransform>();
        meters.eatMeter = new GameObject("HungerMeter").AddComponent<RectTransform>();
        meters.stinkMeter = new GameObject("SmellMeter").AddComponent<RectTransform>();
        meters.sleepMeter = new GameObject("SleepMeter").AddComponent<RectTransform>();
    }
}
