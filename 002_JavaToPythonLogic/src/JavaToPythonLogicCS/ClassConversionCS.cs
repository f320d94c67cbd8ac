using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace JavaToPythonLogicCS
{
    /// <summary>
    /// Tracks per-class conversion state and collects the instance field lines to emit for the
    /// class.
    /// </summary>
    internal sealed class ClassConversionCS : CommentStateCS
    {
        public bool IsComplexEnum { get; }
        public int ConstructorCount { get; private set; }
        private readonly HashSet<string> _localTypes = new HashSet<string>();
        /// <summary>
        /// Static field lines are shared across all instances, so they build up until this is
        /// called.
        /// </summary>
        public static void ClearLocalTypes()
        {
            _staticLocalTypes.Clear();
        }
        public ClassConversionCS(string type, string member, ClassKind variableType, IReadOnlyList<string> paramListTypes, bool isAnonymous, bool isTestStart, bool isComplexEnum) : base(type, member, variableType, paramListTypes, isAnonymous, isTestStart)
        {
            IsComplexEnum = isComplexEnum;
        }

        public bool HasPublicAccess
        {
            get
            {
                return VariableType == ClassKind.EnumType && !IsComplexEnum;
            }
        }

        public void CountConstructor()
        {
            ConstructorCount++;
        }

        /// <summary>
        /// Gathers the statement at lineNumber together with its continuation lines, and stores
        /// each trimmed line except lone braces. The HashSet drops duplicates, and order is not
        /// kept.
        /// </summary>
        public void FoundLocalType(List<string> fileLines, int lineNumber)
        {
            List<string> lines = new List<string>();
            commonFunctions.AddContinuationStatement(fileLines, lineNumber, lines);

            if (lines.Count > 0)
            {
                foreach (string Line in lines)
                {
                    if (Line.Trim() != "{" && Line.Trim() != "}")
                    {
                        _localTypes.Add(Line.Trim());
                    }
                }
            }
        }

        /// <summary>
        /// Inserts after index and leaves index on the blank line it adds, so the caller can keep
        /// inserting after it. A header line and a blank line are written even when the set is
        /// empty.
        /// </summary>
        public void InsertLocalFields(List<string> lines, ref int index, string indent)
        {

            index++;
            lines.Insert(index, indent + "// instance fields found by Java to Python Converter:");

            foreach (string LocalType in _localTypes)
            {
                index++;
                lines.Insert(index, indent + "" + LocalType);
            }

            index++;
            lines.Insert(index, "");
        }

        /// <summary>
        /// Same layout as InsertLocalFields, but draws on the shared static set.
        /// </summary>
        public static void InsertStaticLocalFields(List<string> lines, ref int index, string indent)
        {

            index++;
            lines.Insert(index, indent + "// instance fields found by Java to Python Converter:");

            foreach (string LocalType in _staticLocalTypes)
            {
                index++;
                lines.Insert(index, indent + "" + LocalType);
            }

            index++;
            lines.Insert(index, "");
        }

        public void AddField(string line)
        {
            _localTypes.Add(line.Trim());
        }

        public static void AddStaticField(string line)
        {
            _staticLocalTypes.Add(line.Trim());
        }


        public bool HasLocalTypes
        {
            get
            {
                return _localTypes.Count > 0;
            }
        }

        public static bool HasStaticLocalTypes
        {
            get
            {
                return _staticLocalTypes.Count > 0;
            }
        }

        private static readonly HashSet<string> _staticLocalTypes = new HashSet<string>();
    }
}
