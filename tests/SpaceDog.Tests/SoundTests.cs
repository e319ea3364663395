/*
 * Checks SfxControl's repeat guard and its on/off switch saved across a restart, SoundButton's
 * click, and BgmControl's looping, pitch and stop, through the clips Host records.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// SfxControl, SoundButton, BgmControl
public class SoundTests : GameTest
{
	[Fact]
	public void Sound ()
	{
		// The same clip twice in one frame is recorded once; after 0.1 s it plays again.
		SfxControl.Play ("bonus");
		SfxControl.Play ("bonus");
		Assert.Equal (new[] { "bonus" }, Host.Sounds);
		Host.Run (0.1f);
		SfxControl.Play ("bonus");
		Assert.Equal (2, Host.Sounds.Count);
	}

	[Fact]
	public void UnknownClipsAndTheIdleTimeSetForAClip ()
	{
		// An unknown clip records nothing. An idle time of 0.5 s set for count keeps a replay at
		// 0.2 s silent.
		SfxControl.Play ("no_such_clip");
		SfxControl.SetIdleTime ("count", 0.5f);
		SfxControl.Play ("count");
		Host.Run (0.2f);
		SfxControl.Play ("count");
		Assert.Equal (new[] { "count" }, Host.Sounds);
	}

	[Fact]
	public void TheOnOffToggleIsSavedAcrossARestart ()
	{
		DataControl.Init ();
		// The toggle is saved, so after a quit and restart sounds stay off until toggled back.
		SfxControl.ToggleOnOff ();
		Host.Quit ();
		Restart ();
		Assert.False (SfxControl.IsOn ());
		SfxControl.Play ("click");
		Assert.Empty (Host.Sounds);
		SfxControl.ToggleOnOff ();
		Assert.True (SfxControl.IsOn ());
	}

	[Fact]
	public void ASoundButtonClicksOnlyWhenInteractable ()
	{
		SoundButton button = new GameObject ("button").AddComponent<SoundButton> ();
		button.OnPointerClick (new PointerEventData ());
		Assert.Equal (new[] { "click" }, Host.Sounds);
		button.interactable = false;
		// The 0.1 s wait gets past the repeat guard, so the silence comes from the button not
		// being interactable.
		Host.Run (0.1f);
		button.OnPointerClick (new PointerEventData ());
		Assert.Single (Host.Sounds);
	}

	[Fact]
	public void BgmPlaysLoopsStopsAndChangesPitch ()
	{
		BgmControl.Play ("game");
		AudioSource source = Host.Find<BgmControl> ().GetComponent<AudioSource> ();
		Assert.True (source.isPlaying && source.loop);
		Assert.Equal ("game", source.clip.name);
		BgmControl.SetPitch (0.6f);
		Assert.Equal (0.6f, source.pitch);
		// SetPitch with no argument resets the pitch to 1.
		BgmControl.SetPitch ();
		Assert.Equal (1f, source.pitch);
		BgmControl.Stop ();
		Assert.False (source.isPlaying);
	}
}
