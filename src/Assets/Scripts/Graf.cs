/*
 * Holds a named graph as a list of point positions and a list of edges that refer to points by
 * their list index. Adding an edge skips duplicates, so each undirected edge appears at most once.
 * Deleting a point also deletes its edges and renumbers the others so that they keep pointing at
 * the same positions.
 */
namespace game
{
    using System.Collections.Generic;
    using UnityEngine;

    public class Graf : MonoBehaviour
    {
        public List<Vector3> points = new List<Vector3>();
        public List<Edge> edges = new List<Edge>();

        public string graph_name = string.Empty;

        /// <summary>
        /// Duplicate detection uses Edge.Equal, so an edge given in the reverse direction is also
        /// rejected.
        /// </summary>
        public void addNewEdge(Edge e)
        {
            foreach (Edge ed in edges)
            {
                if (ed.Equal(e))
                {
                    return;
                }
            }
            edges.Add(e);
        }

        /// <summary>
        /// Indices outside 0..Count-1 are ignored.
        /// </summary>
        public void deletePoint(int index)
        {
            if (index >= points.Count)
            {
                return;
            }
            if (index < 0)
            {
                return;
            }
            points.RemoveAt(index);
            for (int i = 0; i < edges.Count; i++)
            {
                // Edges touching the removed point are dropped; i-- keeps the loop from skipping
                // the edge that shifts into slot i.
                if ((edges[i].start == index) || (edges[i].end == index))
                {
                    edges.RemoveAt(i);
                    i--;
                }
                else
                {
                    // Edge is a struct, so the copy is changed and written back. Example: deleting
                    // point 1 turns edge (2,3) into (1,2) while edge (0,2) becomes (0,1).
                    Edge t = edges[i];
                    if (t.start > index)
                    {
                        t.start--;
                    }
                    if (t.end > index)
                    {
                        t.end--;
                    }
                    edges[i] = t;
                }
            }
        }

        /// <summary>
        /// Only the first matching edge is removed; addNewEdge keeps matches unique, so that is all
        /// of them.
        /// </summary>
        public void deleteEdge(Edge edge)
        {
            for (int i = 0; i < edges.Count; i++)
            {
                if (edges[i].Equal(edge))
                {
                    edges.RemoveAt(i);
                    break;
                }
            }
        }

    }
}
