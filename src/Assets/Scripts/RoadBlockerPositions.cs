/*
 * Hands out the positions of the listed objects in turn, wrapping after the last.
 */
namespace game
{
	using System.Collections.Generic;
    using UnityEngine;

	public class RoadBlockerPositions : MonoBehaviour
	{
		public List<GameObject> positions;
		private int current_pos = -1;
		public Vector3 getNextPosition()
		{
			// current_pos starts at -1, so the first call returns index 0. With three positions
			// the calls return 0, 1, 2, 0 and so on. The list must not be empty, because the
			// modulo needs a nonzero Count.
			current_pos = (current_pos + 1) % positions.Count;
			return positions[current_pos].transform.position;
		}
	}
}
