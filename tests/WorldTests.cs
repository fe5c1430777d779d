using System.Linq;
using UnityEngine;
using Xunit;

// Steering the buffer over the ground, and the props on the ground. Normal runs after a skipped tutorial;
// the tile layout follows from the engine's seeded Random, so the swipe times fit the first tiles of that layout.
public class WorldTests
{
	[Fact]
	public void SteeringLaysTrackRefusesBlockedTurnsAndReachesTheNextGroundType()
	{
		string prefs = HostRun.NewPrefs();
		HostRun.Prepare(prefs, sd => { sd.RecordTutorialSkipped(); sd.Unlock(2); });

		// Left to the edge just past the start tile, then down into its rocks: refused, the buffer stays blocked
		string output = HostRun.Play(prefs, "seconds 10", "tap", "seconds 2.7", "swipe left", "seconds 6", "swipe down", "seconds 2", "screen");
		Assert.Contains("Can't move from ground pos (-12, 9) to (-14, 9)", output);
		Assert.Contains("Can't move from ground pos (-12, 9) to (-12, 7)", output);
		Assert.Contains("== Playing", HostRun.After(output, "screen"));

		// Swiped round the obstacles to the Alpine region that follows the Ice start
		output = HostRun.Play(prefs, "seconds 10", "tap", "seconds 5", "screen", "seconds 7.3", "swipe right", "seconds 0.5", "swipe up",
			"seconds 9.4", "swipe left", "seconds 0.5", "swipe up", "seconds 32.7", "swipe right", "seconds 0.4", "swipe up", "seconds 2.8",
			"swipe left", "seconds 0.4", "swipe up", "seconds 8.3", "swipe right", "seconds 0.4", "swipe up", "seconds 12", "screen");
		Assert.Contains("Ground Type=Ice", output);
		Assert.Contains("Chose next ground type 0", output);
		Assert.Matches(@"distanceText: [1-9]\n", output.Split("> screen")[1]);
		Assert.Contains("distanceText: 105", HostRun.After(output, "screen"));
		// Ambience, lighting and tiles have no text: read off the scene (the Ice ambience has faded out, the Alpine one in)
		Assert.Equal(new[] { "Alpine Ambience" }, Game.GetInstance().ambienceManagers.Where(a => a.GetClip() != null).Select(a => a.GetClip().name));
		Assert.Contains(Game.GetInstance().ambienceManagers, a => a.GetClip() != null && a.GetComponent<AudioSource>().volume == 1);
		Assert.Equal(0.62f, RenderSettings.ambientLight.r, 3);
		Assert.DoesNotContain(Object.FindObjectsOfType<Ground>(), g => g.transform.position.z < 0);
	}

	// No route turns back onto a ground type within the second its ambience fades out, as a double crossing could
	// at speed: the ambience manager is asked for it again as Game asks on such a crossing.
	[Fact]
	public void AmbienceAskedForAgainWhileFadingOutFadesBackIn()
	{
		AmbienceManager ambience = null;
		AudioClip clip = null;
		HostRun.Play(HostRun.NewPrefs(), "seconds 10", (System.Action)(() => {
			ambience = Game.GetInstance().ambienceManagers.First(a => a.GetClip() != null);
			clip = ambience.GetClip();
			ambience.StopAmbience();
		}), "seconds 0.5", (System.Action)(() => ambience.StartAmbience(clip)), "seconds 2");
		Assert.Same(clip, ambience.GetClip());
		Assert.Equal(1, ambience.GetComponent<AudioSource>().volume);
	}

	[Fact]
	public void PropsOpenTheWayAndPlayTheirSounds()
	{
		string prefs = HostRun.NewPrefs();
		HostRun.Prepare(prefs, sd => sd.RecordTutorialSkipped());

		// Straight over the barge crossing, round two cows through bushes, through the mech door
		string output = HostRun.Play(prefs, "seconds 10", "tap", "seconds 30.3", "swipe left", "seconds 0.4", "swipe up", "seconds 3.8",
			"swipe right", "seconds 0.4", "swipe up", "seconds 3", "swipe left", "seconds 0.5", "swipe up", "seconds 12", "screen");
		Assert.Contains("distanceText: 64", HostRun.After(output, "screen"));
		// Sounds and bushes have no text: read off the scene (the bushes left stand beside the track)
		string[] played = Object.FindObjectsOfType<AudioSource>().Where(a => a.lastPlayed != null).Select(a => a.lastPlayed.name).ToArray();
		Assert.Contains("Barge Gate", played);
		Assert.Contains("Door Open", played);
		Assert.Contains("Whoosh", played);
		Assert.Contains(played, p => p.StartsWith("Moo"));
		Assert.Equal(new float[] { -4, -4 }, Object.FindObjectsOfType<DestroyTrigger>().Select(bush => bush.transform.position.x));
	}
}
