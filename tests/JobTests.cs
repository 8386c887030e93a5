/*
 * Drives the game through typed command lines run by Play.Run, such as "d 1" (hold a key for
 * seconds) or "wait 0.02", and checks positions, needs, states and scene names. Each test's
 * constructor resets static engine and game values, registers the commands, loads Boot and waits
 * until play starts. Needs is the PlayerStateController, Body its transform, and Model the object
 * tagged Player, which is checked against Body. Until steps in short waits and measures how long a
 * condition took to hold.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in keeps static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game as play does and drives it with typed lines.</summary>
public class JobTests
{
    /// <summary>
    /// Position the tests move the body back to; the 0.86 height is the same offset later checked
    /// between Body and Model.
    /// </summary>
    static readonly Vector3 Spawn = new Vector3(8, 0.86f, 0);

    /// <summary>
    /// Each reset undoes what a test can leave behind: the pause test leaves timeScale at 0, the
    /// exit test sets quit, and game overs set a screen number, with -1 meaning no loss screen.
    /// </summary>
    public JobTests()
    {
        Engine.quit = false;
        Time.timeScale = 1;
        GameManager.gameOverScreen = -1;
        Play.Register();
        Engine.Load("Boot");
        // The short wait moves the game from Boot into Pathfinding, which the first test expects
        // at once.
        Type("wait 0.04");
    }

    static void Type(params string[] lines)
    {
        // Lines run in order, so later lines start where earlier ones left the player.
        foreach (var line in lines) Play.Run(line);
    }

    /// <summary>Runs frames until done holds, and returns the seconds it took.</summary>
    static float Until(System.Func<bool> done, float limit)
    {
        float seconds = 0;
        // The condition is checked before each step, so a condition that already holds returns 0;
        // each step types one wait and adds Engine.FrameTime to the count.
        for (; !done() && seconds < limit; seconds += Engine.FrameTime) Type("wait 0.02");
        // Reaching the limit without the condition fails the test with the limit in the message.
        Assert.True(done(), $"not within {limit} s");
        return seconds;
    }

    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
    /// <summary>
    /// First throws if no object has that name, so a renamed scene object fails loudly.
    /// </summary>
    static Transform Named(string name) => Object.FindObjectsOfType<Transform>().First(t => t.gameObject.name == name);
    static PlayerStateController Needs => Find<PlayerStateController>();
    static Transform Body => Needs.transform;
    static Transform Model => GameObject.FindGameObjectWithTag("Player").transform;
    static FlatOwner Owner => Find<FlatOwner>();
    /// <summary>
    /// Horizontal distance with heights ignored, e.g. (0,5,0) to (3,0,4) gives 5.
    /// </summary>
    static float Flat(Vector3 a, Vector3 b) => Vector3.Distance(new Vector3(a.x, 0, a.z), new Vector3(b.x, 0, b.z));

    [Fact]
    public void Scenes_lead_from_the_start_through_game_over_back_into_a_new_game()
    {
        Assert.Equal("Pathfinding", Engine.sceneName);
        // Hunger ends the game within about 101 s and the scene changes about 5 s later.
        Type("wait 101", "wait 5");
        Assert.Equal("GameOver", Engine.sceneName);
        // One frame with x held, typed directly instead of as a line.
        Engine.Frame(new[] { "x" });
        Assert.Equal("restart", Engine.sceneName);
        Type("wait 0.04");
        Assert.Equal("Pathfinding", Engine.sceneName);
        Assert.True(GameManager.gameIsRunning);
        // Hunger under 1 shows the needs started over in the new game.
        Assert.True(Needs.hunger < 1);
    }

    [Fact]
    public void Held_keys_move_the_player_at_its_speed_and_turn_it_toward_the_way()
    {
        // Holding d for 1 s takes x from 8 to 12, a speed of 4 units per second.
        Type("d 1");
        Assert.Equal(12, Body.position.x, 1);
        Assert.True(Vector3.Angle(Model.forward, new Vector3(1, 0, 0)) < 1);
        // One frame of up moves z by 0.08, which at speed 4 is one 0.02 s frame.
        Engine.Frame(new[] { "up" });
        Assert.Equal(0.08f, Body.position.z, 3);
        Assert.Equal(2f, Needs.animator.values["speed"]);
        // A frame with no keys drops the speed parameter from 2 to 0.
        Type("wait 0.02");
        Assert.Equal(0f, Needs.animator.values["speed"]);
    }

    [Fact]
    public void Holding_space_uses_an_object_and_letting_go_brings_the_player_back()
    {
        var icon = Find<PlayerController>().iconRenderer;
        // Walking down for 1.5 s reaches the toilet, whose icon is shown.
        Type("s 1.5");
        Assert.Equal("toilet", icon.sprite.name);
        Type("space 1");
        Assert.Equal(PlayerState.Pooping, Needs.currentState);
        // While in use the model sits on ToiletSpot, apart from the body.
        Assert.Equal(Named("ToiletSpot").position, Model.position);
        Assert.Equal("Poop", Needs.animator.lastTrigger);
        // After release the player stays Incapitated for about 0.4 to 0.6 s before control
        // returns.
        Type("wait 0.4");
        Assert.Equal(PlayerState.Incapitated, Needs.currentState);
        Type("wait 0.2");
        Assert.Equal(PlayerState.Normal, Needs.currentState);
        // Back in Normal the model sits 0.86 below the body again.
        Assert.Equal(Body.position - new Vector3(0, 0.86f, 0), Model.position);
        Type("w 1.5");
        Assert.Null(icon.sprite);
    }

    [Fact]
    public void Needs_rise_at_their_rates_and_the_shower_washes_the_smell_thirty_times_as_fast()
    {
        var cloud = Needs.stinkCloud;
        // After 10 s the values give rates per second of 1 for hunger, 0.5 for smell and 0.75 each
        // for toilet and sleep.
        Type("wait 10");
        Assert.Equal(10, Needs.hunger, 1);
        Assert.Equal(5, Needs.smell, 1);
        Assert.Equal(7.5, Needs.toilet, 1);
        Assert.Equal(7.5, Needs.sleep, 1);
        Assert.False(cloud.activeSelf);
        Type("wait 60");
        Assert.True(cloud.activeSelf);
        // At 70 s smell is about 35, so the expected cloud scale is (35 - 33) / 22 * 8, about
        // 0.73, with 0.2 of slack below.
        Assert.InRange(cloud.transform.localScale.x, (Needs.smell - 33) / 22 * 8 - 0.2f, (Needs.smell - 33) / 22 * 8);
        Type("s 1.5", "d 1.25");
        float before = Needs.smell;
        Type("space 2.5");
        // Holding space in the shower for 2.5 s must lower smell by about 30.
        Assert.InRange(Needs.smell - before, -31, -29);
    }

    [Fact]
    public void Meters_are_as_wide_as_the_needs()
    {
        var meters = Find<PlayerValueTracker>();
        Assert.Equal(0.01f, meters.eatMeter.localScale.x, 4);
        Type("wait 10");
        // Each meter's x scale is its need divided by 100, e.g. hunger 10 gives 0.1.
        Assert.Equal(Needs.hunger / 100, meters.eatMeter.localScale.x, 4);
        Assert.Equal(Needs.smell / 100, meters.stinkMeter.localScale.x, 4);
        Assert.Equal(Needs.toilet / 100, meters.toiletMeter.localScale.x, 4);
        Assert.Equal(Needs.sleep / 100, meters.sleepMeter.localScale.x, 4);
    }

    [Fact]
    public void Starving_ends_the_game_with_screen_1()
    {
        // At 1 hunger per second, starving takes about 100 s.
        Until(() => !GameManager.gameIsRunning, 101);
        Assert.Equal(1, GameManager.gameOverScreen);
        Assert.Equal("failure", GameManager.instance.GetComponent<AudioSource>().playing.name);
        // The scene holds for at least 4.9 s after the loss and changes by 5.1 s.
        Type("wait 4.9");
        Assert.Equal("Pathfinding", Engine.sceneName);
        Type("wait 0.2");
        Assert.Equal("GameOver", Engine.sceneName);
    }

    [Fact]
    public void The_owner_pauses_then_does_a_chore_on_its_spot_and_picks_another()
    {
        var start = Owner.transform.position;
        // The owner stands still for its first 0.9 s and has set off by 1.1 s.
        Type("wait 0.9");
        Assert.Equal(start, Owner.transform.position);
        Type("wait 0.2");
        Assert.Equal(FlatOwnerActionType.MovingToRandomAction, Owner.currentActionPriority);
        for (int i = 0; i < 5; i++)
        {
            Until(() => Owner.currentActionPriority == FlatOwnerActionType.Acting, 10);
            // Single identifies the chore by the icon shown and fails if none or several match.
            var chore = Object.FindObjectsOfType<FlatOwnerActionTarget>().Single(c => c.icon == Owner.actionSpriteRenderer.sprite);
            Assert.Equal(chore.interactionTransform.position, Owner.transform.position);
            Assert.Equal(chore.animationToPlay, Owner.animator.lastTrigger);
            float acting = Until(() => Owner.currentActionPriority != FlatOwnerActionType.Acting, 12);
            // Time spent acting must be within 1.6 s of the chore's actionTime.
            Assert.InRange(acting, chore.actionTime - 1.6f, chore.actionTime + 1.6f);
            Assert.Equal(chore.transform.position, Owner.transform.position);
            // The next chore picked shows a different icon.
            Assert.NotEqual(chore.icon, Owner.actionSpriteRenderer.sprite);
        }
    }

    [Fact]
    public void A_player_in_the_owners_sight_ends_the_game_with_screen_0()
    {
        // One frame in view of the owner is enough to end the game.
        Body.position = Owner.transform.position + new Vector3(3, 0.86f, 5);
        Type("wait 0.02");
        Assert.False(GameManager.gameIsRunning);
        Assert.Equal(0, GameManager.gameOverScreen);
        Type("wait 5");
        Assert.Equal("GameOver", Engine.sceneName);
    }

    [Fact]
    public void A_smelly_player_near_the_owner_draws_it_to_where_the_player_was()
    {
        Type("wait 1.1");
        Needs.smell = 100;
        // Two units behind the owner, so smell and not sight makes it react.
        Body.position = Owner.transform.position - Owner.transform.forward * 2 + new Vector3(0, 0.86f, 0);
        var where = Body.position;
        Type("wait 0.02");
        Assert.Equal("smell", Owner.actionSpriteRenderer.sprite.name);
        // The owner still goes to the recorded spot after the player has left it.
        Body.position = Spawn;
        Type("wait 1.1");
        Assert.Equal(FlatOwnerActionType.FollowingStinkyPlayer, Owner.currentActionPriority);
        // It must reach the spot and start acting within 3 s.
        Assert.True(Until(() => Owner.currentActionPriority == FlatOwnerActionType.Acting, 4) <= 3);
        Assert.Equal(0, Flat(where, Owner.transform.position), 2);
    }

    [Fact]
    public void The_radio_sends_the_owner_to_the_noise_and_frees_the_player()
    {
        // Walks to the radio and holds space to switch it on.
        Type("w 1.5", "d 1.25", "space 1.5");
        var radio = Named("Radio");
        Assert.Equal("music", radio.GetComponent<AudioSource>().playing.name);
        Assert.Equal("Play", radio.GetComponent<Animator>().lastTrigger);
        Assert.Equal(PlayerState.Normal, Needs.currentState);
        Assert.Equal("radio", Owner.actionSpriteRenderer.sprite.name);
        var noise = Body.position;
        // Moving the body far away shows the owner heads for the noise, not the player.
        Body.position = new Vector3(30, 0.86f, -30);
        Until(() => Owner.currentActionPriority == FlatOwnerActionType.Acting, 12);
        Assert.Equal(0, Flat(noise, Owner.transform.position), 2);
        Assert.Equal("Radio", Owner.animator.lastTrigger);
    }

    [Fact]
    public void Lasting_600_seconds_kills_the_owner_and_wins()
    {
        // The round walks between stations and holds space at each, cycling so that no need
        // reaches its limit before 600 s.
        var round = new[] { "s 1.5", "space 6", "wait 0.6", "a 1.25", "space 8", "wait 0.6", "d 2.5", "space 3", "wait 0.6",
            "w 3", "a 2.5", "space 8", "wait 1.1", "d 1.25", "s 1.5" };
        // Stops as soon as the game ends or after 400 lines.
        for (int i = 0; GameManager.gameIsRunning && i < 400; i++) Type(round[i % round.Length]);
        Assert.True(GameManager.instance.timeSinceGameStart >= 600);
        // -1 shows the game ended without any loss screen.
        Assert.Equal(-1, GameManager.gameOverScreen);
        Assert.Equal("Death", Owner.animator.lastTrigger);
        Assert.Equal("victory", GameManager.instance.GetComponent<AudioSource>().playing.name);
        Until(() => Engine.sceneName == "WinningScene", 6.1f);
        Type("x", "wait 0.04");
        Assert.Equal("Pathfinding", Engine.sceneName);
    }

    [Fact]
    public void Escape_pauses_the_game_and_the_menu_restarts_or_quits_it()
    {
        // Escape pauses: timeScale is 0 and needs, owner and clock stay put over 3 s of waiting.
        Type("wait 1", "escape");
        Assert.NotNull(Find<pauseMenu>());
        Assert.Equal(0, Time.timeScale);
        var hunger = Needs.hunger;
        var owner = Owner.transform.position;
        var clock = GameManager.instance.timeSinceGameStart;
        Type("wait 3");
        Assert.Equal(hunger, Needs.hunger);
        Assert.Equal(owner, Owner.transform.position);
        Assert.Equal(clock, GameManager.instance.timeSinceGameStart);
        Type("escape", "wait 1");
        Assert.Null(Find<pauseMenu>());
        Assert.True(Needs.hunger > hunger);
        // Restart reloads the scene and must set timeScale back to 1.
        Type("escape", "click restart", "wait 0.04");
        Assert.Equal("Pathfinding", Engine.sceneName);
        Assert.Equal(1, Time.timeScale);
        Type("wait 1");
        // Hunger above 0.9 after 1 s confirms time runs again after the restart.
        Assert.True(Needs.hunger > 0.9f);
        Type("escape", "click exitGame");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void Doors_open_while_the_player_is_near()
    {
        Type("w 1.5");
        // Both closet doors report _isNear while the player stands between them.
        Assert.Equal(true, Named("ClosetDoorLeft").GetComponent<Animator>().values["_isNear"]);
        Assert.Equal(true, Named("ClosetDoorRight").GetComponent<Animator>().values["_isNear"]);
        Type("w 2");
        Assert.Equal(false, Named("ClosetDoorLeft").GetComponent<Animator>().values["_isNear"]);
        Type("a 2");
        Assert.Equal(true, Named("RoomDoor").GetComponent<Animator>().values["_isNear"]);
        Type("a 1");
        Assert.Equal(false, Named("RoomDoor").GetComponent<Animator>().values["_isNear"]);
    }

    [Fact]
    public void Icons_face_the_camera()
    {
        Type("d 1");
        var pole = Named("Camera").position;
        foreach (var icon in Object.FindObjectsOfType<FaceCamera>())
            Assert.True(Vector3.Angle(icon.transform.forward, pole - icon.transform.position) < 1, icon.gameObject.name);
    }

    [Fact]
    public void Hiding_and_walls_keep_the_player_out_of_sight()
    {
        // At this spot the game keeps running, so the owner does not see the player there.
        Body.position = new Vector3(1, 0.86f, 9);
        Type("wait 0.1");
        Assert.True(GameManager.gameIsRunning);
        Body.position = Spawn;
        Type("w 1.5");
        // 40 frames of space, about 0.8 s, are needed to reach Hiding.
        for (int i = 0; i < 40; i++) Engine.Frame(new[] { "space" });
        Assert.Equal(PlayerState.Hiding, Needs.currentState);
        // Owner at z 2 facing +z looks straight at the player, who is near z 6 after walking up
        // from Spawn, yet hiding keeps the game running.
        Owner.transform.position = new Vector3(8, 0, 2);
        Owner.transform.rotation = Quaternion.identity;
        Engine.Frame(new[] { "space" });
        Assert.True(GameManager.gameIsRunning);
    }

    [Fact]
    public void Needs_stay_within_0_and_100_and_a_full_toilet_is_an_accident()
    {
        Type("s 1.5", "a 1.25", "space 2");
        // Eating clamps hunger at 0 rather than going negative.
        Assert.Equal(0, Needs.hunger);
        // Crossing 100 toilet makes smell jump to 100 and empties toilet.
        Needs.toilet = 99.99f;
        Type("wait 0.04");
        Assert.Equal(100, Needs.smell);
        Assert.True(Needs.toilet < 1);
        Type("wait 1");
        // Smell stays capped at 100 while it keeps rising.
        Assert.Equal(100, Needs.smell);
    }

    [Fact]
    public void Collapsing_from_sleep_ends_the_game_with_screen_2()
    {
        // Sleep crossing 100 ends the game with screen 2.
        Needs.sleep = 99.99f;
        Type("wait 0.04");
        Assert.Equal(2, GameManager.gameOverScreen);
    }

    [Fact]
    public void Letting_go_while_getting_in_waits_until_the_state_is_reached()
    {
        // A bare space is a single press, released at once while getting in.
        Type("s 1.5", "a 1.25", "space");
        Assert.Equal(PlayerState.Incapitated, Needs.currentState);
        Type("wait 0.8");
        Assert.Equal(PlayerState.Incapitated, Needs.currentState);
        // Return starts only once the state is reached, about 0.8 s in, and Normal follows by 1.1
        // s.
        Assert.Equal("ReturnToNormal", Needs.animator.lastTrigger);
        Type("wait 0.3");
        Assert.Equal(PlayerState.Normal, Needs.currentState);
    }
}
