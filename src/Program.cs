/*
 * Entry point that reads the algorithm type from the first argument and accepts only "tvns", which
 * needs exactly ten arguments in fixed order. The random generator is seeded before the graph is
 * loaded and RandomInit draws the starting set. A TVNS search is then built, run, written to file
 * and summarised on the console.
 */
using System;
using topMetaCore;
using topMetaCore.algorithms;
using System.Runtime;
using topMetaCore.algorithms.tvns;

namespace metricDimensionApp
{
    internal class Program
    {

        private static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                throw new Exception("Incorrect usage, algorithm type is missing [tvns/tem/tsa]");
            }

            string algorithmType = args[0];

            TSensitiveMetaheuristic metaheuristic = null;
            if (algorithmType == "tvns")
            {
                if (args.Length != 10)
                {
                    throw new Exception("Incorrect usage: *.exe tvns [minimization] [maxLocalOptima] [maxEvaluation] [maxTime] [dMax] [mMax] [mdMax] [randomSeed] [path]");
                }

                // Convert.ToBoolean accepts "True" or "False" in any case and throws
                // FormatException on other text.
                bool minimization = Convert.ToBoolean(args[1]);
                int maxLocalOptima = Convert.ToInt32(args[2]);
                int maxEvaluation = Convert.ToInt32(args[3]);
                int maxTime = Convert.ToInt32(args[4]);
                double dMaxFactor = Convert.ToDouble(args[5]);
                int mMax = Convert.ToInt32(args[6]);
                int mdMax = Convert.ToInt32(args[7]);
                int randomSeed = Convert.ToInt32(args[8]);
                string path = args[9];
                
                RandomNumbers.Create(randomSeed);
                MetricDimensionProblem problem = new MetricDimensionProblem(path);
                MetricDimensionSolution initialSolution = new MetricDimensionSolution(problem);
                initialSolution.RandomInit();
                // The constructor order differs from the command line: maxLocalOptima and
                // randomSeed come after the others.
                metaheuristic = new TVNS<MetricDimensionSolution>(minimization, maxEvaluation, maxTime, dMaxFactor, mMax, mdMax, randomSeed, maxLocalOptima, initialSolution, problem);
                
            } else
            {
                throw new Exception("Unrecognized algorithm " + algorithmType);
            }

            metaheuristic.Optimize();
            metaheuristic.PrintToFile();
            Console.WriteLine(metaheuristic.ToString());
        }
    }
}
