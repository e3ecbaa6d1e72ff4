// Stand-in for Unity Ads (UnityEngine.Advertisements.Advertisement). There is no ad network here:
// the platform answers as a desktop player does, and each Show prints one line and is counted.
using System;

namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		/// <summary>Host side: how many ads were shown.</summary>
		public static int ShowCount { get; private set; }

		/// <summary>Unity Ads does not run on a desktop player.</summary>
		public static bool isSupported { get { return false; } }

		public static void Initialize(string gameId, bool testMode)
		{
		}

		public static void Show()
		{
			ShowCount++;
			Console.WriteLine("[ad] an advertisement is shown (" + ShowCount + ")");
		}
	}
}
