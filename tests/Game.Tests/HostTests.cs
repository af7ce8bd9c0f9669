/*
 * Drives a Host through Play's Do and Run to check that a stage command starts the stage it names,
 * that malformed or out-of-place commands get an error line and leave the screen text unchanged,
 * and that a thing tapped once stays gone until its stage restarts.
 */
using Xunit;

public class HostTests : Play
{
    [Fact]
    public void StartsAtTheStageGivenAndAnswersBadCommandsWithoutChangingAnything() {
        Assert.Contains("click Take, drop ITEM Hime", Do("stage 5"));
        Assert.IsType<Stage5>(host.stage);
        // Taking an item first puts something in the inventory, so the screen comparison below
        // would also catch a rejected drop that consumed it.
        Run("click Take");
        var before = host.Screen();
        Assert.Equal("unknown command: jump", Do("jump"));
        Assert.Equal("no stage 13", Do("stage 13"));
        Assert.Equal("unknown name: Nobody", Do("click Nobody"));
        Assert.Equal("unknown name: Nobody", Do("drop TakeDef Nobody"));
        Assert.Equal("no item Coin", Do("drop Coin Hime"));
        // A bare number picks a dialogue option, and none is on screen here.
        Assert.Equal("no option 1", Do("1"));
        Assert.Equal(before, host.Screen());
    }

    [Fact]
    public void TheStageTakesNoClicksWhileAMessageIsUp() {
        Do("stage 5");
        Do("click Hime");
        Assert.Equal("tap or choose first", Do("click Take"));
        // Tapping the message away shows the refused click was dropped, not queued.
        Run("");
        Assert.DoesNotContain("TakeDef", host.Screen());
    }

    [Fact]
    public void AHiddenThingTakesNoTapUntilTheStageRestarts() {
        Start(5);
        Run("click Take");
        Assert.Equal("no Take here", Do("click Take"));
        Assert.EndsWith("items: TakeDef", host.Screen());
        // Restarting resets the inventory, so taking Take again ends with a single TakeDef, as
        // before.
        Run("stage 5", "click Take");
        Assert.EndsWith("items: TakeDef", screen);
    }
}
