/*
 * Grid pathfinding over a static cost map. SetMap copies a level grid and marks fixed scene
 * objects as 1, SetMapEnemies stamps enemy cells as 5, and CalculatePath runs a capped A*-style
 * search over those values. Each neighbour step adds its cell value times 1000 to the running
 * cost, so marked cells are avoided rather than forbidden. SetMap must run before the other
 * methods, since they all read map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Pathfinder
{
    public static int[][] map;

    /// <summary>
    /// Both dimensions are sized from the outer length of m, and cells are read as m[x][y], so the
    /// grid is indexed column first and handled as square.
    /// </summary>
    public static void SetMap(int[][] m)
    {
        //Initialize the map.
        map = new int[m.GetLength(0)][];
        for (int i = 0; i < m.GetLength(0); i++)
            map[i] = new int[m.GetLength(0)];

        for (int y = 0; y < map.GetLength(0); y++)
        {
            for (int x = 0; x < map.GetLength(0); x++)
            {
                map[x][y] = m[x][y];
            }
        }


        // get the lever in the map

        GameObject lever = GameObject.Find("Lever");
        // Fixed objects found by name are written as 1 in the copy at their truncated world
        // position.
        if (lever != null)
        {
            // mark the lever position as blocked
            map[(int)lever.transform.position.x][(int)lever.transform.position.y] = 1;
        }

        // exit flips as well
        GameObject exit = GameObject.Find("Exit");
        if (exit != null)
        {
            map[(int)exit.transform.position.x][(int)exit.transform.position.y] = 1;
        }

        GameObject chest = GameObject.Find("Chest");
        if (chest != null)
        {
            map[(int)chest.transform.position.x][(int)chest.transform.position.y] = 1;
        }

        //NPCs
        GameObject NPC_Consumable = GameObject.Find("NPC_Consumable");
        if (NPC_Consumable != null)
        {
            map[(int)NPC_Consumable.transform.position.x][(int)NPC_Consumable.transform.position.y] = 1;
        }
        GameObject NPC_Enchanter = GameObject.Find("NPC_Enchanter");
        if (NPC_Enchanter != null)
        {
            map[(int)NPC_Enchanter.transform.position.x][(int)NPC_Enchanter.transform.position.y] = 1;
        }
        GameObject NPC_Evil = GameObject.Find("NPC_Evil");
        if (NPC_Evil != null)
        {
            map[(int)NPC_Evil.transform.position.x][(int)NPC_Evil.transform.position.y] = 1;
        }
        GameObject NPC_Gamble = GameObject.Find("NPC_Gamble");
        if (NPC_Gamble != null)
        {
            map[(int)NPC_Gamble.transform.position.x][(int)NPC_Gamble.transform.position.y] = 1;
        }
    }

    public static void SetMapEnemies(List<Enemy> ene)
    {
        // Empty or null input returns before clearing, so enemy marks from the previous call stay
        // in place.
        if (ene == null || ene.Count == 0)
            return;

        for (int y = 0; y < map.GetLength(0); y++)
        {
            for (int x = 0; x < map.GetLength(0); x++)
            {
                // Old enemy marks are reset to free before the current positions are stamped as 5.
                if (map[x][y] == 5)
                    map[x][y] = 0;
            }
        }

        foreach (Enemy e in ene)
        {
            map[(int)e.transform.position.x][(int)e.transform.position.y] = 5;
        }
    }

    public static List<Int2> CalculatePath(Int2 start, Int2 end)
    {
        List<Node> open = new List<Node>();
        List<Node> closed = new List<Node>();
        List<Node> path = new List<Node>();

        // The start node gets zero cost and its straight-line estimate; minF holds the node to
        // expand next.
        open.Add(new Node(0, CalculateH(start, end), start, null));

        int iter = 0;
        Node minF = open[0];

        while (true)
        {
            GameManager.instance.iterations++;

            iter++;
            open.Remove(minF);
            closed.Add(minF);

            bool found = false;
            // The search ends once the target cell has been moved onto the closed list.
            foreach (Node n in closed)
            {
                if (n.pos.X == end.X && n.pos.Y == end.Y)
                {
                    found = true;
                }
            }
            if (found)
                break;

            AddAdjacent(minF, ref open, ref closed, end);

            if (open.Count > 0)
            {
                int minValue = 9999999;

                foreach (Node n in open)
                {
                    if (n.F < minValue)
                    {
                        minValue = n.F;
                    }
                }

                // Ties in F go to the first such node in list order.
                foreach (Node n in open)
                {
                    if (n.F == minValue)
                    {
                        minF = n;
                        break;
                    }
                }
            }


            // The cap stops the loop after 26 expansions, so a far target yields a partial route.
            if (iter > 25)
            {
                break;
            }
        }

        // seek end node
        minF = null;
        foreach (Node n in closed)
        {
            if (n.pos.X == end.X && n.pos.Y == end.Y)
            {
                minF = n;
                break;
            }
        }

        // If the target was never reached, the most recently closed node is used as the end of the
        // route.
        if (minF == null)
            minF = closed[closed.Count - 1];

        while (true)
        {
            bool ok = true;

            // The walk follows parent links back to start; the start cell itself and repeated
            // positions are left out.
            if (minF.pos.X == start.X && minF.pos.Y == start.Y)
                ok = false;
            for (int i = 0; i < path.Count; i++)
            {
                if (minF != path[i] && minF.pos.X == path[i].pos.X && minF.pos.Y == path[i].pos.Y)
                    ok = false;
            }

            if (ok)
                path.Add(minF);

            if (minF.pos.X == start.X && minF.pos.Y == start.Y)
                break;

            minF = minF.parent;
        }

        // The list runs from the target toward the start, so the step next to the start comes
        // last.
        List<Int2> positions = new List<Int2>();
        foreach (Node n in path)
        {
            positions.Add(n.pos);
        }

        return positions;
    }

    public static int GetMap(int x, int y)
    {
        int MAP_WIDTH = map.GetLength(0);
        int MAP_HEIGHT = map.GetLength(0);

        // Out-of-range coordinates wrap around; with a width of 10, x = -1 gives 10-1-0 = 9 and x
        // = 10 gives 0.
        if (x < 0) //Normalize X coordinates if we try to get an element off the map
            x = MAP_WIDTH - 1 - ((-1 * x - 1) % MAP_WIDTH);
        if (x > MAP_WIDTH - 1)
            x %= MAP_WIDTH;
        if (y < 0) //Normalize Y coordinates if we try to get an element off the map
            y = MAP_HEIGHT - 1 - ((-1 * y - 1) % MAP_HEIGHT);
        if (y > MAP_HEIGHT - 1)
            y %= MAP_HEIGHT;

        return map[x][y];
    }

    public static int CalculateH(Int2 s, Int2 e) // start end
    {
        // the distance
        int cat, cat2;
        // Straight-line distance truncated to an int: (0,0) to (3,4) gives 5, while (0,0) to (1,1)
        // gives 1.
        cat = (s.X - e.X) * (s.X - e.X);
        cat2 = (s.Y - e.Y) * (s.Y - e.Y);

        return (int)Math.Sqrt(cat + cat2);
    }

    public static void AddAdjacent(Node n, ref List<Node> open, ref List<Node> closed, Int2 end)
    {
        // Only the four orthogonal neighbours are tried. The first argument adds the neighbour's
        // cell value times 1000 to the parent's cost, so a free cell (0) adds nothing, a 1 adds
        // 1000 and an enemy cell (5) adds 5000.
        Add(new Node(n.G + (GetMap(n.pos.X - 1, n.pos.Y) * 1000), CalculateH(new Int2(n.pos.X - 1, n.pos.Y), end), new Int2(n.pos.X - 1, n.pos.Y), n), ref open, ref closed);
        Add(new Node(n.G + (GetMap(n.pos.X + 1, n.pos.Y) * 1000), CalculateH(new Int2(n.pos.X + 1, n.pos.Y), end), new Int2(n.pos.X + 1, n.pos.Y), n), ref open, ref closed);
        Add(new Node(n.G + (GetMap(n.pos.X, n.pos.Y - 1) * 1000), CalculateH(new Int2(n.pos.X, n.pos.Y - 1), end), new Int2(n.pos.X, n.pos.Y - 1), n), ref open, ref closed);
        Add(new Node(n.G + (GetMap(n.pos.X, n.pos.Y + 1) * 1000), CalculateH(new Int2(n.pos.X, n.pos.Y + 1), end), new Int2(n.pos.X, n.pos.Y + 1), n), ref open, ref closed);
    }

    public static void Add(Node n, ref List<Node> open, ref List<Node> closed)
    {
        // Positions already closed are never reopened.
        foreach (Node node in closed)
        {
            if (node.pos.X == n.pos.X && node.pos.Y == n.pos.Y)
                return;
        }

        //Check if its already on the open list and if its smaller than the new node.
        List<Node> copys = new List<Node>();
        foreach (Node node in open)
        {
            if (node.pos.X == n.pos.X && node.pos.Y == n.pos.Y)
                copys.Add(node);
        }

        if (copys.Count >= 1)
        {
            // When the position is already open, the newer node replaces it only if its cost is
            // strictly lower; otherwise the newer node is dropped.
            if (copys[0].G > n.G)
            {
                //The open list's node has a greater G value than the new one.
                open.Remove(copys[0]);
                open.Add(n);
            }
        }
        else
        {
            open.Add(n);
        }
    }
}
