/*
 * Converts Java source text to Python line by line through a ConversionContext, either as a whole
 * file or as a nested fragment. Top-level runs first reset tracker and scope state and,
 * afterwards, add type variable declarations and imports; nested runs skip both and may reuse a
 * cloned parent context passed through a static field.
 */
using JavaToPythonLogicCS;
using JavaToPythonLogic;
using System;
using System.Collections.Generic;
using System.Text;

public static class MainPass
{
	private static ConversionContext nestedProcessor;
	internal static string ExecuteNested(string source, bool startInMethodBody = true, ConversionContext parent = null, bool updateIndentation = false)
	{
		try
		{
			nestedProcessor = parent == null ? null : parent.Clone;
			return Execute(source, true, updateIndentation, startInMethodBody, "");
		}
		finally
		{
			// Cleared in finally so a later parentless nested call never picks up a stale context,
			// even after an exception.
			nestedProcessor = null;
		}
	}
	public static string Execute(string source, bool isNested, bool updateIndentation, bool startInMethodBody, string fileName)
	{
		int startTicks = Environment.TickCount;
		StringBuilder output = new StringBuilder(source.Length);
		ConversionContext processor;
		if (isNested && nestedProcessor != null)
		{
			processor = nestedProcessor;
		}
		else
		{
			processor = new ConversionContext();
			processor.SetInMethodBody(startInMethodBody);
		}
		List<string> lines = CodeText.SplitLines(source);
		if (!isNested)
		{
			JavaClassTracker.Instance.BeginFile(false, fileName);
			ScopeResets.Reset();
			ScopeResets.ResetType();
			ScopeResets.ResetMethod();
			if (ConversionState.IsSnippet && ClassConversionCS.HasSharedFieldInitializers)
			{
				processor.SetInMethodBody(false);
				int insertIndex = 0;
				// The header, opening brace, double-indented initializers and closing brace go in
				// that order at the top, with insertIndex tracking the next slot.
				lines.Insert(insertIndex, Indentation.Unit + "public void __init__()");
				insertIndex++;
				lines.Insert(insertIndex, Indentation.Unit + "{");
				ClassConversionCS.InsertSharedFieldInitializers(lines, ref insertIndex, Indentation.Unit + Indentation.Unit);
				insertIndex++;
				lines.Insert(insertIndex, Indentation.Unit + "}");
			}
		}
		bool profiling = Diagnostics.IsEnabled;
		int lineIndex = -1;
		// lineIndex starts at -1 and is advanced before each read because ConvertLine takes it by
		// ref and may skip past lines it consumes.
		while (lineIndex < lines.Count - 1)
		{
			if (AppCore.IsAborted)
			{
				// An abort returns empty output, not a partial result.
				return "";
			}
			lineIndex++;
			string line = lines[lineIndex];
			if (line != "ignore")
			{
				if (profiling)
				{
					Diagnostics.LogLine(line, "MainPass.Execute", fileName, isNested);
				}
				processor.ConvertLine(ref line, lines, ref lineIndex, isNested, updateIndentation, output, fileName);
			}
		}
		if (!isNested)
		{
			StatementRewriter.InsertTypeVarDeclarations(processor, output);
			processor.Imports.PrependImports(output);
			ConversionState.CurrentLine = "";
		}
		if (profiling)
		{
			Diagnostics.LogTime(fileName, Environment.TickCount - startTicks, "MP");
		}
		return output.ToString();
	}
}
