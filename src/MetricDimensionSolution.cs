using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using topMetaCore;
using topMetaCore.algorithms.tvns;

namespace metricDimensionApp
{
    /// <summary>
    /// A candidate resolving set. y marks the chosen vertices; w, can and the counters are caches
    /// rebuilt by FitnessFunction and changed in place by the local search.
    /// </summary>
    internal class MetricDimensionSolution : TargetSolution, ITargetSolutionTVNS
    {
        // Number in set at the moment
        private int nw;

        // Indices of vertecies in set
        private int[] w;

        // Number of non dimentioned pairs
        private int nm;

        // Indices of vertecies in sorted order
        private int[] sv;

        // Number of candidates
        private int ncan;

        // Candidate indices
        private int[] can;

        // Number of perfect nondimentioned pairs if candidate replaces the one in set
        private int[] canm;

        // Index of minimal candidate
        private int mincan;

        // Solution vector representation, true if vertex is in resolving set
        private bool[] y;

        private string yString;

        private MetricDimensionProblem problem;

        private static MetricDimensionSolution bestGlobalSolution;
        private int skippedIndex;

        public MetricDimensionSolution(MetricDimensionProblem targetProblem)
        {
            problem = targetProblem;
            y = new bool[problem.NV];
            w = new int[problem.NV];
            sv = new int[problem.NV];
            can = new int[problem.NV];
            canm = new int[problem.NV];
        }

        // Copy only solution vector
        private void CopyY(TargetSolution destination)
        {
            MetricDimensionSolution temp = (MetricDimensionSolution)destination;
            for (int i = 0; i < problem.NV; i++)
            {
                temp.y[i] = y[i];
            }
        }

        // Copy all data
        public override void CopyTo(TargetSolution destination)
        {
            base.CopyTo(destination);
            MetricDimensionSolution temp = (MetricDimensionSolution)destination;
            temp.problem = problem;
            temp.y = new bool[problem.NV];
            temp.w = new int[problem.NV];
            temp.sv = new int[problem.NV];
            temp.can = new int[problem.NV];
            temp.canm = new int[problem.NV];
            for (int i = 0; i < problem.NV; i++)
            {
                temp.y[i] = y[i];
                temp.w[i] = w[i];
                temp.sv[i] = sv[i];
                temp.can[i] = can[i];
                temp.canm[i] = canm[i];
            }

            temp.yString = yString;

            temp.nw = nw;
            temp.nm = nm;
            temp.ncan = ncan;
            temp.mincan = mincan;
        }

        // Copy all data
        public override TargetSolution Copy()
        {
            MetricDimensionSolution temp = new MetricDimensionSolution(problem);
            CopyTo(temp);
            return temp;
        }

        /// <summary>
        /// Fitness is the set size plus the unresolved pair count scaled below one. With 30
        /// vertices, 900 gives p = 3, so 2 vertices with 5 unresolved pairs score 2.005; any set
        /// with fewer vertices still scores lower while nm &lt; 10^p.
        /// </summary>
        public override double FitnessFunction()
        {
            nw = 0;
            ncan = 0;
            for (int i = 0; i < problem.NV; i++)
            {
                if (y[i])
                {
                    w[nw++] = i;
                }
                else
                {
                    can[ncan++] = i;
                }
            }
            // Passing -1 excludes no member of w, so every chosen vertex counts.
            nm = NonSatisfiedConstraintsCount(-1);
            feasible = nm == 0;
            objectiveValue = nw;
            double p = Math.Ceiling(Math.Log10(problem.NV * problem.NV));
            fitnessValue = nw + nm / Math.Pow(10, p);
            RecalculateSolutionCode();
            return fitnessValue.Value;
        }

        public override void OverrideSolution()
        {
            bestGlobalSolution.CopyTo(this);
        }

        public override double[] SolutionDoubleArray()
        {
            return (from x in y select x ? 1d : 0d).ToArray();
        }

        // Solution code is a string (i1,i2,...,ik) of column indices that are used in a dimension.
        public override string SolutionCode()
        {
            return yString;
        }

        public override void RecalculateSolutionCode()
        {
            yString = EncodeSelectedColumns(y);
        }

        /// <summary>
        /// Adds random unchosen vertices one at a time until the set is feasible, or until every
        /// vertex is chosen.
        /// </summary>
        public override void RandomInit()
        {
            // Inicijalno resenje mora biti validno tj. y mora imati popunjene vrste 1..m
            int k;
            int rn;
            int nz;
            int i = 0;
            bool isFeasible = false;
            // -1 za prolaz kroz sav w
            for (; !isFeasible && i < problem.NV; isFeasible = CheckFeasibility(-1), i++)
            {
                // Select a row (a) that is not currently in the set w
                rn = RandomNumbers.NextInteger(problem.NV - i);
                nz = 0;
                // K is the current index that is not taken
                for (k = 0; nz <= rn; nz++, k++)
                {
                    while (y[k])
                    {
                        k++;
                    }
                }
                // The loop leaves k one past the chosen free vertex.
                k--;

                // Set W[x] to that row
                w[i] = k;
                y[k] = true;
                nw = i + 1;
            }
            Evaluate();
            if (bestGlobalSolution == null)
            {
                bestGlobalSolution = (MetricDimensionSolution)Copy();
            }
        }

        //Vraca broj nerazrtesenih parova ili 0 ako sve resava
        private int NonSatisfiedConstraintsCount(int iw)
        {
            int i, j, p, j1, s;
            int v1, v2;
            int m = 0;
            //Ovde se odredjuje da li je odabrani niz w resenje problema
            skippedIndex = iw;
            //Sortiraj kolone po vrednostima d[ks[j],w[i]]
            for (i = 0; i < problem.NV; i++)
            {
                sv[i] = i;
            }

            for (i = 0; i < ncan; i++)
            {
                canm[i] = 0;
            }
            // Sorting by the distance vector makes vertices with equal vectors adjacent, so each
            // group of equal vertices is one run.
            Array.Sort(sv, SortSV);
            for (i = 0; i < problem.NV - 1; i = j)
            {
                //Pripremi se za poredjenje
                v1 = sv[i];
                s = nw;
                j = i + 1;
                //Preskacu se svi koji imaju istu vrednost [w[0]] i [w[s]]
                while (j < problem.NV && s == nw)
                {
                    v2 = sv[j];
                    for (s = 0; s < nw; s++)
                    {
                        if (s != iw && problem.D[v1, w[s]] != problem.D[v2, w[s]])
                        {
                            break;
                        }
                    }
                    if (s == nw)
                    {
                        j++;
                    }
                }
                // A run of r equal vertices adds r(r-1)/2 pairs, e.g. a run of 3 adds 3.
                m += (j - i) * (j - i - 1) / 2;
                for (p = 0; p < ncan; p++)
                {
                    for (j1 = i; j1 < j - 1; j1++)
                    {
                        for (s = j1 + 1; s < j; s++)
                        {
                            if (problem.D[sv[j1], can[p]] == problem.D[sv[s], can[p]])
                            {
                                canm[p]++;
                            }
                        }
                    }
                }
            }
            // Starts at a random candidate so that ties in canm are broken at random.
            if (ncan > 0)
            {
                s = RandomNumbers.NextInteger(ncan);
                j = (s + 1) % ncan;
                while (j != s)
                {
                    if (canm[j] < canm[s])
                    {
                        s = j;
                    }
                    j = (j + 1) % ncan;
                }
                mincan = s;
            }
            return m;
        }

        /// <summary>
        /// Same sorting as NonSatisfiedConstraintsCount, but it only checks neighbours in sorted
        /// order for an equal vector, which is enough after sorting.
        /// </summary>
        private bool CheckFeasibility(int iw)
        {
            int i, j, j1, s;
            int m = 0;
            //Ovde se odredjuje da li je odabrani niz w resenje problema
            skippedIndex = iw;
            //Sortiraj kolone po vrednostima d[ks[j],w[i]]
            for (i = 0; i < problem.NV; i++)
            {
                sv[i] = i;
            }

            Array.Sort(sv, SortSV);
            for (i = 1; i < problem.NV; i++)
            {
                j = sv[i];
                j1 = sv[i - 1];
                //Preskacu se svi koji imaju istu vrednost [w[0]] i [w[s]]
                for (s = 0; s < nw; s++)
                {
                    if (s != iw && problem.D[j, w[s]] != problem.D[j1, w[s]])
                    {
                        break;
                    }
                }
                if (s == nw)
                {
                    m++;
                }
            }
            return m == 0;
        }

        /// <summary>
        /// Lexicographic comparison of distance vectors over w, skipping position skippedIndex,
        /// which the callers set before sorting.
        /// </summary>
        private int SortSV(int a, int b)
        {
            for (int i = 0; i < nw; i++)
            {
                if (i != skippedIndex)
                {
                    double value1 = problem.D[a, w[i]];
                    double value2 = problem.D[b, w[i]];
                    if (value1 < value2)
                    {
                        return -1;
                    }
                    else if (value1 > value2)
                    {
                        return 1;
                    }
                }
            }
            return 0;  
        }

        /// <summary>
        /// Makes k swaps of a chosen vertex for an unchosen one, each kept only if, after adding or
        /// subtracting 0.5 per index, every estimated distance to the restricting solutions stays
        /// above 0 and at most k.
        /// </summary>
        public bool Randomize(int k, TargetSolution[] restrictingSolutions)
        {
            //temporary clone to attempt modification of this solution
            MetricDimensionSolution temp = (MetricDimensionSolution)Copy();
            // A set of nw vertices cannot take more than nw swaps.
            if (k > temp.nw)
            {
                return false;
            }

            double[] distances = new double[restrictingSolutions.Length];
            double[] swappedDistances = new double[restrictingSolutions.Length];
            HashSet<int>[] restrictingIndices = new HashSet<int>[restrictingSolutions.Length];
            for(int i = 0; i < restrictingSolutions.Length; i++)
            {
                distances[i] = temp.SolutionCodeDistance(restrictingSolutions[i]);
                restrictingIndices[i] = DecodeToSelectedColumns(restrictingSolutions[i].SolutionCode()).ToHashSet();
            }

            int n = problem.NV;
            int p = -1;
            int q = -1;

            for (int i = 1; i <= k; i++)
            {
                for (int j = 0; j < restrictingSolutions.Length; j++)
                {
                    distances[j] = temp.SolutionCodeDistance(restrictingSolutions[j]);
                }
                bool found = false;
                int x = RandomNumbers.NextInteger(n);
                q = x;
                do
                {
                    if (temp.y[q] == false)
                    {
                        q = (q + 1) % n;
                        continue;
                    }

                    int v = RandomNumbers.NextInteger(n);
                    p = v;
                    do
                    {
                        if (q == p || temp.y[p])
                        {
                            p = (p + 1) % n;
                            continue;
                        }

                        for (int j = 0; j < distances.Length; j++)
                        {
                            swappedDistances[j] = distances[j];
                        }


                        for(int j = 0; j < restrictingIndices.Length; j++)
                        {
                            HashSet<int> curr = restrictingIndices[j];
                            if (curr.Contains(q))
                            {
                                swappedDistances[j] += 0.5;
                            } else
                            {
                                swappedDistances[j] -= 0.5;
                            }

                            if (curr.Contains(p))
                            {
                                swappedDistances[j] -= 0.5;
                            } else
                            {
                                swappedDistances[j] += 0.5;
                            }
                        }

                        double mx = swappedDistances.Max();
                        double mn = swappedDistances.Min();

                        if (mx <= k && mn > 0)
                        {
                            found = true;
                            break;
                        } 
                        p = (p + 1) % n;
                    } while (p != v);
                    if (found)
                    {
                        break;
                    }
                    q = (q + 1) % n;
                } while (q != x);

                if (found)
                {
                    temp.y[q] = false;
                    temp.y[p] = true;
                    temp.RecalculateSolutionCode();
                }
                else
                {
                    return false;
                }
            }
            temp.Evaluate();
            // First solution seen in this global search
            if (bestGlobalSolution == null)
            {
                bestGlobalSolution = (MetricDimensionSolution)temp.Copy();
            }

            // While the set resolves every pair, records it as the global best when it is no larger
            // and drops the last member of w, so this solution ends up infeasible again.
            while (temp.nm == 0)
            {
                double? bestValue = bestGlobalSolution.fitnessValue;
                if (temp.fitnessValue <= bestValue)
                {
                    temp.CopyTo(bestGlobalSolution);
                }
                temp.y[temp.w[temp.nw - 1]] = false;
                temp.Evaluate();
                Console.Out.WriteLine("Setting new global solution to " + bestGlobalSolution.fitnessValue.ToString() + " previous was " + bestValue.ToString());
            }

            temp.CopyTo(this);
            return true;
        }

        /// <summary>
        /// Swaps k random chosen vertices for k random unchosen ones, using one shared random
        /// permutation to order both lists.
        /// </summary>
        public bool Randomize(int k)
        {
            //temporary clone to attempt modification of this solution
            MetricDimensionSolution temp = (MetricDimensionSolution)Copy();
            if ( k > temp.nw || k > problem.NV - temp.nw)
            {
                return false;
            }

            HashSet<int> usedIndices = DecodeToSelectedColumns(temp.SolutionCode()).ToHashSet();

            int[] usedArray = new int[nw];
            int[] notUsedArray = new int[problem.NV - nw];
            int ui = 0;
            int nui = 0;
            for(int i =0; i < problem.NV; i++)
            {
                if(usedIndices.Contains(i))
                {
                    usedArray[ui++] = i;
                } else
                {
                    notUsedArray[nui++] = i;
                }
            }

            //Make random permutation
            List<int> list = new List<int>();
            for(int j = 0; j < problem.NV; j++)
            {
                list.Add(j);
            }
            int[] randPerm = new int[problem.NV];
            for(int i = 0; i < problem.NV; i++)
            {
                int num = RandomNumbers.NextInteger(list.Count);
                randPerm[i] = list[num];
                list.RemoveAt(num);
            }

            // Sort usedArray by randPerm
            Array.Sort(usedArray, (x, y) => randPerm[x].CompareTo(randPerm[y]));

            // Sort notUsedArray by randPerm
            Array.Sort(notUsedArray, (x, y) => randPerm[x].CompareTo(randPerm[y]));
          

            //Shange randomly selected elements
            for (int i = 0; i < k; i++)
            {
                temp.y[usedArray[i]] = false;
                temp.y[notUsedArray[i]] = true;
            }
            temp.Evaluate();
            // First solution seen in this global search
            if (bestGlobalSolution == null)
            {
                bestGlobalSolution = (MetricDimensionSolution)temp.Copy();
            }

            while (temp.nm == 0)
            {
                double? bestValue = bestGlobalSolution.fitnessValue;
                if (temp.fitnessValue <= bestValue)
                {
                    temp.CopyTo(bestGlobalSolution);
                }
                temp.y[temp.w[temp.nw - 1]] = false;
                temp.Evaluate();
                Console.Out.WriteLine("Setting new global solution to " + bestGlobalSolution.fitnessValue.ToString() + " previous was " + bestValue.ToString());
            }

            temp.CopyTo(this);
            return true;
        }

        /// <summary>
        /// Repeats improving moves until a full pass changes nothing.
        /// </summary>
        public override void LocalSearch()
        {
            if (bestGlobalSolution == null)
            {
                bestGlobalSolution = (MetricDimensionSolution)Copy();
            }

            while (Best1Change()) ;
        }

        /// <summary>
        /// For each member of w, tries in turn: removing it, swapping it for the best candidate
        /// when that resolves every pair, or swapping when that lowers the unresolved count.
        /// </summary>
        private bool Best1Change()
        {
            // Da li je dodat opet u suprotnom ostaje opadajuc broj vrsta
            // Takvo resenje se prihvata i ponavlja da se prolazi iz pocetka

            int i, j;
            bool changed = false;

            //  Za svako resenje u trenutnom w vadi se svakako
            //  I onda se dobija da nije resenje, te u w ulazi neko iz candidata
            //  1. Vrste u candidatima se polako izbacuju kad se povecavaju u w
            //  2. Kasno se povecavaju zato sto se prvo uzimaju one ciji je suprotan par
            //  iz w. Kad se dodaju takve vrste to resava vise parova uvek
            for (i = 0; i < nw; i++)
            {
                j = w[i];
                if (NonSatisfiedConstraintsCount(i) == 0)
                {
                    changed = true;
                    w[i] = w[nw - 1];
                    nw--;
                    y[j] = false;
                    double bestValue = bestGlobalSolution.fitnessValue.Value;
                    if (nw <= bestValue)
                    {
                        CopyTo(bestGlobalSolution);
                        bestGlobalSolution.Evaluate();
                    }
                    Console.Out.WriteLine("Best global " + bestGlobalSolution.fitnessValue + " previous was " + bestValue);
                    if (bestGlobalSolution.nm != 0)
                    {
                        Console.Out.WriteLine("GRESKA1");
                    }
                    // After a feasible set is found, one more vertex is removed to look for a
                    // smaller set; setting nm to MaxValue makes the next swap count as an
                    // improvement.
                    y[w[nw - 1]] = false;
                    can[ncan++] = j;
                    can[ncan++] = w[nw - 1];
                    nw--;
                    nm = Int32.MaxValue;
                }
                else if (canm[mincan] == 0)
                {
                    changed = true;
                    w[i] = can[mincan];
                    y[j] = false;
                    y[can[mincan]] = true;
                    double bestValue = bestGlobalSolution.fitnessValue.Value;
                    if (nw <= bestValue)
                    {
                        CopyTo(bestGlobalSolution);
                        bestGlobalSolution.Evaluate();
                    }
                    Console.Out.WriteLine("Best global " + bestGlobalSolution.fitnessValue + " previous was " + bestValue);
                    if (bestGlobalSolution.nm != 0)
                    {
                        Console.Out.WriteLine("GRESKA2");
                    }
                    y[w[nw - 1]] = false;
                    can[mincan] = j;
                    can[ncan++] = w[nw - 1];
                    nw--;
                    nm = Int32.MaxValue;

                }
                else if (canm[mincan] < nm)
                {
                    changed = true;
                    y[j] = false;
                    y[can[mincan]] = true;
                    w[i] = can[mincan];
                    can[mincan] = j;
                    nm = canm[mincan];
                }
            }
            if (changed)
            {
                Evaluate();
            }
            return changed;
        }

        // Solution code is a string in form "i1,i2,...,ik" where ij is
        // the index of a selected column
        private string EncodeSelectedColumns(bool[] y)
        {
            // Calculate solution code
            StringBuilder code = new StringBuilder();
            for (int i = 0; i < y.Length; i++)
            {
                if (y[i])
                {
                    code.Append(i.ToString() + ",");
                }
            }

            return code.ToString();
        }

        // Solution code is a string in form "i1,i2,...,ik" where ij is
        // the index of a selected column
        private IEnumerable<int> DecodeToSelectedColumns(string code)
        {
            string[] items = code.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            return items.Select(x => int.Parse(x));
        }

        /// <summary>
        /// Counts how many selected indices of the other solution code also lie in this one, and
        /// gives half the size of their symmetric difference.
        /// </summary>
        public override double SolutionCodeDistance(TargetSolution solution)
        {
            MetricDimensionSolution otherSolution = (MetricDimensionSolution)solution;

            HashSet<int> hashSet = DecodeToSelectedColumns(SolutionCode()).ToHashSet();
            HashSet<int> otherSet = DecodeToSelectedColumns(otherSolution.SolutionCode()).ToHashSet();

            int cntContained = 0;
            foreach (int ind in otherSet)
            {
                if (hashSet.Contains(ind))
                {
                    cntContained++;
                }
            }
            // Abs(this.solution - other.solution) = distance
            // e.g. w = [1, 2], otherw = [2, 3]
            // FeasibilityDistance([1, 2], [2, 3]) = 2 (not same in column 1, not same in column 3)
            // cntContained = 1 - number of same
            // distance = size1 + size2 - 2 * sameCount == FeasibilitySetDifference
            // 'angle' to integer
            return (hashSet.Count + otherSet.Count - 2 * cntContained) / 2;
        }

        public override double DistanceNormalizer()
        {
            return problem.Dimension();
        }

        // Raw solution code (RSC) is a comma separted string of 0/1 codes
        public override string RawSolutionCode()
        {
            // Emits one 0/1 per vertex in index order, with no trailing comma.
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < y.Length; i++)
            {
                if (y[i])
                {
                    sb.Append("1,");
                }
                else
                {
                    sb.Append("0,");
                }

            }

            // remove last comma
            sb.Remove(sb.Length - 1, 1);
            return sb.ToString();
        }

        public override double SolutionDoubleArrayDistance(double[] arr1, double[] arr2)
        {
            HashSet<int> hashSet1 = Enumerable.Range(0, arr1.Length).Where(i => arr1[i] == 1d).ToHashSet();
            HashSet<int> hashSet2 = Enumerable.Range(0, arr2.Length).Where(i => arr2[i] == 1d).ToHashSet();

            int cntContained = 0;
            foreach (int ind in hashSet2)
            {
                if (hashSet1.Contains(ind))
                {
                    cntContained++;
                }
            }
            // Abs(this.solution - other.solution) = distance
            // e.g. w = [1, 2], otherw = [2, 3]
            // FeasibilityDistance([1, 2], [2, 3]) = 2 (not same in column 1, not same in column 3)
            // cntContained = 1 - number of same
            // distance = size1 + size2 - 2 * sameCount == FeasibilitySetDifference
            // 'angle' to integer
            return (hashSet1.Count + hashSet2.Count - 2 * cntContained) / 2;
        }
    }
}
