/*
 * Singleton waypoint graph. Awake builds it from Graf's points and edges as two-way neighbour
 * lists. getPath runs a breadth-first search outward from the target and reads the route by
 * following search_parent from the start. It first ignores danger, and only if that route crosses
 * a dangerous point does it search again around danger, keeping the first route when no safe one
 * exists. Search marks are stored on the Point objects, so each search overwrites the marks of the
 * previous one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{

    public class CWaypoins : MonoBehaviour
    {
        public List<Point> points = new List<Point>();
        public static  CWaypoins Instance { get; private set; }

        private void Awake()
        {
            points.Clear();
            // Instance is set before the Graf check, so a missing Graf still leaves a usable,
            // empty graph.
            Instance = this;
            Graf g = gameObject.GetComponent<Graf>();
            if(!g)return;
            for (int i = 0; i < g.points.Count;i++)
            {
                Point p = new Point(g.points[i],i);
                points.Add(p);
            }
            for (int i = 0; i < g.edges.Count; i++)
            {
                int from = g.edges[i].start;
                int to = g.edges[i].end;
                // Every edge is added in both directions. Its indices must be valid in Graf's
                // point list.
                points[from].childs.Add(points[to]);
                points[to].childs.Add(points[from]);
            }
            for (int i = 0; i < points.Count;i++)
            {
                if(points[i].childs.Count == 0)
                {
                    // A point with no edges is only reported here. getNearPoint later skips it.
                    print("PROBLEM POINT: "+i);
                }
            }
        }
        List<List<int>> readAllWays(int from,int to)
        {
            var ret = new List<List<int>>();
            return ret;
        }
        /// <summary>
        /// If b is not a neighbour of a, a is returned and nothing changes. Otherwise the edge a-b
        /// becomes a-new-b, and the new point is returned.
        /// </summary>
        public Point SpleetEdges(Point a, Point b,Vector3 newPointPlace)
        {
            int ind = a.childs.FindIndex(x=>x==b);
            if (ind < 0) return a;
            a.childs.RemoveAt(ind);
            b.childs.Remove(a);
            Point new_leaf = AddLeaf(a, newPointPlace);
            new_leaf.childs.Add(b);
            b.childs.Add(new_leaf);
            return new_leaf;
        }
        public Point AddLeaf(Point a, Vector3 newPointPlace)
        {
            // New points are numbered by the current count, so point_number keeps matching the
            // list index.
            Point new_leaf = new Point(newPointPlace, points.Count);
            points.Add(new_leaf);
            new_leaf.childs.Add(a);
            a.childs.Add(new_leaf);
            return new_leaf;
        }

        /// <summary>
        /// Breadth-first search from `from` that stores each point's depth in search_type and its
        /// predecessor in search_parent. It returns false when the frontier empties before `to` is
        /// seen.
        /// </summary>
        bool readWay(int from,int to,bool first)
        {
            int deep = 0;
            int t = 0;
            bool isSolve = false;
            var current_arr = new List<Point>();
            var next_arr = new List<Point>();
            foreach (var p in points)
            {
                p.search_type = -1;
                p.search_parent = null;
            }

            current_arr.Add(points[from]);
            next_arr.Clear();
            while (!isSolve)
            {
                for (int i = 0; i < current_arr.Count && !isSolve; i++)
                {
                    for (int j = 0; j < current_arr[i].childs.Count && !isSolve; j++)
                    {
                        // When first is false, dangerous neighbours are skipped unless they are
                        // the target itself.
                        if (current_arr[i].childs[j] == points[to])
                        { isSolve = true; }
                        else if (current_arr[i].childs[j].isDanger() && !first)
                        { continue; }
                        t = current_arr[i].childs[j].search_type;
                        // The target gets its parent even if it was already marked, so the chain
                        // always ends at the searching point.
                        if (t == -1 || isSolve)
                        {
                            current_arr[i].childs[j].search_parent = current_arr[i];
                            current_arr[i].childs[j].search_type = deep + 1;
                            next_arr.Add(current_arr[i].childs[j]);
                        }
                    }
                   
                }
                if (next_arr.Count == 0)
                {
                    return false;
                }
                var t1 = current_arr;
                current_arr = next_arr;
                next_arr = t1;
                next_arr.Clear();
                deep++;
            }

            return true;
        }


        public List<int> getPath(Vector3 StartOffset,int to)
        {
            // Starts from the waypoint nearest StartOffset.
            int input_point =getNearPoint(StartOffset);
            List<int> real_road = getPath(input_point, to);
            if (real_road.Count<2)return real_road;
            Vector2 a_vec = points[real_road[0]].position - points[real_road[1]].position;
            float a_component = Mathf.Sign(a_vec.x);
            Vector2 b_vec = StartOffset- points[real_road[1]].position;
            // If StartOffset lies on the segment between the first two route points, the first
            // point is dropped so the unit does not walk back. Example: points at x=0 and x=4 on
            // one line with the unit at x=3 gives b_vec.x * sign = 1, which is within 0..4, so
            // point 0 is removed.
            if (Mathf.Abs(b_vec.x * a_vec.y - b_vec.y * a_vec.x) < 0.00001f &&
                b_vec.x * a_component >= 0 && b_vec.x * a_component <= Mathf.Abs(a_vec.x))
            {
                real_road.RemoveAt(0);
            }
            return real_road;
        }
        public List<int> getPath(int from,int to)
        {
            bool isDanger = false;
            var ret = new List<int>();
            // Out-of-range indices give a route holding only `from`.
            if (from >= points.Count || to >= points.Count ||
                from < 0 || to < 0)
            {
                ret.Add(from);
                return ret;
            }
            // Searching from `to` lets the route be read forward from `from` by following parents.
            readWay(to, from, true);
            ret.Add(from);
                if (from == to)
                {
                    return ret;
                }
                 Point p = points[from].search_parent;
                while (p != points[to])
                {
                    // A missing parent means no route, returned as an empty list.
                    if (p == null)
                    { return new List<int>(); }

                    // Only intermediate points are checked for danger, not the ends.
                    if (p.isDanger())
                    isDanger = true;
                    ret.Add(p.point_number);
                    p = p.search_parent;
                }
                ret.Add(p.point_number);
            if (!isDanger)
            {
                return ret;
            }
            // Second search that avoids danger. If it fails, the dangerous route above is
            // returned.
            bool a_patch = readWay(to, from, false);
            if (!a_patch)
            { return ret; }
            ret.Clear();
            ret.Add(points[from].point_number);
            p = points[from].search_parent;
            while (p != points[to])
            {
                if (p == null)
                { return new List<int>(); }
                ret.Add(p.point_number);
                p = p.search_parent;
            }
            ret.Add(p.point_number);

            return ret;
        }
        /// <summary>
        /// Index in road of the first dangerous intermediate point, ignoring both ends, or -1.
        /// </summary>
        public int isRoadDangerIndex(List<int> road)
        {

            for (int i=1;i<road.Count-1;i++)
            {
                if (points[road[i]].isDanger())
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the point number of the first danger on the route, or -1.
        /// </summary>
        public int isRoadDanger(int from,int to)
        {
            List<int> road = getPath(from,to);
            int ind = isRoadDangerIndex(road);
            if (ind < 0) return ind;
            return road[ind];
        }
        public void showDanger(int dangerPoint)
        {
            if (dangerPoint < 0) return;
            Vector3 pos = Instance.getPoint(dangerPoint).position;
        }
        /// <summary>
        /// Compares squared distance in x and y only, ignoring z. Ties keep the lower index, and -1
        /// is returned when no point qualifies.
        /// </summary>
        public int getNearPoint(Vector3 vec, bool only_free = false)
        {
            if (points.Count == 0) return -1;
            int ret = -1;
            float min_dist = float.MaxValue;
            for (int i = 0; i < points.Count; i++)
            {
                if (points[i].childs.Count == 0) continue;
                if (only_free && points[i].isDanger())
                { continue; }
                float xdist = ((Vector2)(points[i].position - vec)).SqrMagnitude();
                if (min_dist > xdist)
                {
                        ret = i;
                        min_dist = xdist;
                }
            }
            return ret;
        }
        public Point getPoint(int ind)
        {
            if (ind >= 0 && ind < points.Count)
            {
                return points[ind];
            }
            return null;
        }
        /// <summary>
        /// A point with one neighbour or none counts as a leaf. Invalid indices return false.
        /// </summary>
        internal bool IsLeaf(int place_pos)
        {
            if (place_pos < 0 || place_pos >= points.Count) return false;
            return points[place_pos].childs.Count <= 1;
        }

        /// <summary>
        /// Stores the breadth-first distance from startPoint in each point's search_type, and -1
        /// for unreachable points. Dangerous points get a distance but are not expanded, so they
        /// block routes through them.
        /// </summary>
        public void MarkAllReachablePointFrom(int startPoint)
        {
            List<Point> queue = new List<Point>(points.Count);

            foreach(Point p in points)
            {
                p.search_type = int.MaxValue;
            }
            points[startPoint].search_type = 0;
            foreach(Point next in points[startPoint].childs)
            {
                next.search_type = 1;
                queue.Add(next);
            }
            while(queue.Count > 0)
            {
                Point current = queue[0];
                queue.RemoveAt(0);
                if (current.isDanger())
                    continue;
                foreach (Point next in current.childs)
                {
                    if (next.search_type > current.search_type + 1)
                    {
                        next.search_type = current.search_type + 1;
                        queue.Add(next);
                    }
                }
            }
            foreach (Point p in points)
            {
                if (p.search_type == int.MaxValue) p.search_type = -1;
            }

        }
        /// <summary>
        /// Tries points in random order and returns the first one without danger. It returns 0 when
        /// every point is dangerous or the list is empty.
        /// </summary>
        public int getRandomFreePoint()
        {
            List<Point> tmp_arr = new List<Point>(points);
            while(tmp_arr.Count > 0)
            {
                Point random = tmp_arr[Random.Range(0,tmp_arr.Count)];
                if (!random.isDanger())
                    return random.point_number;
                tmp_arr.Remove(random);
            }

            return 0;
        }
    }
}
