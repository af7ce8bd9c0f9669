using Xunit;

public class Stage3Tests : Play
{
    [Fact]
    public void TheChinAsEvidenceClearsTheStage() {
        Start(3);
        Run("click ago", "drop agoDef ago");
        Assert.Contains("STAGE CLEAR", screen);
        Assert.Equal(3, App.clearedStageNumber);
    }
}
