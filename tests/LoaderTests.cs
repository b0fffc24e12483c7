using System;
using System.IO;
using UnityEngine;
using Xunit;

// The loading screen's genuine check refuses on the engine stand-in, and the program quits.
public class LoaderTests
{
	[Fact]
	public void LoadingScreenRefusesAndQuits()
	{
		var output = new StringWriter();
		var console = Console.Out;
		Console.SetOut(output);
		try
		{
			var go = new GameObject("Loader");
			go.AddComponent<Loader>().progressSprite = go.AddComponent<UISprite>();
			Engine.Run();
		}
		finally { Console.SetOut(console); }
		Assert.Contains("Genuine check failed.", output.ToString());
	}
}
