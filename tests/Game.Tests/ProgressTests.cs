/*
 * Checks what survives a new Host. The highest cleared stage and each end seen are kept in
 * PlayerPrefs, and an end resets the stage through that stage's own reset.
 */
using UnityEngine;
using Xunit;

public class ProgressTests : Play
{
    [Fact]
    public void TheHighestClearedStageAndTheEndsSeenAreKept() {
        Start(5);
        Run("click Take", "drop TakeDef takenoko", "");
        Assert.IsType<Stage6>(host.stage);
        Run("stage 3", "click ago", "drop agoDef ago");
        // Clearing stage 3 after stage 5 keeps 5, the higher of the two.
        Assert.Equal(5, App.clearedStageNumber);
        Run("stage 6", "click Sister", "drop SeisuiDef Otoko");
        host.Dispose();
        // Zeroing the static field proves the value read by the new Host comes from PlayerPrefs,
        // which Play clears only in its constructor.
        App.clearedStageNumber = 0;
        using (var next = new Host()) {
            Assert.Equal(5, App.clearedStageNumber);
            Assert.Equal(1, PlayerPrefs.GetInt("EndWAKARERO"));
            Assert.False(App.instance.ends.AllowNewOp());
        }
    }

    [Fact]
    public void AnEndRestartsTheStageResetByItsOwnReset() {
        Start(6);
        var stage = host.stage.GetComponent<Stage6>();
        Run("click Sister", "drop SeisuiDef Onna");
        Assert.Contains("items: SeisuiDef", screen);
        // Tapping past the end message restarts the stage: seisuiflg goes back to 0 and the
        // inventory empties.
        Run("");
        Assert.Equal(0, stage.seisuiflg);
        Assert.EndsWith("items: ", screen);
        Assert.Contains("真是头疼了", Do("stage 6"));
    }
}
