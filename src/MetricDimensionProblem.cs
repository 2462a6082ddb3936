/*
 * Reads an undirected graph from a text file and builds its all-pairs shortest-path distance
 * matrix, counted in edges. The first line holds the vertex and edge counts, and each of the next
 * ne lines holds one edge as two 1-based vertex numbers. Edges fill a symmetric adjacency matrix,
 * which seeds the distance matrix before Floyd–Warshall relaxes it. The constructor loads at once
 * from the path kept by the base class, so D is complete once construction returns.
 */
using System;
using System.Linq;
using topMetaCore;

namespace metricDimensionApp
{
    internal class MetricDimensionProblem : TargetProblem
    {
        // Graph number of vertices
        private int nv;

        // Graph number of edges
        private int ne;

        // Adjacency matrix
        private bool[,] a;

        // Distance matrix
        private double[,] d;

        internal int NV
        {
            get { return nv; }
        }

        internal int NE
        {
            get { return ne; }
        }

        internal double[,] D
        {
            get { return d; }
        }

        public MetricDimensionProblem(string inputFile) : base(inputFile)
        {
            LoadFromFile();
        }

        protected override void LoadFromFile()
        {
            string[] lines = System.IO.File.ReadAllLines(path);
            // Splitting on spaces and tabs with empty entries dropped accepts repeated or leading
            // separators between the numbers.
            string[] words = lines[0].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

            // Initialize matrix A
            nv = Convert.ToInt32(words[0].Trim());
            ne = Convert.ToInt32(words[1].Trim());
            a = new bool[nv, nv];
            d = new double[nv, nv];

            // Read the graph.
            for (int i = 1; i <= ne; i++)
            {
                words = lines[i].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                int v1 = Convert.ToInt32(words[0].Trim());
                int v2 = Convert.ToInt32(words[1].Trim());
                // File vertices are 1-based, so vertex 1 maps to row 0; a 0 or a value above nv
                // would throw IndexOutOfRangeException.
                v1--;
                v2--;
                // Both directions are set because the graph is undirected; a repeated edge just
                // sets true again.
                a[v1, v2] = true;
                a[v2, v1] = true;
            }

            for(int i = 0; i < nv; i++)
            {
                for(int j = 0; j < nv; j++)
                {
                    if(i == j)
                    {
                        d[i, j] = 0;
                    }
                    else if(a[i, j])
                    {
                        d[i, j] = 1;
                    }
                    else
                    {
                        // Infinity marks unreachable pairs, and infinity plus any distance stays
                        // infinity, so vertices in different components keep infinity.
                        d[i, j] = double.PositiveInfinity;
                    }
                }
            }

            // Find shortest paths in graph using Floyd Warshal algorithm
            for(int k = 0; k < nv; k++)
            {
                // The carriage return overwrites one console line, and since k starts at 0 the
                // last count shown is nv-1 of nv.
                Console.Write("\rNajkraci putevi {0}/{1}", k, nv);
                for (int i = 0; i < nv; i++)
                {
                    for (int j = 0; j < nv; j++)
                    {
                        // With k as the outermost loop this relaxes through vertex k; for example
                        // d[0,1]=1, d[1,2]=1, d[0,2]=infinity becomes d[0,2]=2 when k=1.
                        if (d[i, k] + d[k, j] < d[i, j]){
                            d[i, j] = d[i, k] + d[k, j];
                        }
                    }
                }
            }
        }

        public override string ToString()
        {
            System.Text.StringBuilder temp = new System.Text.StringBuilder();
            temp.AppendLine(base.ToString());
            temp.AppendLine("Vertex count: " + nv.ToString());
            temp.Append("Edge count: " + ne.ToString());
            return temp.ToString();
        }

        /// <summary>
        /// The problem size reported is the vertex count.
        /// </summary>
        public override int Dimension()
        {
            return nv;
        }
    }
}
