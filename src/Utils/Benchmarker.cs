/*
 * Times a run of named steps with one Stopwatch and writes a summary to a Logger. Each entry in
 * stops pairs the elapsed time at that moment with a name, and the first entry holds the
 * benchmark's title. The constructor or Start records that first entry, AddCheckpoint adds entries
 * while the clock runs, and StopAndSummarize stops the clock, adds a closing entry, and logs the
 * total followed by the time between each pair of neighbouring entries.
 */
using BB2Replayer.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace BB2Replayer.Utils
{
  public class Benchmarker
  {
    Stopwatch stopWatch = new Stopwatch();
    /// <summary>
    /// Entry 0 is the title, taken at zero elapsed time; later entries are cumulative times, turned
    /// into per-step times only when summarized.
    /// </summary>
    List<(TimeSpan, string)> stops = new List<(TimeSpan, string)>();

    public Benchmarker(string name, bool startImmediately = true)
    {
      stops.Add((stopWatch.Elapsed, name));
      if(startImmediately)
        stopWatch.Start();
    }

    public void Start(string name)
    {
      stopWatch.Stop();
      stopWatch.Reset();
      // Clearing drops every earlier checkpoint, so a summary after Start covers only the new run.
      stops.Clear();
      stops.Add((stopWatch.Elapsed, name));
      stopWatch.Start();
    }

    public void AddCheckpoint(string name)
    {
      stops.Add((stopWatch.Elapsed, name));
    }

    public void StopAndSummarize(Logger logger, string name)
    {
      StopAndSummarize(logger, name, "", 0);
    }

    public void UpdateTitle(string name)
    {
      if (stops.Any())
      {
        // Keeps the original start time and replaces only the title printed in the summary header.
        stops[0] = (stops[0].Item1, name);
      }
    }

    public void StopAndSummarize(Logger logger, string name, string divisorUnit, int divisorCount)
    {
      stopWatch.Stop();
      stops.Add((stopWatch.Elapsed, name));

      logger.Header("Benchmark: " + stops[0].Item2);
      logger.Format("Bench {0,15} Total elapsed time", stopWatch.Elapsed);

      // Skipped when divisorCount is zero or negative; for example, 10 s over 4 items logs 2.5 s
      // per item.
      if(divisorCount > 0)
      {
        TimeSpan divided = new TimeSpan(stopWatch.Elapsed.Ticks / divisorCount);
        logger.Format("Bench {0,15} per {1} ({2})", divided, divisorUnit, divisorCount);
      }

      // Starts at 1 so each line shows the time since the previous entry rather than since the
      // start.
      for (int i = 1; i < stops.Count; ++i)
      {
        logger.Format("Bench {0,15} {1}", stops[i].Item1 - stops[i - 1].Item1, stops[i].Item2);
      }
    }
  }
}
