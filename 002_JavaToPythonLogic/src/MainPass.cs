using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Converts Java source text to Python one line at a time. Top-level runs reset shared state first
/// and finish the output afterwards; nested runs skip both.
/// </summary>
public static class MainPass
{
	private static _g1957 nestedProcessor;
	internal static string ExecuteNested(string source, bool initFlag = true, _g1957 parent = null, bool passFlag = false)
	{
		try
		{
			// Nested runs reuse the parent's processor state. The finally block clears it so a
			// later top-level call never picks it up.
			nestedProcessor = parent == null ? null : parent._g139;
			return Execute(source, true, passFlag, initFlag, "");
		}
		finally
		{
			nestedProcessor = null;
		}
	}
	public static string Execute(string source, bool isNested, bool passFlag, bool initFlag, string fileName)
	{
		int startTicks = global::System.Environment.TickCount;
		StringBuilder output = new StringBuilder(source.Length);
		_g1957 processor;
		if (isNested && nestedProcessor != null)
		{
			processor = nestedProcessor;
		}
		else
		{
			processor = new _g1957();
			processor._g1973(initFlag);
		}
		List<string> lines = _g1270._g1285(source);
		bool profiling;
		int lineIndex;
		if (!isNested)
		{
			_g2060.Copyright_LorriVik_g2061.Copyright_LorriVik_g1191(false, fileName);
			_g133._g134();
			_g133._g135();
			_g133._g137();
			if (_g5._g14 && _g2118.Copyright_LorriVik_g2131)
			{
				processor._g1973(false);
				int insertIndex = 0;
				// Synthesized constructor lines go at the front, so they are processed before any
				// source line.
				lines.Insert(insertIndex, _g1808._g1823 + "public void __init__()");
				insertIndex++;
				lines.Insert(insertIndex, _g1808._g1823 + "{");
				_g2118._g2127(lines, ref insertIndex, _g1808._g1823 + _g1808._g1823);
				insertIndex++;
				lines.Insert(insertIndex, _g1808._g1823 + "}");
			}
		}
		profiling = _g517._g528;
		lineIndex = -1;
		// lineIndex is passed by ref, so the processor may advance it to consume several lines at
		// once.
		while (lineIndex < lines.Count - 1)
		{
			// A set flag aborts the run and yields an empty result.
			if (AppCore._g43)
			{
				return "";
			}
			lineIndex++;
			string line = lines[lineIndex];
			if (line != "ignore")
			{
				if (profiling)
				{
					_g517._g532(line, "MainPass.Execute", fileName, isNested);
				}
				processor._g1974(ref line, lines, ref lineIndex, isNested, passFlag, output, fileName);
			}
		}
		if (!isNested)
		{
			_g833._g840(processor, output);
			processor.Copyright_LorriVik_g1971._g637(output);
		}
		if (!isNested)
		{
			_g5._g8 = "";
		}
		if (profiling)
		{
			_g517.Copyright_LorriVik_g531(fileName, global::System.Environment.TickCount - startTicks, "MP");
		}
		return output.ToString();
	}
}
