/*
 * Holds one obstacle boundary segment as its start and end points.
 */
using UnityEngine;
using System.Drawing;

//障碍物所对应的边界线
public class LinesClass 
{
	public void InitLine(PointF start,PointF end)//初始化
	{
		linestart = start;
		lineend = end;
	}
	public PointF linestart;
	public PointF lineend;
}
