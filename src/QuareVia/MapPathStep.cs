/*
 * A single grid cell used as a node by the PathList search. Equality and hashing use only the Int2
 * position, so the visited set treats two steps reaching the same cell as one, whatever their cost
 * or predecessor. GetNeighbors offers all eight surrounding cells, and DistanceTo gives the
 * remaining distance to the target.
 */
using UnityEngine;

namespace QuareVia
{
    internal class MapPathStep : PathStep
    {
        public MapPathStep(Int2 pos, MapPathStep lastStep, float cost) : base(lastStep, cost)
        {
            this.pos = pos;
        }

        public Int2 pos { get; private set; }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            return pos == (obj as MapPathStep).pos;
        }

        public override int GetHashCode()
        {
            return pos.GetHashCode();
        }

        public override PathStep[] GetNeighbors()
        {
            // Neighbors are built with no bounds or blocking checks. FindPath filters them through
            // its valid callback and its maxCost limit.
            PathStep[] neighbors = new PathStep[8];
            neighbors[0] = new MapPathStep(pos + Int2.UP, this, 1f);
            neighbors[1] = new MapPathStep(pos + Int2.DOWN, this, 1f);
            neighbors[2] = new MapPathStep(pos + Int2.LEFT, this, 1f);
            neighbors[3] = new MapPathStep(pos + Int2.RIGHT, this, 1f);
            // Diagonal moves cost Int2.DISTANCE_DIAGONAL, while straight moves cost 1.
            neighbors[4] = new MapPathStep(pos + Int2.UP_LEFT, this, Int2.DISTANCE_DIAGONAL);
            neighbors[5] = new MapPathStep(pos + Int2.UP_RIGHT, this, Int2.DISTANCE_DIAGONAL);
            neighbors[6] = new MapPathStep(pos + Int2.DOWN_LEFT, this, Int2.DISTANCE_DIAGONAL);
            neighbors[7] = new MapPathStep(pos + Int2.DOWN_RIGHT, this, Int2.DISTANCE_DIAGONAL);
            return neighbors;
        }

        public override float DistanceTo(PathStep target)
        {
            if (target is MapPathStep)
            {
                return pos.PathDistanceTo((target as MapPathStep).pos);
            }
            // A target of another step type is logged and returns distance 0, which FindPath would
            // read as within any positive proximity.
            Debug.LogError("DistanceTo path target not " + GetType().Name);
            return 0;
        }
    }
}
