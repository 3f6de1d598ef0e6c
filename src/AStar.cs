using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

//栅格地图上的A*路径规划, 808*448的场地分成4*4的格子
public class AStar
{
    public Point Start;
    public Point End;

    private const int width = 202;
    private const int height = 112;
    private const float cellSize = 4f;
    private const float robotHalfWidth = 20f; // 障碍物向外扩展半个车宽
    private const float robotDistance = 40f; // 与其他机器人保持的距离, 同InOtherPosition
    private int[,] obstacleMap = new int[width, height]; // 障碍物和场地边缘, 不随机器人变化
    private int[,] map = new int[width, height]; // 0 可走, 1 不可走

    public AStar()
    {
        List<RectangleF> blocks = ObstacleBlocks();
        for (int x = 0; x < width; x++)
        {
            for (int z = 0; z < height; z++)
            {
                obstacleMap[x, z] = (x == 0 || z == 0 || x == width - 1 || z == height - 1) ? 1 : 0;
                foreach (RectangleF block in blocks)
                {
                    if (x * cellSize >= block.Left - robotHalfWidth && x * cellSize <= block.Right + robotHalfWidth &&
                        z * cellSize >= block.Top - robotHalfWidth && z * cellSize <= block.Bottom + robotHalfWidth)
                    {
                        obstacleMap[x, z] = 1;
                    }
                }
            }
        }
    }

    //ObstacleLines中相邻的两条边线围成一个障碍物, x和z的范围
    public static List<RectangleF> ObstacleBlocks()
    {
        ObstacleLines obslines = new ObstacleLines();
        obslines.InitObstacleLines();
        List<RectangleF> blocks = new List<RectangleF>();
        for (int i = 0; i + 1 < obslines.obstaclelines.Count; i += 2)
        {
            LinesClass a = obslines.obstaclelines[i];
            LinesClass b = obslines.obstaclelines[i + 1];
            float[] xs = { a.linestart.X, a.lineend.X, b.linestart.X, b.lineend.X };
            float[] zs = { a.linestart.Y, a.lineend.Y, b.linestart.Y, b.lineend.Y };
            blocks.Add(RectangleF.FromLTRB(xs.Min(), zs.Min(), xs.Max(), zs.Max()));
        }
        return blocks;
    }

    //障碍物地图加上队友和两个敌人周围的圆
    public void InitMap(float fx, float fz, float e1x, float e1z, float e2x, float e2z)
    {
        Array.Copy(obstacleMap, map, obstacleMap.Length);
        float[,] robots = { { fx, fz }, { e1x, e1z }, { e2x, e2z } };
        for (int r = 0; r < 3; r++)
        {
            for (int x = 0; x < width; x++)
            {
                for (int z = 0; z < height; z++)
                {
                    float dx = x * cellSize - robots[r, 0];
                    float dz = z * cellSize - robots[r, 1];
                    if (dx * dx + dz * dz < robotDistance * robotDistance)
                    {
                        map[x, z] = 1;
                    }
                }
            }
        }
    }

    //地图外的格子也不可走
    public int GetNodeValue(int x, int z)
    {
        if (x < 0 || z < 0 || x >= width || z >= height)
        {
            return 1;
        }
        return map[x, z];
    }

    //八邻域A*, 直走代价10, 斜走14; 返回从Start到End的路径, 到不了时为空
    public List<PathNode> FindPath()
    {
        List<PathNode> path = new List<PathNode>();
        if (GetNodeValue(End.X, End.Y) != 0 || Start.X < 0 || Start.Y < 0 || Start.X >= width || Start.Y >= height)
        {
            return path;
        }
        PathNode[,] nodes = new PathNode[width, height];
        bool[,] closed = new bool[width, height];
        List<PathNode> openList = new List<PathNode>();
        nodes[Start.X, Start.Y] = new PathNode(Start) { H = Distance(Start, End) };
        openList.Add(nodes[Start.X, Start.Y]);
        while (openList.Count > 0)
        {
            PathNode curr = openList.Min();
            openList.Remove(curr);
            if (curr.Position == End)
            {
                for (PathNode node = curr; node != null; node = node.Parent)
                {
                    path.Insert(0, node);
                }
                return path;
            }
            closed[curr.Position.X, curr.Position.Y] = true;
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dz = -1; dz <= 1; dz++)
                {
                    int nx = curr.Position.X + dx;
                    int nz = curr.Position.Y + dz;
                    if ((dx == 0 && dz == 0) || GetNodeValue(nx, nz) != 0 || closed[nx, nz])
                    {
                        continue;
                    }
                    int g = curr.G + (dx != 0 && dz != 0 ? 14 : 10);
                    PathNode next = nodes[nx, nz];
                    if (next == null)
                    {
                        next = new PathNode(new Point(nx, nz)) { H = Distance(new Point(nx, nz), End) };
                        nodes[nx, nz] = next;
                        openList.Add(next);
                    }
                    else if (g >= next.G)
                    {
                        continue;
                    }
                    next.G = g;
                    next.Parent = curr;
                }
            }
        }
        return path;
    }

    //八邻域下的最短代价估计
    private int Distance(Point a, Point b)
    {
        int dx = Math.Abs(a.X - b.X);
        int dz = Math.Abs(a.Y - b.Y);
        return 10 * (dx + dz) - 6 * Math.Min(dx, dz);
    }
}
