/*
 * Checks the AudioManager's playback, volumes, warnings and single instance, the background's
 * scroll and wrap-around, and the dropdown sample run through Program.
 */
using UnityEngine;
using Xunit;

public class SceneryTests : GameTest
{
    [Fact]
    public void AudioPlaysStopsAndSetsVolumesAndWarnsOfUnknownSounds()
    {
        AudioManager audio = Scene.Build().audioManager;
        Assert.Equal(5, All<AudioSource>().Length);

        audio.PlayMusic("Music");
        Assert.True(audio.musicTracks[0].source.isPlaying);
        audio.StopMusic("Music");
        Assert.False(audio.musicTracks[0].source.isPlaying);
        Assert.Contains("one shot Upgrade", Output(() => audio.PlaySoundEffect("Upgrade")));
        audio.SetMusicVolume(0.5f);
        audio.SetSoundEffectsVolume(0.2f);
        Assert.Equal(0.5f, audio.musicTracks[0].source.volume);
        Assert.All(audio.soundEffects, e => Assert.Equal(0.2f, e.source.volume));

        Assert.Contains("Warning: Sound: Missing not found!", Output(() => audio.PlaySoundEffect("Missing")));
    }

    [Fact]
    public void AudioInstanceIsFoundOrMadeAndASecondManagerGoes()
    {
        // With no scene built, Instance makes a manager with no tracks. A second manager added
        // later must be destroyed on the next Step, and Instance must stay the first.
        AudioManager made = AudioManager.Instance;
        Assert.Empty(made.musicTracks);
        GameObject second = new GameObject("Second");
        second.AddComponent<AudioManager>();
        Engine.Step();

        Assert.True(second == null);
        Assert.Same(made, AudioManager.Instance);
    }

    [Fact]
    public void BackgroundScrollsLeftAndJumpsBackToItsStart()
    {
        Scene.Build();
        Transform background = All<BackgroundScroller>()[0].transform;
        Engine.Run(1);
        Assert.Equal(-2, background.position.x, 3);

        // The step overshoots the reset line by 0.02; the jump keeps it, so the copies stay 17.8 apart.
        background.position = new Vector3(-17.78f, 0, 10);
        Engine.Step();
        // From -17.78 the step moves 0.04 to -17.82, and a jump of 35.6, twice 17.8, lands it at
        // 17.78.
        Assert.Equal(17.78f, background.position.x, 3);
    }

    [Fact]
    public void DropdownSampleShowsBothValuesOrAnError()
    {
        Assert.Equal("Selected values:\n1 - 2\n", Output(() => Program.Main(new[] { "dropdown", "1", "2" })));
        // A second value of -1 gives an error text instead of the two values.
        Assert.Equal("Error: Please make a selection", Program.Dropdown(1, -1));
    }
}
