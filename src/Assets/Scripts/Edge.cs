/*
 * Stores an undirected link between two point indices with the smaller index in start, compares
 * edges regardless of direction and checks whether both ends fall in a half-open index range.
 */
namespace game
{

    [System.Serializable]
    public struct Edge
    {
        public int start;
        public int end;
        /// <summary>
        /// The constructor orders the ends, so Edge(5, 2) and Edge(2, 5) both store start 2 and end
        /// 5; equal ends are stored unchanged.
        /// </summary>
        public Edge(int s, int e)
        {
            if (s < e)
            {
                start = s;
                end = e;
            }
            else
            {
                start = e;
                end = s;
            }
        }

        /// <summary>
        /// Edges match when the ends agree in the same order or swapped, so (2,5) equals (5,2) even
        /// if the public fields were set directly without ordering.
        /// </summary>
        public bool Equal(Edge other)
        {
            if (end != other.end)
            {
                if (start != other.end)
                {
                    return false;
                }
                else if (end != other.start)
                {
                    return false;
                }
            }
            else if (start != other.start)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// The range is [min, max): with min 0 and max 4, index 4 counts as out of range and index
        /// 3 does not.
        /// </summary>
        public bool outOfRange(int min, int max)
        {
            if (start < min)
            {
                return true;
            }
            else if (start >= max)
            {
                return true;
            }
            else if (end < min)
            {
                return true;
            }
            else if (end >= max)
            {
                return true;
            }
            return false;
        }
    }
}
