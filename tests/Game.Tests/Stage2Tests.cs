/*
 * Plays stage 2: the pudding route to the detective, the police bad end, the poison slime, and the
 * antidote used on the girl.
 */
using UnityEngine;
using Xunit;

public class Stage2Tests : Play
{
    [Fact]
    public void ThePuddingShownToTheDetectiveClearsTheStage() {
        Start(2);
        // The clue clicks and option 2 with the detective come before the pudding drop that clears
        // the stage.
        Run("click Gomibako", "click Tegami", "click netyan", "click haha", "click tantei", "2", "drop Purin tanteikami");
        Assert.Contains("STAGE CLEAR", screen);
    }

    [Fact]
    public void CallingThePoliceIsABadEnd() {
        Start(2);
        Run("click tantei", "1");
        Assert.Contains("END: SWORD_TATE", screen);
    }

    [Fact]
    public void ThePoisonSlimeKillsWhenTouchedAndIsSlainWhenPainted() {
        Start(2);
        var slime = host.stage.transform.GetChild(0).Find("PoisonSlime").gameObject;
        Run("click PoisonSlime");
        Assert.Contains("END: SLIME_POISON", screen);
        // Painting alone leaves the slime in the scene. Only the click after it removes the slime,
        // and paintDef is still among the items.
        Run("", "click Paint", "drop paintDef PaintAtPoisonSlime PoisonSlime");
        Assert.True(slime.activeSelf);
        Run("click PoisonSlime");
        Assert.False(slime.activeSelf);
        Assert.Contains("paintDef", screen);
    }

    [Fact]
    public void TheAntidoteHealsTheGirlAndIsUsedUp() {
        Start(2);
        var stage = host.stage.GetComponent<Stage2>();
        Run("click Gedoku", "click Tegami", "drop Tegami AtGirl");
        // The letter dropped on the girl shows her poisoned sprite. The antidote then restores the
        // normal sprite and leaves only the letter in the inventory.
        Assert.Equal(stage.poisoneGirlSprite, stage.girl.sprite);
        Run("drop gedokuDef AtGirl");
        Assert.Equal(stage.normalGirlSprite, stage.girl.sprite);
        Assert.EndsWith("items: Tegami", screen);
    }
}
