/*
 * Carries KMeans output: the centers and, keyed by center index, the points in each cluster.
 */
using System.Collections.Generic;
using System.Drawing;

public class Model
{
    public List<PointF> CenterPoints { get; set; }
    public Dictionary<int, List<PointF>> Result { get; set; }
}
