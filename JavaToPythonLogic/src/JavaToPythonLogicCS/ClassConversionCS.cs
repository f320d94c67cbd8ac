/*
 * Collects trimmed Java field-initializer lines for a class being converted and later splices them
 * into output lines as a marked block. Lines go either into a per-instance set
 * (AddInitializerBlock, AddField) or into one static set that all instances share
 * (AddStaticField). The two Insert methods write a header, each stored line and a blank line after
 * a given index. The shared set keeps growing across classes until ClearSharedFieldInitializers
 * empties it. Because both stores are HashSets, duplicate lines collapse, and the output follows
 * the set's enumeration order, which HashSet does not promise to match insertion order.
 */
using System.Collections.Generic;

namespace JavaToPythonLogicCS
{
    internal sealed class ClassConversionCS : CommentStateCS
    {
        public bool IsComplexEnum { get; }
        public int ConstructorCount { get; private set; }
        /// <summary>
        /// Lines are stored trimmed, so two initializers that differ only in leading or trailing
        /// whitespace are kept once.
        /// </summary>
        private readonly HashSet<string> _fieldInitializerLines = new HashSet<string>();
        /// <summary>
        /// Without this call, the static set keeps every line added through AddStaticField by any
        /// instance.
        /// </summary>
        public static void ClearSharedFieldInitializers()
        {
            _sharedFieldInitializerLines.Clear();
        }
        public ClassConversionCS(string name, string fullName, ClassKind kind, IReadOnlyList<string> typeParameters, bool isStatic, bool isFunctionalInterface, bool isComplexEnum) : base(name, fullName, kind, typeParameters, isStatic, isFunctionalInterface)
        {
            IsComplexEnum = isComplexEnum;
        }

        public bool IsSimpleEnum
        {
            get
            {
                // True only for enum-kind classes that were not flagged as complex at
                // construction.
                return Kind == ClassKind.EnumType && !IsComplexEnum;
            }
        }

        public void CountConstructor()
        {
            // Each call adds one, and nothing in this class lowers or resets the count.
            ConstructorCount++;
        }

        public void AddInitializerBlock(List<string> fileLines, int lineNumber)
        {
            List<string> lines = new List<string>();
            // The statement starting at lineNumber, together with any continuation lines, is
            // gathered into lines.
            commonFunctions.AddContinuationStatement(fileLines, lineNumber, lines);

            if (lines.Count > 0)
            {
                foreach (string line in lines)
                {
                    // Lines that are only an opening or closing brace are dropped, so block
                    // delimiters never become field lines.
                    if (line.Trim() != "{" && line.Trim() != "}")
                    {
                        _fieldInitializerLines.Add(line.Trim());
                    }
                }
            }
        }

        public void InsertFieldInitializers(List<string> lines, ref int index, string indent)
        {

            // index is advanced before every insert, so lines land in order after the starting
            // index, and on return it points at the trailing blank line. Example: starting at 4
            // with two stored fields, the header goes to 5, the fields to 6 and 7, the blank line
            // to 8, and index ends at 8. The header and blank line are inserted even when the set
            // is empty.
            index++;
            lines.Insert(index, indent + "// instance fields found by Java to Python Converter:");

            foreach (string fieldLine in _fieldInitializerLines)
            {
                index++;
                lines.Insert(index, indent + fieldLine);
            }

            index++;
            // The blank separator line gets no indent.
            lines.Insert(index, "");
        }

        /// <summary>
        /// Same layout as InsertFieldInitializers, but draws on the shared static set.
        /// </summary>
        public static void InsertSharedFieldInitializers(List<string> lines, ref int index, string indent)
        {

            index++;
            lines.Insert(index, indent + "// instance fields found by Java to Python Converter:");

            foreach (string fieldLine in _sharedFieldInitializerLines)
            {
                index++;
                lines.Insert(index, indent + fieldLine);
            }

            index++;
            lines.Insert(index, "");
        }

        public void AddField(string line)
        {
            _fieldInitializerLines.Add(line.Trim());
        }

        public static void AddStaticField(string line)
        {
            _sharedFieldInitializerLines.Add(line.Trim());
        }


        public bool HasFieldInitializers
        {
            get
            {
                return _fieldInitializerLines.Count > 0;
            }
        }

        public static bool HasSharedFieldInitializers
        {
            get
            {
                // Reflects the static set only, so it stays true across instances until
                // ClearSharedFieldInitializers runs.
                return _sharedFieldInitializerLines.Count > 0;
            }
        }

        private static readonly HashSet<string> _sharedFieldInitializerLines = new HashSet<string>();
    }
}
