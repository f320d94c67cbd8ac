using System.Collections.Generic;
using System.Text;

/// <summary>
/// The Python imports one conversion's output needs. The main pass sets the flags while it
/// converts; at its end PrependImports writes the import lines on top of the output.
/// </summary>
internal sealed class ImportTracker
{
    bool _list, _dict, _optional, _callable, _classVar, _generic;
    bool _random, _copy, _dateTime, _time, _functools, _enum, _math;

    public void AddList() { _list = true; }
    public void AddDict() { _dict = true; }
    public void AddOptional() { _optional = true; }
    public void AddCallable() { _callable = true; }
    public void AddRandomImport() { _random = true; }
    public void AddCopyImport() { _copy = true; }
    public void AddDateTimeImport() { _dateTime = true; }
    public void AddTimeImport() { _time = true; }
    public void AddFunctoolsImport() { _functools = true; }

    /// <summary>
    /// typing.ClassVar, for a static field written with a type hint.
    /// </summary>
    public void AddClassVar() { _classVar = true; }

    /// <summary>
    /// enum.Enum, the base of a converted enum.
    /// </summary>
    public void AddEnumImport() { _enum = true; }

    /// <summary>
    /// typing.Generic and TypeVar, for a generic class's base list.
    /// </summary>
    public void AddGeneric() { _generic = true; }

    /// <summary>
    /// The math module.
    /// </summary>
    public void AddMathImport() { _math = true; }

    /// <summary>
    /// Writes the collected imports, followed by a blank line, in front of the output.
    /// </summary>
    public void PrependImports(StringBuilder output)
    {
        List<string> lines = new();

        if (_copy)
            lines.Add("import copy");
        if (_dateTime)
            lines.Add("import datetime");
        if (_functools)
            lines.Add("import functools");
        if (_math)
            lines.Add("import math");
        if (_random)
            lines.Add("import random");
        if (_time)
            lines.Add("import time");
        if (_enum)
            lines.Add("from enum import Enum");

        List<string> typingNames = new();
        if (_callable)
            typingNames.Add("Callable");
        if (_classVar)
            typingNames.Add("ClassVar");
        if (_dict)
            typingNames.Add("Dict");
        if (_generic)
            typingNames.Add("Generic");
        if (_list)
            typingNames.Add("List");
        if (_optional)
            typingNames.Add("Optional");
        if (_generic)
            typingNames.Add("TypeVar");

        if (typingNames.Count > 0)
            lines.Add("from typing import " + string.Join(", ", typingNames));

        if (lines.Count == 0)
            return;

        string imports = string.Join("\r\n", lines);

        if (output.Length > 0)
            imports += "\r\n\r\n";

        output.Insert(0, imports);
    }
}
