/*
 * Plays the dialogue choices of stages 10 and 11, checking that the wrong choice shows a bad end
 * and the right sequence clears the stage.
 */
using UnityEngine.UI;
using Xunit;

public class Stage10To11Tests : Play
{
    [Fact]
    public void Stage10MarryingTheKnightIsABadEndHerAttackOpensTheGate() {
        Start(10);
        Run("click OnnaKishi", "2");
        Assert.Contains("END: KEKKON", screen);
        // After the tap past the bad end, one drop on Monban answered 1 does not yet open Mon.
        Run("", "click OnnaKishi", "1", "drop onnnaKishidef Monban", "1", "click Mon");
        Assert.DoesNotContain("STAGE CLEAR", screen);
        Run("drop onnnaKishidef Monban", "2", "2", "click Mon");
        Assert.Contains("STAGE CLEAR", screen);
    }

    [Fact]
    public void Stage11FightingIsABadEndPersuadingGivesTheSword() {
        Start(11);
        Run("click Maken", "1");
        Assert.Contains("END: WAIBAN_MAKERU", screen);
        // The bad end leaves the alpha filter fully opaque.
        Assert.Equal(1f, host.screen.alphaFilter.GetComponent<Image>().color.a);
        Run("", "click Maken", "2", "1");
        Assert.DoesNotContain("STAGE CLEAR", screen);
        Run("click Maken", "2", "2");
        Assert.Contains("STAGE CLEAR", screen);
        Assert.Contains("makenDef", screen);
    }
}
