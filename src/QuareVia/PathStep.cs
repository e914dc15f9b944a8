using System.Collections.Generic;
using UnityEngine;

namespace QuareVia
{
    /// <summary>
    /// cost is the cost of the single move into this step, not the running total; previous links
    /// back towards the start.
    /// </summary>
    public abstract class PathStep
    {
        public abstract PathStep[] GetNeighbors();
        public abstract float DistanceTo(PathStep target);

        protected PathStep(PathStep lastStep, float newCost)
        {
            previous = lastStep;
            cost = newCost;
        }

        public PathStep previous { get; private set; }
        public float cost { get; private set; }
    }

    public class PathList
    {
        public delegate bool ValidStep(PathStep step);

        #region Constants

        const int HEAP_INIT_SIZE = 16;

        #endregion

        #region Constructors

        /// <summary>
        /// The total is this step's cost plus the previous path's total, e.g. 2.4 + 1.4 for a
        /// diagonal = 3.8. The start step's own cost is included.
        /// </summary>
        public PathList(PathList previous, PathStep step)
        {
            lastStep = step;
            totalCost = step.cost;
            if (previous != null)
            {
                totalCost += previous.totalCost;
            }
        }

        public PathList(PathStep step) : this(null, step)
        {
        }

        #endregion
        #region Accessors

        /// <summary>
        /// The last item in the path.
        /// </summary>
        public PathStep lastStep { get; private set; }

        /// <summary>
        /// The total cost for this path.
        /// </summary>
        public double totalCost { get; private set; }

        #endregion
        #region Static

        /// <summary>
        /// Identify the least cost path to the destination.
        /// </summary>
        /// <param name="start">
        /// The starting path and step to search from.
        /// </param>
        /// <param name="destination">
        /// The target step to reach.
        /// </param>
        /// <param name="maxCost">
        /// If greater than 0 used to place a limit on the maximum 
        /// cost of paths generated during search.
        /// </param>
        /// <param name="valid">
        /// If not null this function must return true for any step 
        /// in the path.
        /// </param>
        /// <param name="proximity">
        /// If greater than 0 any step within
        /// this distance is considered a match for path search.
        /// </param>
        public static PathList FindPath(PathStep start, PathStep destination,
                float maxCost, ValidStep valid, float proximity)
        {
            // A null start or destination logs an error and returns null rather than throwing.
            if (start == null || destination == null)
            {
                Debug.LogError("Path parameter invalid");
                return null;
            }

            // The visited set depends on the steps' Equals and GetHashCode, so a step type must
            // compare by its identity, for example by grid position.
            HashSet<PathStep> steps = new HashSet<PathStep>();
            PathHeap heap = new PathHeap(HEAP_INIT_SIZE);
            PathList nearest = null;
            float nearestDistance = 0f;

            // Search for shortest path to target.
            heap.Add(null, start);
            while (!heap.isEmpty)
            {
                PathList path = heap.Remove();
                // A step is expanded only the first time it is removed; later paths to it are
                // dropped, so the order in which PathHeap removes paths decides which route is
                // kept.
                if (steps.Contains(path.lastStep))
                {
                    // Step already visited.
                    continue;
                }
                // An exact match is checked before proximity, so it always wins over a nearby
                // step.
                if (path.lastStep.Equals(destination))
                {
                    // Destination reached.
                    return path;
                }

                // Check proximity against target
                float distance = path.lastStep.DistanceTo(destination);
                // A proximity of 0 or less disables near matches; otherwise the first path removed
                // within that distance is returned.
                if (proximity > 0 && distance <= proximity)
                {
                    return path;
                }

                // Check nearest to target seen
                if (nearest == null || distance < nearestDistance)
                {
                    nearest = path;
                    nearestDistance = distance;
                }

                // Search new steps
                steps.Add(path.lastStep);
                foreach (PathStep step in path.lastStep.GetNeighbors())
                {
                    // Evaluate total cost
                    double stepCost = path.totalCost + step.cost;

                    // Add new steps
                    if ((maxCost <= 0) || (stepCost <= maxCost))
                    {
                        // Add step to heap
                        if ((valid == null) || (valid(step)))
                        {
                            heap.Add(path, step);
                        }
                    }
                }
            }

            // Return the shortest path to destination.
            return nearest;
        }

        #endregion
    }
}
