/*
 * Plays stages 7 through 9, checking the conditions each clear needs and the state a bad end
 * resets.
 */
using UnityEngine;
using Xunit;

public class Stage7To9Tests : Play
{
    [Fact]
    public void Stage7TheRevivedMonsterTestifiesAgainstTheHero() {
        Start(7);
        var stage = host.stage.GetComponent<Stage7>();
        // The bone alone does not revive the monster. After the money bundle is given, the same
        // drop brings it back.
        Run("click tubo", "click Hone", "drop HoneDef sister");
        Assert.False(stage.Monster.activeSelf);
        Run("drop satutabaDef sister", "drop HoneDef sister");
        Assert.True(stage.Monster.activeSelf);
        Run("click Monster", "2");
        // Option 2 opens a question menu whose first line asks who defeated it.
        Assert.Contains("1. 打倒你的是谁？", screen);
        Run("3", "1", "drop MonsterDef yuusha");
        Assert.Contains("shown: EndPanel", screen);
        Assert.Contains("shown: ReviewPanel", screen);
        // Once the end panel and review panel are up, clicks on the stage get the covered answer.
        Assert.Equal("the screen is covered", Do("click Higaisha"));
    }

    [Fact]
    public void Stage8TheCleanedSwordInTheLakeClearsOnlyOnTheLastOption() {
        Start(8);
        // Answering 3 at the lake neither clears the stage nor returns the sword, so the inventory
        // is empty. After a restart, option 4 clears it.
        Run("click Ken", "click Maid", "2", "drop kitanaiKenDef Maid", "drop kireinaKenDef Mizuumi", "3");
        Assert.DoesNotContain("STAGE CLEAR", screen);
        Assert.EndsWith("items: ", screen);
        Run("stage 8", "click Ken", "click Maid", "2", "drop kitanaiKenDef Maid", "drop kireinaKenDef Mizuumi", "4");
        Assert.Contains("STAGE CLEAR", screen);
    }

    [Fact]
    public void Stage8TheMaidCleansTheSwordOnlyOnceThanked() {
        Start(8);
        // Answering 1 instead of 2 means the dirty sword is taken and nothing comes back.
        Run("click Ken", "click Maid", "1", "drop kitanaiKenDef Maid");
        Assert.EndsWith("items: ", screen);
    }

    [Fact]
    public void Stage9TheChiefUnmaskedWithTheSwordGivenClearsTheStage() {
        Start(9);
        // The sword must go to Takeru before the chief is unmasked.
        Run("click Ken", "drop kenDef Takeru", "click Nondakure", "drop sinjitsunoKagamiDef Sontyou");
        Assert.Contains("STAGE CLEAR", screen);
    }

    [Fact]
    public void Stage9TheChiefUnmaskedWithoutTheSwordOrSayingYesIsABadEnd() {
        Start(9);
        var stage = host.stage.GetComponent<Stage9>();
        // Records the orochi's height so the reset after the bad end can be checked against it.
        var orochiY = stage.orochi.anchoredPosition.y;
        Run("click Nondakure", "drop sinjitsunoKagamiDef Sontyou");
        Assert.Contains("END: HITOJICHI", screen);
        Run("");
        // After the tap, the orochi event is hidden and the orochi is back at its starting height.
        Assert.False(stage.orochiEvent.activeSelf);
        Assert.Equal(orochiY, stage.orochi.anchoredPosition.y);
        Run("click Takeru", "1");
        Assert.Contains("END: TAKERU_YES", screen);
    }
}
