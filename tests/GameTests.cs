using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

    [Fact]
    public void UsingAMemoryCorruptsIt()
    {
        Host.Start("Level1");
        Host.Run("enter Memory1");
        Assert.Equal("Press Space to Corrupt Memory", Get<Usable>("Memory1").overrideUseMessage);
        Host.Run("send Memory1 OnUse");
        Assert.Equal(new[] { "Corrupt" }, Get<Animator>("Jessica").triggers);
        Host.Run("wait 1");
        Assert.Equal("5", Get<Text>("CorruptionText").text);
        Assert.Equal(5, DialogueLua.GetVariable("Corruption_level").AsInt);
        Assert.Equal(40, Get<HappinessController>("HappinessManager").happiness_level);
        Assert.Equal(Get<change_colour_on_select>("Memory1").corrupt_colour, Get<ParticleSystem>("Memory1").startColor);
    }
}
