/*
 * Drives the game through the example Host and checks its rules by reading results back from the
 * stub objects, the Lua Variable table and DialogueManager. Each test begins with Host.Start or
 * SceneManager.LoadScene, which clears the scene, then issues commands with Host.Run. Host, the
 * stubs and the Lua script all keep static state, and Time.time is never reset, so tests must run
 * one at a time, as the assembly attribute requires. Expected times are therefore counted relative
 * to the start of each test.
 */
using System;
using System.Linq;
using PixelCrushers.DialogueSystem;
using UMA;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// This throws a NullReferenceException when no live object has that name.
    /// </summary>
    static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();
    /// <summary>
    /// AsInt gives 0 when the variable is nil or not a number, so an unset Corruption_level reads
    /// 0.
    /// </summary>
    static int Corruption => DialogueLua.GetVariable("Corruption_level").AsInt;
    static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void UsingAMemoryCorruptsIt()
    {
        Host.Start("Level1");
        Host.Run("enter Memory1");
        Assert.Equal("Press Space to Corrupt Memory", Get<Usable>("Memory1").overrideUseMessage);
        Host.Run("send Memory1 OnUse");
        Assert.Equal(new[] { "Corrupt" }, Get<Animator>("Jessica").triggers);
        // After the wait, corruption is Memory1's worth of 5, and happiness is 50 less
        // happiness_damage 10, giving 40.
        Host.Run("wait 1");
        Assert.Equal("5", Get<Text>("CorruptionText").text);
        Assert.Equal(5, Corruption);
        Assert.Equal(40, Get<HappinessController>("HappinessManager").happiness_level);
        Assert.Equal(Get<change_colour_on_select>("Memory1").corrupt_colour, Get<ParticleSystem>("Memory1").startColor);
    }

    [Fact]
    public void AMemoryNeedsItsCostAndCorruptsOnce()
    {
        Host.Start("Level1");
        Host.Run("enter Memory2");
        Assert.Equal("Need 3 Corruption to Corrupt Memory", Get<Usable>("Memory2").overrideUseMessage);
        // Memory2 costs 3 while corruption is 0, so this use changes nothing and sets no trigger.
        Host.Run("send Memory2 OnUse");
        Host.Run("wait 1");
        Assert.Equal(0, Corruption);
        Assert.Empty(Get<Animator>("Jessica").triggers);
        // Two uses in one go and a third after a wait still leave 5 and 40, so a memory corrupts
        // only once.
        Host.Run("send Memory1 OnUse");
        Host.Run("send Memory1 OnUse");
        Host.Run("wait 1");
        Host.Run("send Memory1 OnUse");
        Host.Run("wait 1");
        Assert.Equal(5, Corruption);
        Assert.Equal(40, Get<HappinessController>("HappinessManager").happiness_level);
    }

    [Fact]
    public void FlamesTakeTheirColours()
    {
        Host.Start("Level1");
        // Corrupt and Uncorrupt are sent directly, with no use and no cost check.
        Host.Run("send Memory1 Corrupt");
        Assert.Equal(Get<change_colour_on_select>("Memory1").corrupt_colour, Get<ParticleSystem>("Memory1").startColor);
        Host.Run("send Memory1 Uncorrupt");
        Assert.Equal(Get<change_colour_on_select>("Memory1").uncorrupt_colour, Get<ParticleSystem>("Memory1").startColor);
    }

    [Fact]
    public void TheCorruptionCounterShowsItsCountAndStopsAtZero()
    {
        Host.Start("Level1");
        Host.Run("send CorruptionManager GainCorruption 3");
        Assert.Equal("3", Get<Text>("CorruptionText").text);
        Assert.Equal(3, Corruption);
        Assert.Equal("Gained 3 Corruption", DialogueLua.GetVariable("Alert").AsString);
        // Losing 5 from 3 stops at 0, not -2.
        Host.Run("send CorruptionManager LoseCorruption 5");
        Assert.Equal("0", Get<Text>("CorruptionText").text);
        Assert.Equal(0, Corruption);
    }

    [Fact]
    public void TheHappinessMetreStopsAtItsEndsAndShowsItsBand()
    {
        Host.Start("Level1");
        var orange = new Color(1, 0.64f, 0);
        // Starting from 50: +25 gives 75 (orange), +1 gives 76 (yellow), +30 stops at 100, -75
        // gives 25 (red), and -30 stops at 0. The metre's x scale is always level / 100.
        foreach (var (message, level, colour) in new[] {
            ("IncreaseHappiness 25", 75f, orange), ("IncreaseHappiness 1", 76f, Color.yellow), ("IncreaseHappiness 30", 100f, Color.yellow),
            ("DecreaseHappiness 75", 25f, Color.red), ("DecreaseHappiness 30", 0f, Color.red) })
        {
            Host.Run("send HappinessManager " + message);
            Assert.Equal(level, Get<HappinessController>("HappinessManager").happiness_level);
            Assert.Equal(level / 100, GameObject.Find("HappinessMetre").transform.localScale.x);
            Assert.Equal(colour, Get<Image>("HappinessMetre").color);
        }
    }

    [Fact]
    public void DecayAndRestorationChangeHappinessEachSecond()
    {
        Host.Start("Level1");
        // GameObject.SendMessage plays no frame, unlike Host.Run. Over the following 3 seconds
        // restoration takes 50 to 53, and below two decays together take 50 to 44.
        GameObject.Find("HappinessManager").SendMessage("InvokeRestoration", 0f);
        Host.Run("wait 3");
        Assert.Equal(53, Get<HappinessController>("HappinessManager").happiness_level);
        // Starting again clears the scene, and with it the restoration invoked above.
        Host.Start("Level1");
        GameObject.Find("HappinessManager").SendMessage("InvokeDecay", 0f);
        GameObject.Find("HappinessManager").SendMessage("InvokeDecay", 0f);
        Host.Run("wait 3");
        Assert.Equal(44, Get<HappinessController>("HappinessManager").happiness_level);
    }

    [Fact]
    public void ABarrierNeedsItsCostThenIsDispelled()
    {
        Host.Start("Level1");
        Host.Run("enter Barrier");
        Assert.Equal("Need 4 Corruption to Dispell Mental Fortification", Get<Usable>("Barrier").overrideUseMessage);
        Host.Run("send Barrier OnUse");
        // With 0 corruption against a cost of 4, the barrier stays and no trigger is set.
        Host.Run("wait 2");
        Assert.NotNull(GameObject.Find("Barrier"));
        Assert.Empty(Get<Animator>("Jessica").triggers);
        // With 9 corruption, two uses give one Dispell trigger and leave 9 - 4 = 5.
        Host.Run("send CorruptionManager GainCorruption 9");
        Host.Run("send Barrier OnUse");
        Host.Run("send Barrier OnUse");
        Assert.Equal(new[] { "Dispell" }, Get<Animator>("Jessica").triggers);
        Assert.Equal("The barrier gives way", DialogueLua.GetVariable("Alert").AsString);
        Assert.Equal("5", Get<Text>("CorruptionText").text);
        // At 1.25 seconds the barrier still stands and restoration has added 1. By 1.5 seconds it
        // is gone.
        Host.Run("wait 1.25");
        Assert.NotNull(GameObject.Find("Barrier"));
        Assert.Equal(51, Get<HappinessController>("HappinessManager").happiness_level);
        Host.Run("wait 0.25");
        Assert.Null(GameObject.Find("Barrier"));
    }

    [Fact]
    public void UsingTheExitEndsTheLevel()
    {
        Host.Start("Level1");
        Host.Run("send Exit OnUse");
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void TheMenuLoadsLevelsByNameAndNumber()
    {
        Host.Start("Menu");
        // Number 2 is Level1 in the build order that Host.Start sets.
        Host.Run("send Menu LoadLevelByNumber 2");
        Assert.Equal("Level1", Scene);
        Assert.NotNull(GameObject.Find("Player"));
        Host.Start("Menu");
        Host.Run("send Menu LoadLevelByName Splash");
        Assert.Equal("Splash", Scene);
    }

    [Fact]
    public void TheSplashScreenMovesOnAfterItsDuration()
    {
        Host.Start("Splash");
        // With Start's frame, 12 frames (3 seconds) have played and the scene is still Splash. The
        // 13th frame moves it to Menu.
        Host.Run("wait 2.75");
        Assert.Equal("Splash", Scene);
        Host.Run("wait 0.25");
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void EnteringTheDoorStartsItsAnimation()
    {
        Host.Start("Level1");
        Host.Run("enter Door");
        Assert.Equal(new[] { "Enter" }, Get<Animator>("Door").triggers);
    }

    [Fact]
    public void TheMeasuredWalkStartsTheTreatment()
    {
        Host.Start("Level1");
        // DialogueManager is static and not reset by Host.Start, so a conversation from an earlier
        // test is cleared here.
        DialogueManager.lastConversationStarted = null;
        Host.Run("axis Horizontal 1");
        Host.Run("axis Vertical 1");
        Host.Run("lua StartMeasuring()");
        // With both axes at 1, 0.75 seconds of walking measures 8. At 1 second the target of 10 is
        // reached and "Treatment Begin" starts, and it does not start again a second later.
        Host.Run("wait 0.75");
        Assert.Equal(8, Get<MeasureWalking>("Treatment").walk_distance);
        Assert.Null(DialogueManager.lastConversationStarted);
        Host.Run("wait 0.25");
        Assert.Equal("Treatment Begin", DialogueManager.lastConversationStarted);
        DialogueManager.lastConversationStarted = null;
        Host.Run("wait 1");
        Assert.Null(DialogueManager.lastConversationStarted);
        Host.Run("lua StartNextLevel()");
        // StartNextLevel reaches Menu only after 4.75 seconds.
        Host.Run("wait 4.5");
        Assert.Equal("Level1", Scene);
        Host.Run("wait 0.25");
        Assert.Equal("Menu", Scene);
        // Once Level1 is gone, calling StartMeasuring from Lua is expected to throw.
        Assert.ThrowsAny<Exception>(() => Lua.Run("StartMeasuring()"));
    }

    [Fact]
    public void DialogueDisablesTheChosenCollider()
    {
        Host.Start("Level1");
        Host.Run("lua DisableCollider()");
        Assert.Equal(new[] { true, false }, GameObject.Find("Treatment").transform.GetComponents<Collider>().Select(c => c.enabled));
    }

    [Fact]
    public void TheAvatarIsBuiltUnderThePlayer()
    {
        Host.Start("Level1");
        var maker = Get<UMA_maker_1>("Player");
        var avatar = GameObject.Find("Jessica");
        // The avatar is its own object, Jessica, tagged UMA_player and placed under the Player at
        // local origin.
        Assert.Equal("UMA_player", avatar.tag);
        Assert.Same(maker.transform, avatar.transform.parent);
        Assert.Equal(Vector3.zero, avatar.transform.localPosition);
        var slots = avatar.GetComponent<UMAData>().umaRecipe.slotDataList;
        Assert.Equal("FemaleEyes:EyeOverlay FemaleInnerMouth:InnerMouth FemaleHead_ElvenEars:FemaleHead01 FemaleFace:FemaleHead01 " +
            "FemaleHands:FemaleBody01 FemaleTorso:FemaleShirt02 FemaleLegs:FemaleJeans01 FemaleFeet:FemaleJeans01 FemaleLongHair01:",
            string.Join(" ", slots.Take(9).Select(s => s.slotName + ":" + string.Concat(s.GetOverlayList().Select(o => o.overlayName)))));
        // Head and face share one overlay list, and legs and feet share another.
        Assert.Same(slots[2].GetOverlayList(), slots[3].GetOverlayList());
        Assert.Same(slots[6].GetOverlayList(), slots[7].GetOverlayList());
        Assert.Equal(new[] { Color.white, Color.white, Color.white, Color.red, Color.blue }, new[] { 0, 2, 4, 5, 6 }.Select(i => slots[i].GetOverlayList()[0].color));
        var animator = avatar.GetComponent<Animator>();
        Assert.Same(maker.animController, animator.runtimeAnimatorController);
        Assert.False(animator.applyRootMotion);
        var renderer = avatar.transform.GetComponentInChildren<SkinnedMeshRenderer>();
        Assert.Same(maker.uma_shader, renderer.material.shader);
        // After root motion and the shader are undone, Regenerate puts both back, so they are
        // reapplied on each rebuild and not only the first.
        animator.applyRootMotion = true;
        renderer.material.shader = null;
        Host.Run("send Player Regenerate");
        Assert.False(animator.applyRootMotion);
        Assert.Same(maker.uma_shader, renderer.material.shader);
    }

    [Fact]
    public void TheDepressionAvatarIsBlackAndScaled()
    {
        // LoadScene is used without Host.Start, so no frame has run yet. The character and scale
        // set below are in place before the first frame's Start builds the avatar.
        SceneManager.LoadScene("Level1");
        var maker = Get<UMA_maker_1>("Player");
        maker.character = UMA_maker_1.CHARACTER.DEPRESSION;
        maker.character_scale = 2;
        Engine.PlayFrame(Host.FrameLength);
        var slots = GameObject.Find("Jessica").GetComponent<UMAData>().umaRecipe.slotDataList;
        Assert.All(new[] { 2, 4, 5, 6 }, i => Assert.Equal(Color.black, slots[i].GetOverlayList()[0].color));
        Assert.Equal(new Vector3(2, 2, 2), maker.transform.localScale);
    }
}
