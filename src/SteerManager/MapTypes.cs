using UnityEngine;

namespace SteerManager
{
    /// <summary>
    /// A grid cell; the float constructor floors world units already divided by the cell size.
    /// </summary>
    public struct MapBound
    {
        public int x;
        public int y;

        public MapBound(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public MapBound(float x, float y)
        {
            this.x = Mathf.FloorToInt(x);
            this.y = Mathf.FloorToInt(y);
        }

        public static bool operator ==(MapBound a, MapBound b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(MapBound a, MapBound b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Euclidean distance in cells.
        /// </summary>
        public float Distance(MapBound mb)
        {
            float dx = x - mb.x;
            float dy = y - mb.y;
            return Mathf.Sqrt(dx * dx + dy * dy);
        }
    }

    public enum VertexType
    {
        Walkable,
        HardToWalk,
        HardToWalk1,
    }

    public enum MapPointState
    {
        none,
    }

    public struct MapPoint
    {
        public int x;
        public int y;
        public VertexType type;
        public MapPointState isClosed;

        public MapPoint(int x, int y, VertexType type, MapPointState isClosed)
        {
            this.x = x;
            this.y = y;
            this.type = type;
            this.isClosed = isClosed;
        }
    }

    /// <summary>
    /// Told of every cell change on a map; no path requests exist here to redo.
    /// </summary>
    public class SteeringManager
    {
        private static SteeringManager instance;

        public static SteeringManager Instance
        {
            get
            {
                if (instance == null)
                    instance = new SteeringManager();
                return instance;
            }
        }

        public void Refresh(MapBound mb, MapCreater map, VertexType type)
        {
            SteerDebug.LogFormat("cell ({0},{1}) is now {2} on {3}", mb.x, mb.y, type, map);
        }
    }
}
