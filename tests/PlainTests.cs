/*
 * Checks code that needs no booted scene: the analytics bucket labels and event logging, and
 * polygon triangulation for both windings.
 */
using System.Collections.Generic;
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

public class PlainTests
{
	[Fact]
	public void AnalyticsBucketsAndEvents()
	{
		// Score buckets include their upper bound: 50 is "0 - 50", 51 starts the next bucket, and
		// anything above 1600 is "1600+".
		Assert.Equal("0 - 50", AnalyticsManager.GetScoreThreshold(50));
		Assert.Equal("51 - 100", AnalyticsManager.GetScoreThreshold(51));
		Assert.Equal("1401 - 1600", AnalyticsManager.GetScoreThreshold(1600));
		Assert.Equal("1600+", AnalyticsManager.GetScoreThreshold(1601));
		Assert.Equal("0 - 15", AnalyticsManager.GetTimeThreshold(15f));
		// Time buckets differ from score buckets: any fraction past 15 already reads "16 - 30",
		// and 240 s is itself "240+".
		Assert.Equal("16 - 30", AnalyticsManager.GetTimeThreshold(15.5f));
		Assert.Equal("31 - 60", AnalyticsManager.GetTimeThreshold(30f));
		Assert.Equal("240+", AnalyticsManager.GetTimeThreshold(240f));

		// Clears the plugin records so the event list holds only the two events logged below.
		PluginStandIns.Reset();
		AnalyticsManager.Initialize();
		AnalyticsManager.LogEvent("Start");
		AnalyticsManager.LogEventParameters("Game Over", new Dictionary<string, string> { { "Score", AnalyticsManager.GetScoreThreshold(120) } });
		Assert.True(FlurryAnalytics.sessionStarted);
		Assert.Equal(new[] { "Start", "Game Over" }, FlurryAnalytics.events.Select(e => e.Key));
		Assert.Equal("101 - 200", FlurryAnalytics.events[1].Value["Score"]);
		Assert.Equal("PARAM: Score, VALUE: 101 - 200\n", AnalyticsManager.PrintOutDictionary(FlurryAnalytics.events[1].Value));
	}

	/// <summary>
	/// Sums half the absolute cross product of each triangle's edges, so the result does not depend
	/// on the winding.
	/// </summary>
	static float Area(List<Vector2> p, int[] t)
	{
		float sum = 0;
		for (int i = 0; i < t.Length; i += 3)
		{
			Vector2 a = p[t[i]], b = p[t[i + 1]], c = p[t[i + 2]];
			sum += System.Math.Abs((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x)) / 2;
		}
		return sum;
	}

	[Fact]
	public void TriangulatesEitherWindingAndNeedsThreePoints()
	{
		// An L shape of area 3, counter-clockwise, then clockwise.
		var ccw = new List<Vector2> { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 1), new Vector2(1, 1), new Vector2(1, 2), new Vector2(0, 2) };
		foreach (var polygon in new[] { ccw, Enumerable.Reverse(ccw).ToList() })
		{
			int[] triangles = Triangulator.Triangulate(polygon);
			// Six vertices give four triangles, which is twelve indices. Their areas must add up
			// to the L's area of 3.
			Assert.Equal(12, triangles.Length);
			Assert.Equal(3f, Area(polygon, triangles), 3);
		}
		// Two points make no polygon and give an empty index array.
		Assert.Empty(Triangulator.Triangulate(new List<Vector2> { new Vector2(0, 0), new Vector2(1, 0) }));
	}
}
