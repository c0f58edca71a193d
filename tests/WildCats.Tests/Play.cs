using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the Player does, in a fresh save folder, and keeps what it prints.
public class Play : IDisposable
{
	public readonly StringWriter Out = new StringWriter();
	public readonly string Dir = Path.Combine(Path.GetTempPath(), "wildcats-" + Guid.NewGuid().ToString("N"));

	public Play(bool online = false)
	{
		Start(online);
	}

	void Start(bool online)
	{
		Directory.CreateDirectory(Dir);
		// Saves and prefs land in this Play's own folder. Restart reuses it, so saved state lives
		// on.
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Dir);
		// Null removes the variable, so an online test cannot leave the next one online.
		Environment.SetEnvironmentVariable("UNITY_INTERNET", online ? "1" : null);
		Player.Out = Out;
		Player.Boot();
	}

	// A new run of the player on the same phone: the save folder stays.
	public Play Restart(bool online = false)
	{
		Engine.Reset();
		Start(online);
		return this;
	}

	public Play Do(params string[] commands)
	{
		foreach (string c in commands) Player.Execute(c);
		return this;
	}

	public string Show()
	{
		// Cleared first, so the result holds only this screen and not what was printed before.
		Out.GetStringBuilder().Clear();
		Player.Show();
		return Out.ToString();
	}

	public void Dispose()
	{
		Engine.Reset();
		try { Directory.Delete(Dir, true); } catch (IOException) { }
	}
}
