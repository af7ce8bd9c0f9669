using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays a fresh scene with no saved progress, as a player types.
public abstract class Play : IDisposable
{
    protected readonly Host host;
    protected string screen;

    protected Play() {
        // Progress is kept in PlayerPrefs and static fields, so each test clears it, and tests run
        // one at a time.
        PlayerPrefs.DeleteAll();
        host = new Host();
    }

    public void Dispose() {
        host.Dispose();
    }

    protected string Start(int stage) {
        return Run("stage " + stage);
    }

    protected string Do(string line) {
        screen = host.Command(line);
        return screen;
    }

    // Plays each line, then taps through the messages and item panels until the game waits for a click, a choice or a panel's tap.
    protected string Run(params string[] lines) {
        foreach (var line in lines) {
            // Every command must answer with a stage screen.
            Assert.StartsWith("[Stage", Do(line));
            for (var taps = 0; Talking(); taps++) {
                // Stops a dialogue that loops, with the last screen as the failure message.
                Assert.True(taps < 200, screen);
                Do("");
            }
        }
        return screen;
    }

    /// <summary>
    /// True while a message waits for a tap: the novel screen is up and no option list, end, clear
    /// or new-op panel is showing.
    /// </summary>
    bool Talking() {
        var panelUp = host.screen.endPanel.activeSelf || host.screen.clearPanel.activeSelf || host.screen.newOpPanelRoot.activeSelf;
        return host.novel.gameObject.activeSelf && !host.novel.optionPanel.activeSelf && !panelUp;
    }
}
