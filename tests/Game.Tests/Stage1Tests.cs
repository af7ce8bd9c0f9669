/*
 * Plays stage 1. Questioning through the stain unlocks the suspects, the right suspect clears the
 * stage, and the wrong ones or the Maou slime give bad ends that are recorded in PlayerPrefs.
 */
using UnityEngine;
using Xunit;

public class Stage1Tests : Play
{
    [Fact]
    public void TheStainShownAndTheBlackManAccusedClearsTheStage() {
        Start(1);
        Run("click Shimi", "drop coinDef Shimi");
        // The view 1 output shows the line that appears once the stain is shown.
        Assert.Contains("这些家伙是嫌疑人么", Do("view 1"));
        Run("", "click hannin", "drop coinDef hannin");
        Assert.Contains("STAGE CLEAR", screen);
        Assert.Equal(1, App.clearedStageNumber);
    }

    [Fact]
    public void TheSquidOrThePantsManAccusedIsABadEnd() {
        Start(1);
        Run("click Shimi", "drop coinDef Shimi", "click ika", "drop coinDef ika");
        Assert.Contains("END: SLIME_TUYOI", screen);
        Run("", "click Shimi", "drop coinDef Shimi", "click panthu", "drop coinDef panthu");
        Assert.Contains("END: SLIME_POISON", screen);
    }

    [Fact]
    public void TheSuspectsCanBeAccusedOnlyOnceQuestioned() {
        Start(1);
        // Accusing hannin without first clicking it changes nothing: there is no clear and
        // clearedStageNumber stays 0.
        Run("click Shimi", "drop coinDef Shimi", "drop coinDef hannin");
        Assert.DoesNotContain("STAGE CLEAR", screen);
        Assert.Equal(0, App.clearedStageNumber);
    }

    [Fact]
    public void ACoinBuysTheSwordAndTheMaouSlimeIsABadEnd() {
        Start(1);
        var stage = host.stage.GetComponent<Stage1>();
        Run("click Slime");
        // A tap hides the slime.
        Assert.False(stage.transform.GetChild(0).Find("Slime").gameObject.activeSelf);
        Run("click Coin", "drop coinDef AtMarchant");
        // The coin is spent, so the inventory empties, and the sword appears fully opaque.
        Assert.True(stage.sword.gameObject.activeSelf);
        Assert.Equal(1f, stage.sword.color.a);
        Assert.EndsWith("items: ", screen);
        Run("click MaouSlime");
        Assert.Contains("END: SLIME_TUYOI", screen);
        // Each end seen is stored under "End" plus its name, with the value 1.
        Assert.Equal(1, PlayerPrefs.GetInt("EndSLIME_TUYOI"));
    }
}
