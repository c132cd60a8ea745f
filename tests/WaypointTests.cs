/*
 * Checks waypoint paths and graph editing on the points of the level scene, with each test
 * starting the scene afresh. getPath gives the point numbers from start to end and avoids danger
 * points while another road exists. isRoadDanger gives the danger point between the ends, or -1.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Example;
using game;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class WaypointTests
	{
		static CWaypoins Level()
		{
			TestGame.Start(Scenes.Level);
			return CWaypoins.Instance;
		}

		[Fact]
		public void PathsGoRoundADangerWhereAnotherRoadConnects()
		{
			CWaypoins waypoints = Level(); // the stone lies on point 2
			Assert.Equal(5, waypoints.getNearPoint(new Vector3(3.9f, 0.2f)));

			Assert.True(waypoints.getPoint(2).isDanger());
			Assert.Equal(new List<int> { 0, 1, 3, 4, 5 }, waypoints.getPath(0, 5));
			Assert.Equal(-1, waypoints.isRoadDanger(0, 5));

			waypoints.getPoint(3).setDanger(true);
			// With points 2 and 3 both dangerous, no road is safe, so the path goes through 2 and
			// isRoadDanger names it.
			Assert.Equal(new List<int> { 0, 1, 2, 4, 5 }, waypoints.getPath(0, 5));
			Assert.Equal(2, waypoints.isRoadDanger(0, 5));

			Point lone = new Point(new Vector3(9, 9), waypoints.points.Count); // no road reaches it
			waypoints.points.Add(lone);
			// The search runs on a task with a 5 s limit, so a search that never ends fails the
			// test instead of hanging it. An unreachable end gives an empty path.
			Task<List<int>> path = Task.Run(() => waypoints.getPath(0, lone.point_number));
			Assert.True(path.Wait(5000));
			Assert.Empty(path.Result);
		}

		[Fact]
		public void ADangerOnTheOnlyRoadIsNamedAndTheEndsAreNot()
		{
			CWaypoins waypoints = Level();
			waypoints.getPoint(7).setDanger(true);
			Assert.Equal(new List<int> { 0, 1, 7, 6 }, waypoints.getPath(0, 6));
			Assert.Equal(7, waypoints.isRoadDanger(0, 6));
			// Here the danger lies on the end point, and the ends are not counted.
			Assert.Equal(-1, waypoints.isRoadDanger(0, 7));
		}

		[Fact]
		public void GrafIgnoresARepeatedEdgeAndRenumbersAfterADeletedPoint()
		{
			Level();
			Graf graf = GameObject.Find("waypoints").GetComponent<Graf>();
			int edges = graf.edges.Count;
			// Adding an edge that already exists, in either direction, leaves the count unchanged.
			graf.addNewEdge(new Edge(2, 1));
			graf.addNewEdge(new Edge(1, 2));
			Assert.Equal(edges, graf.edges.Count);

			// Deleting point 2 drops its three edges and numbers each later point one lower, as
			// the comments below show.
			graf.deletePoint(2);
			Assert.Equal(Scenes.LevelPoints.Length - 1, graf.points.Count);
			Assert.Equal(edges - 3, graf.edges.Count);
			Assert.Contains(graf.edges, e => e.Equal(new Edge(1, 2))); // was 1-3
			Assert.Contains(graf.edges, e => e.Equal(new Edge(2, 3))); // was 3-4
			Assert.Contains(graf.edges, e => e.Equal(new Edge(3, 4))); // was 4-5
		}
	}
}
