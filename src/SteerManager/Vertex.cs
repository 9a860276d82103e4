/*
 * Holds the grid and node types for a path search over a rectangular area. VertexOpenList is a
 * binary min-heap of Vertex ordered by F (G plus H), with slot 0 holding a placeholder so that the
 * node at index i has children 2i and 2i+1. MapCreater divides a rectangle by a unit length into a
 * column-major array of MapPoint cells, marks a central block as not walkable with a size set by
 * the hero type, and lets callers change a cell's type, passing each change to
 * SteeringManager.Instance.Refresh. Init must run before the other map methods, because they index
 * validMapData. SteeringThreadInfo groups two positions with a callback that takes a Vector3 array
 * and a bool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace SteerManager
{
    public class VertexOpenList
    {
        /// <summary>
        /// The constructor puts a placeholder Vertex at index 0, so the root is at index 1 and the
        /// parent of index i is i/2.
        /// </summary>
        private List<Vertex> _open = new List<Vertex>();

        public MapBound start;
        public MapBound end;

        public VertexOpenList()
        {
            _open.Add(new Vertex());
        }

        public int Count
        {
            // The placeholder is not counted, so a heap with no pushed vertices reports 0.
            get { return _open.Count - 1; }
        }

        /// <summary>
        /// Appends the vertex at the tail and sifts it up while its F is strictly below its
        /// parent's F. Example: F values [_,5,8], push 3 gives [_,5,8,3]; index 3 has parent 1 with
        /// F 5, so they swap, giving [_,3,8,5].
        /// </summary>
        public void Push(Vertex vt)
        {
            _open.Add(vt);

            // With only the placeholder and one vertex there is nothing to compare, so sifting
            // starts once a second vertex is present.
            if (_open.Count > 2)
            {
                int i = _open.Count - 1;

                while (i > 1)
                {
                    // Equal F stops the climb, so a new vertex never passes a parent with the same
                    // cost.
                    if (_open[i].F < _open[i / 2].F)
                    {
                        Vertex v = _open[i];
                        _open[i] = _open[i / 2];
                        _open[i / 2] = v;
                        i = i / 2;
                    }

                    else
                        break;

                }
            }
        }

        /// <summary>
        /// Linear scan over every open vertex; the placeholder in slot 0 is skipped.
        /// </summary>
        public Vertex getVertexByPosition(int x, int y)
        {
            for (int i = 1; i < _open.Count; i++)
            {
                Vertex v = _open[i];
                if (v.x == x && v.y == y)
                    return v;
            }

            return null;
        }

        /// <summary>
        /// Peeks at the root without removing it; returns null when only the placeholder is left.
        /// </summary>
        public Vertex getMinF()
        {
            if (_open.Count >= 2)
                return _open[1];
            return null;
        }

        /// <summary>
        /// Callers must check Count first: on an empty heap, reading index 1 throws. F is read only
        /// while pushing and popping, so a vertex changed while inside the heap keeps its old
        /// position.
        /// </summary>
        public Vertex Pop()
        {
            Vertex vt = _open[1];
            // Moves the last vertex into the root and drops the tail. When the popped vertex is
            // the only one, slot 1 is overwritten with itself and then removed, leaving just the
            // placeholder.
            _open[1] = _open[_open.Count - 1];
            _open.RemoveAt(_open.Count - 1);
            if (_open.Count > 1)
            {
                int i = 1;

                while (i * 2 < _open.Count)
                {
                    // Sift down toward the smaller child.
                    int c = i * 2;
                    if (c + 1 < _open.Count && _open[c + 1].F < _open[c].F)
                        c = c + 1;

                    // Stops once the moved vertex is no larger than its smaller child. Example:
                    // [_,3,8,5] pops 3, 5 moves to the root giving [_,5,8], and 5 is not greater
                    // than 8, so the loop ends.
                    if (_open[i].F > _open[c].F)
                    {
                        Vertex v = _open[i];
                        _open[i] = _open[c];
                        _open[c] = v;
                        i = c;
                    }

                    else
                        break;
                }
            }

            return vt;
        }
    }

    public class MapCreater
    {
        const int MonsterBound = 9;

        const int BuildingBound = 16;

        public bool Initilized { get; private set; }

        /// <summary>
        /// Init stores this value already divided by the unit length, so it is measured in grid
        /// cells.
        /// </summary>
        public float Distance { get; set; }

        public int unit { get; private set; }

        /// <summary>
        /// Edges are in grid cells: left and down are inclusive, right and up exclusive, matching
        /// the array sizes.
        /// </summary>
        int rightEdge, leftEdge, downEdge, upEdge;

        public MapPoint[][] ValidMapData { get { return validMapData; } }

        public int RightEdge
        {
            get { return rightEdge; }
            private set { rightEdge = value; }
        }

        public int LeftEdge
        {
            get { return leftEdge; }
            private set { leftEdge = value; }
        }
        public int DownEdge
        {
            get { return downEdge; }
            private set { downEdge = value; }
        }

        public int UpEdge
        {
            get { return upEdge; }
            private set { upEdge = value; }
        }

        private MapPoint[][] validMapData;

        public MapCreater()
        {
            Initilized = false;
        }

        private int targetBounds;

        /// <summary>
        /// ut sets the size of the blocked central square: 9 cells (3 by 3) for ESCARD_HERO and
        /// SAMURI_HERO, 25 (5 by 5) for CAPTAIN, and 1 for anything else.
        /// </summary>
        public void Init(Rect movableRect, int unitLength, int ut, float distance = 0)
        {
            switch (ut)
            {
                case (int)HeroDesignation.ESCARD_HERO:
                case (int)HeroDesignation.SAMURI_HERO://最大3*3
                    targetBounds = 9;
                    break;
                case (int)HeroDesignation.CAPTAIN://最大5*5
                    targetBounds = 25;
                    break;
                default:
                    targetBounds = 1;
                    break;
            }
            Distance = distance / unitLength;
            unit = unitLength;
            
            // Each rect coordinate is cast to int before the integer division by unit. Example:
            // xMin 0, xMax 100, unit 10 gives LeftEdge 0, RightEdge 10, and 10 columns.
            LeftEdge = (int)movableRect.xMin / unit;
            RightEdge = (int)movableRect.xMax / unit;
            DownEdge = (int)movableRect.yMin / unit;
            UpEdge = (int)movableRect.yMax / unit;


            validMapData = new MapPoint[RightEdge - LeftEdge][];

            for (int i = 0; i < RightEdge - LeftEdge; i++)
            {
                MapPoint mp1 = new MapPoint(0,0,VertexType.Walkable,MapPointState.none);
                validMapData[i] = new MapPoint[UpEdge - DownEdge];
                for (int j = 0; j < upEdge - downEdge; j++)
                {
                    validMapData[i][j] = mp1;
                    validMapData[i][j].isClosed = MapPointState.none;
                }
            }

            for (int i = 0; i < RightEdge - LeftEdge; i++)
            {
                for (int j = 0; j < UpEdge - DownEdge; j++)
                {
                    // Cells store absolute grid coordinates, so array index i corresponds to x = i
                    // + LeftEdge, the inverse of the offsets used by FlushMap and
                    // IsPositionAvalible.
                    validMapData[i][j].x = i + LeftEdge;
                    validMapData[i][j].y = j + DownEdge;
                    validMapData[i][j].type = VertexType.Walkable;
                }
            }
            //自己格子不能走
            int target = (int)Mathf.Sqrt(targetBounds);
                // Center as offsets into the array. Example: edges 0 and 10 with target 3 give
                // centerX 5 and a loop from 5-1=4 up to but not including 5+2=7, so columns 4, 5
                // and 6; with target 1 only the center is covered.
                int centerX = (LeftEdge + RightEdge) / 2 - LeftEdge;
                int centerY = (DownEdge + UpEdge) / 2 - DownEdge;
                for (int i = centerX - Mathf.FloorToInt(target / 2f); i < centerX + Mathf.CeilToInt(target / 2f); i++)
                {
                    for (int j = centerY - Mathf.FloorToInt(target / 2f); j < centerY + Mathf.CeilToInt(target / 2f); j++)
                    {
                        validMapData[i][j].type = VertexType.HardToWalk;
                    }
                }
                // The center cell gets HardToWalk1 to set it apart from the HardToWalk cells
                // around it.
                validMapData[centerX][centerY].type = VertexType.HardToWalk1;

                Initilized = true;
        }


        /// <summary>
        /// Positions outside the grid are ignored without error. The write is locked on the array,
        /// and Refresh runs after the lock is released.
        /// </summary>
        public void FlushMap(MapBound mb, VertexType posType)
        {
            if (valid(mb))
            {
                lock (validMapData)
                {
                    validMapData[mb.x - LeftEdge][mb.y - DownEdge].type = posType;
                }
                SteeringManager.Instance.Refresh(mb, this, posType);
            }
        }
        public void FlushMap(Vector3 pos, VertexType posType)
        {
            // Only the x and y components of the position are used, each divided by unit.
            MapBound mb = new MapBound(pos.x / unit, pos.y / unit);
            if (valid(mb))
            {
                lock (validMapData)
                {
                    validMapData[mb.x - LeftEdge][mb.y - DownEdge].type = posType;
                } 
                SteeringManager.Instance.Refresh(mb, this, posType);
            }
        }

        public bool IsPositionAvalible(Vector3 pos)
        {
            return IsPositionAvalible(GetMapBound(pos));
        }

        public bool IsPositionAvalible(MapBound mb)
        {
            if (valid(mb))
            {
                // Only Walkable counts as available, so both HardToWalk types and positions
                // outside the grid return false.
                return validMapData[mb.x - LeftEdge][mb.y - DownEdge].type == VertexType.Walkable;
            }
            return false;
        }

        public bool valid(MapBound mb)
        {
            return mb.x >= LeftEdge && mb.x < RightEdge && mb.y >= DownEdge && mb.y < UpEdge;
        }

        public bool Valid(MapBound mb, Vector3 pos)
        {
            // True when pos converts to the same cell as mb, using the same conversion as
            // GetMapBound.
            return mb == new MapBound(pos.x / unit, pos.y / unit);
        }

        public MapBound GetMapBound(Vector3 pos)
        {
            return new MapBound(pos.x / unit, pos.y / unit);
        }

        public override string ToString()
        {
            // Reports the number of columns, or 0 before Init has built the array.
            return string.Format("map rect ({0},{1},{2},{3}),map size:{4} creater is {5}",
                LeftEdge,RightEdge,DownEdge,UpEdge,validMapData==null?0:validMapData.Length,GetHashCode());
        }

    }

    public class Vertex
    {
        public int x;
        public int y;
        
        public Vertex Parent;

        private int g;

        private int h;

        /// <summary>
        /// -1 means F has not been computed; the G and H setters reset it to -1 so the next read of
        /// F recomputes g + h.
        /// </summary>
        private int f = -1;

        public VertexType type;

        public Vertex(int x, int y)
        {
            this.x = x;
            this.y = y;

            g = 0;
            h = 0;
            Parent = null;
        }

        public Vertex()
        {
            this.x = 0;
            this.y = 0;

            g = 0;
            h = 0;
            Parent = null;
        }
        public int F
        {
            get
            {
                if (f == -1)
                    f = g + h;

                return f;
            }
        }
        public int H
        {
            get
            {
                return h;
            }
            set
            {
                f = -1;
                h = value;
            }
        }

        public int G
        {
            get
            {
                return g;
            }
            set
            {
                f = -1;
                g = value;
            }
        }

        public float Distance(MapBound mb)
        {
            return new MapBound(x, y).Distance(mb);
        }

        public override string ToString()
        {
            return string.Format("{0},{1},{2},{3}", x, y, h, g);
        }

        /// <summary>
        /// Compares only the coordinates; Parent, costs and type are ignored.
        /// </summary>
        public static bool operator ==(Vertex a, MapBound b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Vertex a, MapBound b)
        {
            return a.x != b.x || a.y != b.y;
        }
    }

    struct SteeringThreadInfo
    {
        public Vector3 start;
        public Vector3 end;
        public Action<Vector3[], bool> callback;

        public SteeringThreadInfo(Vector3 s, Vector3 e, Action<Vector3[], bool> c)
        {
            start = s;
            end = e;
            callback = c;
        }
    }
}
