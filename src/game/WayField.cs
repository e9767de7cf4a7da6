/*
 * Holds a wCount-by-hCount grid of cell type flags laid out on a skewed plane and finds routes
 * over it. Cells live in one row-major array (index = x + wCount·y). PositionToIndex and
 * PointToPosition convert between world positions and grid coordinates using the step vectors AB
 * (rows) and BC (columns) around the centre shift. findPath is an A* search with a Manhattan
 * estimate that keeps its costs and back links in the cells, so each search overwrites the last
 * one and GetCost reads what it left.
 */
using UnityEngine;
using System.Collections.Generic;

namespace game
{
    public class WayField : MonoBehaviour
    {
        public static WayField Instance { get; private set; }

        void Awake()
        {
            Instance = this;
        }

        struct Point
        {
            public int x, y;
            public Point(int _x, int _y)
            {
                x = _x; y = _y;
            }
            public Point(Vector2 a)
            {
                // Casting truncates toward zero, so fractional coordinates pick the cell they fall
                // in; -0.7 becomes 0.
                x = (int)(a.x);
                y = (int)(a.y);
            }
            /// <summary>
            /// (-1,-1) marks a cell with no predecessor and ends the back-link walk in
            /// getPassForNode.
            /// </summary>
            public static Point empy = new Point(-1, -1);
            public static bool Compare(Point pointA, Point pointB)
            {
                return pointA.x == pointB.x && pointA.y == pointB.y;
            }
        }

        [SerializeField]
        [HideInInspector]
        private Cell[] cells = new Cell[0];

        [System.Serializable]
        private class Cell
        {
            /// <summary>
            /// type is a flag set; cost counts steps from the search start; fullCost adds the
            /// estimate to the goal and stays int.MaxValue for cells the last search did not reach.
            /// </summary>
            public ROAD_CELL_TYPE type;
            public int cost;
            public int fullCost;
            public Point previous;
        }

        public int hCount;
        public int wCount;
        public Vector2 size;
        public Vector2 shift;

        [HideInInspector]
        public Vector2 AB, BC;
        public float A = 90;
        public float zRotation = 10;

        public void TryResize()
        {
            // Cells are rebuilt and all reset only when the count changes: going from 3×4 to 4×3
            // keeps all 12 cells and their types.
            if (cells.Length != hCount * wCount)
            {
                cells = new Cell[hCount * wCount];
                int count = 0;
                for (int i = 0; i < hCount; ++i)
                {
                    for (int j = 0; j < wCount; ++j)
                    {
                        cells[count] = new Cell();
                        ++count;
                    }
                }
            }
        }

        public ROAD_CELL_TYPE GetType(int i)
        {
            // Indices outside the array read as WALL, so callers see them as blocked.
            if (i >= cells.Length || i < 0)
            {
                return ROAD_CELL_TYPE.WALL;
            }
            return cells[i].type;
        }

        public int GetCost(int i)
        {
            // Out of range reads as unreachable.
            if (i >= cells.Length || i < 0)
                return int.MaxValue;

            return cells[i].fullCost;
        }

        private Cell getCell(Point p)
        {
            return cells[p.x + wCount * p.y];
        }

        public void SetCell(int i, ROAD_CELL_TYPE type)
        {
            if (i >= cells.Length || i < 0)
                return;

            cells[i].type = type;
        }

        public void AddToCell(int i, ROAD_CELL_TYPE type)
        {
            if (i >= cells.Length || i < 0)
            {
                return;
            }
            cells[i].type |= type;
        }

        public void RemoveFromCell(int i, ROAD_CELL_TYPE type)
        {
            if (i >= cells.Length || i < 0)
            {
                return;
            }
            // Subtraction happens only when every bit of type is set, so it clears exactly those
            // bits and cannot borrow into others.
            if (isCellType(i, type))
            {
                cells[i].type -= type;
            }
        }

        public bool isCellType(int i, ROAD_CELL_TYPE type)
        {
            // A zero mask would match any cell under the bit test, so here it means the cell has
            // no flags at all.
            if (type == 0)
            {
                return GetType(i) == type;
            }
            return (GetType(i) & type) == type;
        }

        public bool isCellContain(int i, ROAD_CELL_TYPE type)
        {
            // True if any bit of type is set, whereas isCellType needs all of them.
            return (GetType(i) & type) != 0;
        }

        private int heuristic(Point a, Point b)
        {
            int dx = System.Math.Abs(a.x - b.x);
            int dy = System.Math.Abs(a.y - b.y);
            return dx + dy;
        }

        /// <summary>
        /// Four-way neighbours only; they can lie outside the grid and are filtered by isPassClose.
        /// </summary>
        private Point[] getNeighbours(Point p)
        {
            int PLACES = 4;
            Point[] ret = new Point[PLACES];
            ret[0] = new Point(p.x, p.y + 1);
            ret[1] = new Point(p.x, p.y - 1);
            ret[2] = new Point(p.x + 1, p.y);
            ret[3] = new Point(p.x - 1, p.y);

            return ret;
        }
        /// <summary>
        /// True means the cell can't be entered: it is outside the grid, lacks a need bit, or has a
        /// block bit.
        /// </summary>
        private bool isPassClose(Point p, ROAD_CELL_TYPE need, ROAD_CELL_TYPE block)
        {
            if (isOutOfRange(p))
            {
                return true;
            }
            ROAD_CELL_TYPE f = getCell(p).type;
            if ((f & need) != need)
            {
                return true;
            }
            if ((f & block) != 0)
            {
                return true;
            }
            return false;
        }

        private bool isOutOfRange(Point p)
        {
            if (p.x < 0 || p.x >= wCount)
                return true;
            if (p.y < 0 || p.y >= hCount)
                return true;
            return false;
        }

        public List<Vector2> FindPath(Vector2 _start, Vector2 _goal, ROAD_CELL_TYPE need = ROAD_CELL_TYPE.ROAD,
            ROAD_CELL_TYPE block = ROAD_CELL_TYPE.WALL | ROAD_CELL_TYPE.BUILDING)
        {
            // Both ends are truncated to the cells that contain them.
            Point start = new Point(PositionToIndex(_start));
            Point goal = new Point(PositionToIndex(_goal));
            List<Vector2> path = findPath(start, goal, need, block);
            if (path != null)
                return path;

            // need unreachable -> have path in 1 block
            path = findPath(start, goal, need, ROAD_CELL_TYPE.EMPTY);
            if (path == null)
            {
                return null;
            }
            // The fallback result is a NaN pair flagging that no clean path exists, followed by
            // the first point on the relaxed path whose cell hits the original block mask.
            List<Vector2> ret = new List<Vector2>(2);
            ret.Add(new Vector2(float.NaN, float.NaN));
            ret.Add(path[GetPathDangerIndex(path, block)]);
            return ret;
        }

        /// <summary>
        /// Returns the index of the first path point whose cell has any block bit, or -1 if none
        /// does.
        /// </summary>
        public int GetPathDangerIndex(List<Vector2> path, ROAD_CELL_TYPE block)
        {
            for (int i = 0; i < path.Count; i++)
            {
                Point p = new Point(PositionToIndex(path[i]));
                ROAD_CELL_TYPE cell = getCell(p).type;
                if ((cell & block) != 0)
                {
                    return i;
                }
            }
            return -1;
        }

        private List<Vector2> findPath(Point start, Point goal, ROAD_CELL_TYPE need, ROAD_CELL_TYPE block)
        {
            // Resetting every fullCost to int.MaxValue marks all cells unvisited for this search.
            foreach (Cell c in cells)
            {
                c.fullCost = int.MaxValue;
            }

            List<Point> openSet = new List<Point>();

            openSet.Add(start);
            Cell s = getCell(start);
            s.previous = Point.empy;
            s.cost = 0;
            s.fullCost = heuristic(start, goal);
            if (Point.Compare(start, goal))
            {
                return getPassForNode(goal);
            }


            while (openSet.Count > 0)
            {
                // The open set is re-sorted on each pass so the cell with the lowest fullCost is
                // expanded next.
                openSet.Sort((Point x, Point y) => { return getCell(x).fullCost - getCell(y).fullCost; });
                Point backNode = openSet[0];
                openSet.RemoveAt(0);
                int gCost = getCell(backNode).cost + 1;

                Point[] neighbours = getNeighbours(backNode);
                for (int i = 0; i < neighbours.Length; ++i)
                {
                    Point neighbourPoint = neighbours[i];


                    // The goal is accepted as soon as it is a neighbour, before the passability
                    // test, so its own type never blocks it.
                    if (Point.Compare(neighbourPoint, goal))
                    {
                        Cell c = getCell(goal);
                        c.previous = backNode;

                        return getPassForNode(goal);
                    }
                    if (isPassClose(neighbourPoint, need, block))
                    {
                        continue;
                    }
                    int finded = openSet.FindIndex((Point node) => { return Point.Compare(node, neighbourPoint); });
                    Cell cn = getCell(neighbourPoint);

                    bool findedInOpen = finded >= 0;
                    // fullCost still at int.MaxValue means this search has not reached the cell
                    // yet.
                    bool find = cn.fullCost == int.MaxValue;
                    if (!findedInOpen && find)
                    {
                        openSet.Add(neighbourPoint);

                        cn.cost = gCost;
                        cn.fullCost = gCost + heuristic(neighbourPoint, goal);
                        cn.previous = backNode;
                    }
                    else if (cn.cost > gCost)
                    {
                        // A cheaper route keeps the estimate part: cost 7 and fullCost 12 with
                        // gCost 4 give fullCost 9. The cell is updated in place and is not
                        // re-added if it has already left the open set.
                        cn.fullCost -= cn.cost - gCost;
                        cn.cost = gCost;
                        cn.previous = backNode;
                    }
                }
            }
            return null;
        }

        internal bool IsLeaf(int place_pos)
        {
            return false;
        }

        public void MarkAllReachablePointFrom(int startPointIndex, ROAD_CELL_TYPE need = ROAD_CELL_TYPE.ROAD,
            ROAD_CELL_TYPE block = ROAD_CELL_TYPE.WALL | ROAD_CELL_TYPE.BUILDING)
        {
            Point start = FullIndexToPoint(startPointIndex);
            // (-2,-2) never equals a neighbour, so the search runs until every reachable cell has
            // a finite fullCost readable through GetCost. That value also includes the distance
            // estimate to (-2,-2).
            Point goal = new Point(-2, -2);
            findPath(start, goal, need, block);
        }

        public int getRandomFreePoint(ROAD_CELL_TYPE block)
        {
            int N = cells.Length;
            int[] pos = new int[N];
            for (int i = 0; i < N; i++)
            {
                pos[i] = i;
            }
            // Partial shuffle: each pass draws from the untried slots and moves the last untried
            // index into the drawn slot. With 5 cells, a blocked pick at k sets pos[k] = pos[4]
            // and the next draw is from 0..3. Returns -1 when every cell holds a block bit.
            for (int i = 0; i < N; ++i)
            {
                int k = Random.Range(0, N - i);
                int p = pos[k];
                if (!isCellContain(p, block))
                {
                    return p;
                }
                pos[k] = pos[N - i - 1];
            }
            return -1;
        }
        private List<Vector2> getPassForNode(Point goal)
        {
            List<Vector2> ret = new List<Vector2>();
            // Follows back links from the goal to the empty marker, then reverses so the start
            // comes first; each position is a cell centre.
            for (Point prev = goal; !Point.Compare(prev, Point.empy); prev = getCell(prev).previous)
            {
                ret.Add(PointToPosition(prev));
            }
            ret.Reverse();
            return ret;
        }

        public Vector2 PositionToIndex(Vector2 position)
        {
            Vector2 b = BC;
            Vector2 a = AB;
            // shift is the grid centre, so this moves the origin to the corner where cell (0,0)
            // begins, and p = BC·X + AB·Y.
            Vector2 p = position - (shift - (AB * hCount + BC * wCount) / 2);

            // When BC has no y part the formulas below would divide by zero, so x and y are
            // swapped in all three vectors; this only reorders the two equations and leaves X and
            // Y unchanged.
            if (Mathf.Abs(b.y) <= float.Epsilon)
            {
                b = new Vector2(b.y, b.x);
                a = new Vector2(a.y, a.x);
                p = new Vector2(p.y, p.x);
            }

            Vector2 ret = new Vector2();
            //p.x = b.x*X + a.x*Y
            //p.y = b.y*X + a.y*Y

            //p.x - b.x*p.y/b.y = a.x*Y - b.x*a.y*Y/b.y
            //p.x - b.x*p.y/b.y = Y(a.x - b.x*a.y/b.y)
            ret.y = (p.x - b.x * p.y / b.y) / (a.x - b.x * a.y / b.y);
            // Results are fractional: the centre of cell (2,1) gives (2.5, 1.5), which Point
            // truncates back to (2,1).
            ret.x = (p.y - ret.y * a.y) / b.y;
            return ret;
        }

        public ROAD_CELL_TYPE PositionToCell(Vector2 position)
        {
            Vector2 index = PositionToIndex(position);
            Point p = new Point(index);
            return getCell(p).type;
        }

        public int PositionToFullIndex(Vector2 position)
        {
            Vector2 index = PositionToIndex(position);
            Point p = new Point(index);
            return p.x + wCount * p.y;
        }

        private Vector2 PointToPosition(Point p)
        {
            // Inverse of PositionToIndex taken at the cell centre, hence the 0.5 offsets.
            return shift - (AB * (hCount / 2f - p.y - 0.5f) + BC * (wCount / 2f - p.x - 0.5f));
        }

        public Vector2 FullIndexToPosition(int i)
        {
            Point p = FullIndexToPoint(i);
            return PointToPosition(p);
        }

        private Point FullIndexToPoint(int i)
        {
            // Splits a row-major index: with wCount 4, index 9 is x 1, y 2.
            return new Point(i % wCount, i / wCount);
        }
    }
}
