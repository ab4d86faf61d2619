/*
 * Plans paths for AI players over a grid laid on the level's ground. Awake publishes the instance,
 * and init marks cells blocked by solid colliders. findPath builds that grid on its first call,
 * maps both endpoints to cells and runs an A* search with eight-way moves. It then returns the
 * centres of the cells between the endpoints, followed by the exact destination. drawPath shows a
 * returned path on the optional line renderer.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds walkable paths across the level for AI players: the level's ground (gridOrigin, gridSize
/// cells of cellSize) is a grid whose cells are blocked where a solid collider without health stands
/// (walls, rocks); an A* search over the free cells gives the waypoints.
/// </summary>
public class Pathfinder : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; when several Pathfinders exist, the last one to wake is the one returned.
    /// </summary>
    private static Pathfinder instance;
    public static Pathfinder Instance { get { return instance; } }

    public Vector3 gridOrigin;
    public int gridSizeX = 100;
    public int gridSizeZ = 100;
    public float cellSize = 1f;
    // Shows the last path found, when set.
    public LineRenderer pathRenderer;

    /// <summary>
    /// Indexed [x, z]. It stays null until init runs and is built only once, so obstacles added or
    /// moved later are not seen unless init is called again.
    /// </summary>
    private bool[,] _blocked;

    void Awake()
    {
        instance = this;
    }

    /// <summary>Marks the cells that solid obstacles stand on.</summary>
    public void init()
    {
        _blocked = new bool[gridSizeX, gridSizeZ];
        int terrain = LayerMask.NameToLayer("TerrainPlane");
        for (int x = 0; x < gridSizeX; x++)
        {
            for (int z = 0; z < gridSizeZ; z++)
            {
                // Each probe sphere has a radius of half a cell and sits half a unit above the
                // cell centre. With cellSize 1, a collider reaching within 0.5 of that point
                // blocks the whole cell.
                foreach (Collider collider in Physics.OverlapSphere(cellCenter(x, z) + Vector3.up * 0.5f, cellSize * 0.5f))
                {
                    // Triggers, the terrain plane and anything with a HealthHandler, such as
                    // players and enemies, never block a cell.
                    if (!collider.isTrigger && collider.gameObject.layer != terrain && collider.GetComponent<HealthHandler>() == null)
                    {
                        _blocked[x, z] = true;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The waypoints from one point to the other through free cells, the last being the destination;
    /// an empty list when no path is found within maxIterations expanded cells.
    /// </summary>
    public List<Vector3> findPath(Vector3 from, Vector3 to, int maxIterations)
    {
        if (_blocked == null)
        {
            init();
        }
        List<Vector3> path = new List<Vector3>();
        int sx, sz, tx, tz;
        if (!toCell(from, out sx, out sz) || !toCell(to, out tx, out tz))
        {
            return path;
        }

        Dictionary<int, int> cameFrom = new Dictionary<int, int>();
        Dictionary<int, float> cost = new Dictionary<int, float>();
        List<int> open = new List<int>();
        // A cell's key is x * gridSizeZ + z. With gridSizeZ 100, cell (3, 7) has key 307; key /
        // gridSizeZ gives x back and key % gridSizeZ gives z.
        int start = sx * gridSizeZ + sz;
        int goal = tx * gridSizeZ + tz;
        cost[start] = 0f;
        open.Add(start);
        // If the open list empties or maxIterations expansions pass before the goal is reached,
        // the loop ends and the empty path is returned.
        for (int iteration = 0; open.Count > 0 && iteration < maxIterations; iteration++)
        {
            // Linear scan for the lowest cost plus heuristic; on a tie the earlier cell in the
            // list wins.
            int best = 0;
            for (int i = 1; i < open.Count; i++)
            {
                if (cost[open[i]] + heuristic(open[i], goal) < cost[open[best]] + heuristic(open[best], goal))
                {
                    best = i;
                }
            }
            int current = open[best];
            open.RemoveAt(best);
            if (current == goal)
            {
                // Walks back from the goal's predecessor and inserts each cell at the front,
                // leaving out the start and goal cells. When start and goal share a cell, the path
                // holds only the destination.
                for (int cell = cameFrom.ContainsKey(goal) ? cameFrom[goal] : start; cell != start; cell = cameFrom[cell])
                {
                    path.Insert(0, cellCenter(cell / gridSizeZ, cell % gridSizeZ));
                }
                path.Add(to);
                return path;
            }
            int cx = current / gridSizeZ, cz = current % gridSizeZ;
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dz = -1; dz <= 1; dz++)
                {
                    int nx = cx + dx, nz = cz + dz;
                    if ((dx == 0 && dz == 0) || nx < 0 || nz < 0 || nx >= gridSizeX || nz >= gridSizeZ || _blocked[nx, nz])
                    {
                        continue;
                    }
                    // No corner cutting past a blocked cell.
                    if (dx != 0 && dz != 0 && (_blocked[cx + dx, cz] || _blocked[cx, cz + dz]))
                    {
                        continue;
                    }
                    int next = nx * gridSizeZ + nz;
                    // A diagonal step costs about the square root of two. A cell reached more
                    // cheaply is updated and put back in the open list, even if it was already
                    // expanded.
                    float nextCost = cost[current] + ((dx != 0 && dz != 0) ? 1.4142f : 1f);
                    float known;
                    if (!cost.TryGetValue(next, out known) || nextCost < known)
                    {
                        cost[next] = nextCost;
                        cameFrom[next] = current;
                        if (!open.Contains(next))
                        {
                            open.Add(next);
                        }
                    }
                }
            }
        }
        return path;
    }

    public void drawPath(List<Vector3> path)
    {
        if (pathRenderer == null || path == null)
        {
            return;
        }
        pathRenderer.positionCount = path.Count;
        pathRenderer.SetPositions(path.ToArray());
    }

    private float heuristic(int cell, int goal)
    {
        float dx = cell / gridSizeZ - goal / gridSizeZ;
        float dz = cell % gridSizeZ - goal % gridSizeZ;
        // Straight-line distance in cells: from (0, 0) to (3, 4) it is 5.
        return Mathf.Sqrt(dx * dx + dz * dz);
    }

    private Vector3 cellCenter(int x, int z)
    {
        return gridOrigin + new Vector3((x + 0.5f) * cellSize, 0f, (z + 0.5f) * cellSize);
    }

    private bool toCell(Vector3 position, out int x, out int z)
    {
        // FloorToInt keeps points just before gridOrigin negative, so they fall outside the grid
        // and findPath returns an empty path.
        x = Mathf.FloorToInt((position.x - gridOrigin.x) / cellSize);
        z = Mathf.FloorToInt((position.z - gridOrigin.z) / cellSize);
        return x >= 0 && z >= 0 && x < gridSizeX && z < gridSizeZ;
    }
}
