/*
 * Plays the last stage. The ten swords go to Maou in order, and the final choice depends on which
 * ends SaveEnd has marked as seen before the stage starts.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class Stage12Tests : Play
{
    /// <summary>
    /// One command per sword, from "drop LastKen1 Maou" up to "drop LastKen10 Maou", in that order.
    /// </summary>
    static readonly string[] swords = Enumerable.Range(1, 10).Select(i => "drop LastKen" + i + " Maou").ToArray();

    /// <summary>
    /// Calls SaveEnd with true for every end type except the one given, which gets false.
    /// </summary>
    void SeeEveryEndBut(Ends.EndType unseen) {
        foreach (Ends.EndType endType in Enum.GetValues(typeof(Ends.EndType))) {
            App.instance.SaveEnd(endType, endType != unseen);
        }
    }

    [Fact]
    public void TheTenSwordsInOrderLeadToTheNormalEndAndTheInfoPanel() {
        // With KEKKON unseen, only two options appear, and the normal end leaves AllowNewOp false.
        SeeEveryEndBut(Ends.EndType.KEKKON);
        Start(12);
        Run(swords);
        Assert.Contains("2. 逃跑", screen);
        Assert.DoesNotContain("3.", screen);
        Run("1");
        Assert.Contains("shown: NORMAL END", screen);
        Assert.Contains("shown: infoPanelRoot", screen);
        Assert.Equal(12, App.clearedStageNumber);
        Assert.False(App.instance.ends.AllowNewOp());
        // Clicking the info panel removes it from the shown list.
        Assert.DoesNotContain("infoPanelRoot", Run("click InfoPanel"));
    }

    [Fact]
    public void ASwordOutOfOrderIsNotTaken() {
        Start(12);
        Run("drop LastKen2 Maou");
        // LastKen2 dropped before LastKen1 stays active, so it was not taken. LastKen1, dropped in
        // turn, goes inactive.
        Assert.True(host.stage.transform.GetChild(0).Find("kens").Find("LastKen2").gameObject.activeSelf);
        Run("drop LastKen1 Maou");
        Assert.False(host.stage.transform.GetChild(0).Find("kens").Find("LastKen1").gameObject.activeSelf);
    }

    [Fact]
    public void RunningAwayIsABadEnd() {
        Start(12);
        Run(swords);
        Run("2");
        Assert.Contains("END: NIGERU", screen);
        Run("");
        // After the tap, the stage has reset and the last sword is back.
        Assert.True(host.stage.transform.GetChild(0).Find("kens").Find("LastKen10").gameObject.activeSelf);
    }

    [Fact]
    public void EveryEndSeenOpensTheThirdOptionAndTheTrueEnd() {
        // NORMAL is the only end left unseen, so reaching it shows NEW OPTION. Replaying the stage
        // then offers a third option that leads to the true end.
        SeeEveryEndBut(Ends.EndType.NORMAL);
        Start(12);
        Run(swords);
        Run("1");
        Assert.Contains("NEW OPTION", screen);
        Run("", "stage 12");
        Run(swords);
        Assert.Contains("3. 服从公主", screen);
        Run("3");
        Assert.Contains("shown: TRUE END", screen);
    }
}
