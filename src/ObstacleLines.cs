/*
 * Builds a fixed list of 2D boundary segments for the obstacles in one map plane.
 * InitObstacleLines must run before obstaclelines is read, because the list starts empty. Calling
 * it again appends a second copy of every segment.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Drawing;

public class ObstacleLines
{

	public void InitObstacleLines()
	{
		//左区域
		LinesClass l1 = new LinesClass();
		// The left bars get only their two long sides, 20 apart, with no end segments.
		l1.InitLine(new PointF(0, 328), new PointF(100, 328));
		obstaclelines.Add(l1);
		LinesClass l2 = new LinesClass();//长条
		l2.InitLine(new PointF(0, 348), new PointF(100, 348));
		obstaclelines.Add(l2);
		LinesClass l3 = new LinesClass();//长条
		l3.InitLine(new PointF(150, 0), new PointF(150, 100));
		obstaclelines.Add(l3);
		LinesClass l4 = new LinesClass();//长条
		l4.InitLine(new PointF(170, 0), new PointF(170, 100));
		obstaclelines.Add(l4);
		//中间区域
		//1
		LinesClass c1 = new LinesClass();
		c1.InitLine(new PointF(354, 344.5f), new PointF(454, 344.5f));
		obstaclelines.Add(c1);
		LinesClass c2 = new LinesClass();
		c2.InitLine(new PointF(354, 364.5f), new PointF(454, 364.5f));
		obstaclelines.Add(c2);
		//2
		LinesClass c3 = new LinesClass();
		c3.InitLine(new PointF(354, 93.5f), new PointF(454, 93.5f));
		obstaclelines.Add(c3);
		LinesClass c4 = new LinesClass();
		c4.InitLine(new PointF(354, 113.5f), new PointF(454, 113.5f));
		obstaclelines.Add(c4);
		//右区域
		//重复左区域
		LinesClass r1 = new LinesClass();
		// The right bars are the left ones turned half a turn about (404, 224): l1 at y 328 maps
		// to 448 - 328 = 120, which is r2, and its x range 0..100 maps to 808..708.
		r1.InitLine(new PointF(708, 100), new PointF(808, 100));
		obstaclelines.Add(r1);
		LinesClass r2 = new LinesClass();
		r2.InitLine(new PointF(708, 120), new PointF(808, 120));
		obstaclelines.Add(r2);
		LinesClass r3 = new LinesClass();
		r3.InitLine(new PointF(638, 348), new PointF(638, 448));
		obstaclelines.Add(r3);
		LinesClass r4 = new LinesClass();
		r4.InitLine(new PointF(658, 348), new PointF(658, 448));
		obstaclelines.Add(r4);



		// These end segments close the two center strips into rectangles 100 wide and 20 tall, for
		// example 354..454 by 344.5..364.5.
		LinesClass a1 = new LinesClass();
		a1.InitLine(new PointF(354, 344.5f), new PointF(354, 364.5f));
		obstaclelines.Add(a1);
		LinesClass a2 = new LinesClass();
		a2.InitLine(new PointF(454, 344.5f), new PointF(454, 364.5f));
		obstaclelines.Add(a2);
		LinesClass a3 = new LinesClass();
		a3.InitLine(new PointF(354, 93.5f), new PointF(354, 113.5f));
		obstaclelines.Add(a3);
		LinesClass a4 = new LinesClass();
		a4.InitLine(new PointF(454, 93.5f), new PointF(454, 113.5f));
		obstaclelines.Add(a4);
	}
	public List<LinesClass> obstaclelines = new List<LinesClass>();
}
