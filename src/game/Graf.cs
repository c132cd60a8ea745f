/*
 * Stores an editable graph on a Unity object as a list of point positions and a list of undirected
 * edges that point into it by index. Adding an edge skips one that is already present. Deleting a
 * point also removes its edges and renumbers the rest.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace game {
[System.Serializable]
public struct Edge {
    public int start;
    public int end;

    public Edge(int s, int e) {
        // Ordering the ends means Edge(5, 2) and Edge(2, 5) both store start 2, end 5.
        if (s < e) {
            start = s;
            end = e;
        } else {
            start = e;
            end = s;
        }
    }
    /// <summary>
    /// Matches on equal ends or on crossed ends, so start 2, end 5 also equals start 5, end 2.
    /// </summary>
    public bool Equal(Edge other) {
        if (end != other.end) {
            if (start != other.end) return false;
            if (end != other.start) return false;
        } else if (start != other.start) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// True when either end lies outside the half-open range from min up to, but not including,
    /// max.
    /// </summary>
    public bool outOfRange(int min, int max) {
        if (start < min) return true;
        if (start >= max) return true;
        if (end < min) return true;
        if (end >= max) return true;
        return false;
    }
}

public class Graf : MonoBehaviour {
    public List<Vector3> points = new List<Vector3>();
    public List<Edge> edges = new List<Edge>();
    public string graph_name = string.Empty;

    public void addNewEdge(Edge e) {
        foreach (var k in edges) {
            if (k.Equal(e)) return;
        }
        edges.Add(e);
    }

    public void deletePoint(int index) {
        if (index >= points.Count) return;
        if (index < 0) return;
        points.RemoveAt(index);
        for (int i = 0; i < edges.Count; i++) {
            if ((edges[i].start == index) || (edges[i].end == index)) {
                edges.RemoveAt(i);
                // Steps back so the edge that slid into slot i is checked too.
                --i;
            } else {
                Edge e = edges[i];
                // Keeps later indices aligned with the shortened list: deleting point 3 turns edge
                // 4 to 6 into 3 to 5.
                if (e.start > index) --e.start;
                if (e.end > index) --e.end;
                edges[i] = e;
            }
        }
    }

    public void deleteEdge(Edge edge) {
        for (int i = 0; i < edges.Count; i++) {
            if (!edges[i].Equal(edge)) continue;
            // Only the first matching edge is removed.
            edges.RemoveAt(i);
            return;
        }
    }
}
}
