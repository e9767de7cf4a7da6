/*
 * Waypoint graph node holding a position, a neighbour list, scratch fields for breadth-first
 * searches and two danger flags. super_danger overrides the ordinary flag: setDanger cannot clear
 * danger while super_danger is set, and setSuperDanger sets or clears both.
 */
using UnityEngine;
using System.Collections.Generic;

namespace game
{
    public class Point
    { // перемещено из CWaypoins, чтобы пользоваться из CObjectConfig
        public List<Point> childs;
        private Vector3 const_position;
        public int point_number;
        /// <summary>
        /// Search depth written by CWaypoins; the value -1 or int.MaxValue means not reached.
        /// </summary>
        public int search_type;
        /// <summary>
        /// Predecessor toward the point a search started from.
        /// </summary>
        public Point search_parent;
        private bool danger;
        private bool super_danger;
        public Vector3 position
        {
            get
            {
                return const_position;
            }
            set
            {
                const_position = value;
            }
        }

        public Point()
        {
            const_position = new Vector3(0, 0, 0);
            point_number = 0;
            danger = false;
            super_danger = false;
            search_type = 0;
            search_parent = null;
            childs = new List<Point>();
        }
        public Point(Vector3 pos, int number)
        {
            const_position = pos;
            point_number = number;
            danger = false;
            super_danger = false;
            search_type = 0;
            search_parent = null;
            childs = new List<Point>();
        }
        /// <summary>
        /// True for zero or one neighbour.
        /// </summary>
        public bool isListNode()
        {
            if (childs.Count > 1)
                return false;
            return true;
        }

        public bool isDanger()
        {
            return danger || super_danger;
        }
        public void setDanger(bool b)
        {
            // Example: with super_danger true, setDanger(false) still leaves danger true.
            danger = b || super_danger;
        }
        public void setSuperDanger(bool b)
        {
            super_danger = b;
            danger = b;
        }
    }
}
