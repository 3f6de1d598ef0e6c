/*
 * Path-search node whose cost F is G plus H; CompareTo orders nodes by ascending F, and Parent
 * links each node back along the route it was reached by.
 */
using System;
using System.Drawing;

//分割后的一个节点
public class PathNode : IComparable<PathNode>
{
    public int G;//起始点到当前点的移动量
    public Point Position;
    public int H;//当前点到终点的移动量 
    public PathNode Parent;
    public int F//组成的代价函数
    {
        get { return this.G + this.H; }
    }

    public PathNode(Point pos)
    {
        this.Position = pos;
        this.Parent = null;
        this.G = 0; 
        this.H = 0;
    }

    public override string ToString()
    {
        return Position.ToString();
    }
    public int CompareTo(PathNode other)
    {
        return F - other.F;
    }
}
