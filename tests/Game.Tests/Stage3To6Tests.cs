/*
 * Plays stages 3 through 6 and checks that the scripts are laid out as Unity needs. Each stage
 * test starts a fresh stage and asserts on the screen text after every step.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class Stage3To6Tests : Play
{
    [Fact]
    public void Stage3TheChinAsEvidenceClearsTheStage() {
        Start(3);
        // Showing the chin to the samurai does not clear the stage. The clear comes only when it
        // goes to ago.
        Run("click ago", "drop agoDef samurai", "drop agoDef ago");
        Assert.Contains("STAGE CLEAR", screen);
        Assert.Equal(3, App.clearedStageNumber);
    }

    [Fact]
    public void Stage4TheGrudgeIsABadEndAndThePuddingForTheSisterLeadsToTheConsole() {
        Start(4);
        var stage = host.stage.GetComponent<Stage4>();
        Run("click Reizouko", "click Purin", "click netyan", "2");
        Assert.Contains("END: NISE_SEIKEN", screen);
        Run("");
        // Tapping past the bad end resets the stage, so the front of the refrigerator is active
        // again.
        Assert.True(stage.MaeReizouko.activeSelf);
        Run("click Purin", "drop PurinDef netyan");
        // The pudding given to the sister hides her, which leaves the console to click.
        Assert.False(stage.Netyan.activeSelf);
        Run("click game");
        Assert.Contains("STAGE CLEAR", screen);
    }

    // Unity attaches a script to the scene only from the file named after its class.
    [Fact]
    public void EveryStageScriptIsInAFileNamedAfterItsClass() {
        // Climbs up from the test binaries until a folder holds src/Game.csproj. If no ancestor
        // holds it, Parent reaches null and the next FullName throws, failing the test.
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "src", "Game.csproj"))) {
            dir = dir.Parent;
        }
        // Takes the bare file names of every .cs file under src, in all subfolders.
        var files = Directory.GetFiles(Path.Combine(dir.FullName, "src"), "*.cs", SearchOption.AllDirectories).Select(Path.GetFileNameWithoutExtension).ToArray();
        // IsAssignableFrom is also true for Stage itself, so Stage.cs must exist along with every
        // subclass.
        foreach (var type in typeof(Stage).Assembly.GetTypes().Where(t => typeof(Stage).IsAssignableFrom(t))) {
            Assert.Contains(type.Name, files);
        }
    }

    [Fact]
    public void Stage5TheBambooShownToTheBambooShootClearsTheStage() {
        Start(5);
        // Giving the bamboo to Hime first does not clear the stage.
        Run("click Take", "drop TakeDef Hime", "drop TakeDef takenoko");
        Assert.Contains("STAGE CLEAR", screen);
    }

    [Fact]
    public void Stage6HolyWaterOnTheManOrWomanIsABadEndOnTheZombieAClear() {
        Start(6);
        Run("click Sister", "drop SeisuiDef Otoko");
        Assert.Contains("END: WAKARERO", screen);
        Run("", "click Sister", "drop SeisuiDef Onna");
        Assert.Contains("END: ROLICON", screen);
        Run("", "click Sister", "drop SeisuiDef zonnbi");
        Assert.Contains("STAGE CLEAR", screen);
        // Both bad ends reached earlier in this test stay recorded.
        Assert.Equal(1, PlayerPrefs.GetInt("EndWAKARERO"));
        Assert.Equal(1, PlayerPrefs.GetInt("EndROLICON"));
    }
}
