/*
 * Groups 2D points into a fixed number of clusters by assigning each point to its nearest center
 * and moving each center to the mean of its points, stopping once the new centers match the
 * previous ones. KMeansAlgorithm seeds and drives the loop, CalcAndGetNewCenters does one
 * assign-and-average pass, and ComparisonPoints decides when the centers have settled; results
 * come back as a Model.
 */
using System.Collections.Generic;
using System.Drawing;
using System;
using System.Linq;

public class KMeans
{
    public Model KMeansAlgorithm(List<PointF> pList, int NumberOfCenter)
    {
        // With no more points than centers, no iteration runs: each point becomes its own center
        // and cluster, and extra slots repeat the last point, so 2 points and 4 centers give p0,
        // p1, p1, p1; an empty list gives all (0,0).
        if (pList.Count <= NumberOfCenter)
        {
            List<PointF> pCenter1 = new List<PointF>();
            Dictionary<int, List<PointF>> result1 = new Dictionary<int, List<PointF>>();
            if (pList.Count > 0)
            {
                for (int i = 0; i < pList.Count; i++)
                {
                    pCenter1.Add(pList[i]);
                    if (!result1.ContainsKey(i))
                        result1[i] = new List<PointF>();
                    result1[i].Add(pList[i]);
                }
                for (int i = pList.Count; i < NumberOfCenter; i++)
                {
                    pCenter1.Add(pList[pList.Count - 1]);
                    if (!result1.ContainsKey(i))
                        result1[i] = new List<PointF>();
                    result1[i].Add(pList[pList.Count - 1]);
                }
            }
            else
            {
                for (int i = 0; i < NumberOfCenter; i++)
                {
                    pCenter1.Add(new PointF(0, 0));
                    if (!result1.ContainsKey(i))
                        result1[i] = new List<PointF>();
                    result1[i].Add(new PointF(0, 0));
                }
            }

            return new Model() { CenterPoints = pCenter1, Result = result1 };
        }

        // The seeds are simply the first NumberOfCenter points in list order.
        var pCenter = pList.Take(NumberOfCenter).ToList();
        while (true)
        {
            var newModel = CalcAndGetNewCenters(pList, pCenter);//更新一下当前点的相对集合情况
            if (ComparisonPoints(newModel.CenterPoints, pCenter))//如果运行结果和上次相同，则结束并且返回
                return newModel;
            pCenter = newModel.CenterPoints;//如果不相同，则更新
        }
    }

    private static bool ComparisonPoints(List<PointF> p1, List<PointF> p2)
    {
        // Points compare by their formatted X,Y text, ignoring order, and the counts must be
        // equal.
        var tmp1 = p1.Select(x => string.Format("{0},{1}", x.X, x.Y)).ToList();
        var tmp2 = p2.Select(x => string.Format("{0},{1}", x.X, x.Y)).ToList();
        return tmp1.All(tmp2.Contains) && tmp2.Count() == tmp1.Count();
    }

    /// <summary>
    /// A center that no point picks gets no entry in ret, so the returned center list can be
    /// shorter than pCenters, and later passes then use fewer centers.
    /// </summary>
    private static Model CalcAndGetNewCenters(List<PointF> pList, List<PointF> pCenters)
    {
        var count = pCenters.Count;
        Dictionary<int, List<PointF>> ret = new Dictionary<int, List<PointF>>();
        for (int i = 0; i < pList.Count; i++)//一个点一个点地找，根据距离依次纳入聚类中心类中
        {
            List<double> allDis = new List<double>();
            for (int j = 0; j < count; j++)
            {
                allDis.Add(CalcDistence(pCenters[j], pList[i]));//所有聚类中心纳入距离队列中
            }
            // IndexOf on the minimum sends ties to the lowest center index.
            var newindex = allDis.IndexOf(allDis.Min());//找到最近一个类中心，
            if (!ret.ContainsKey(newindex))//使用字典保存映射情况
                ret[newindex] = new List<PointF>();
            ret[newindex].Add(pList[i]);//然后放进去。
        }
        //加入完毕，重新计算心
        List<PointF> nPCenter = new List<PointF>();
        // Each new center is the mean of its points, so (0,0) and (2,4) give (1,2).
        foreach(var n in ret)
        {
            if (n.Value != null && n.Value.Count > 0)
                nPCenter.Add(new PointF(n.Value.Sum(x => x.X) / n.Value.Count, n.Value.Sum(x => x.Y) / n.Value.Count));
        }
        return new Model() { CenterPoints = nPCenter, Result = ret };
    }

    private static double CalcDistence(PointF p1,PointF p2)
    {
        return Math.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y));//勾股定理
    }
}
