/*
 * Lists three public annotation kinds, Note, Warning and Task, valued 0 to 2.
 */
namespace JavaToPythonLogic
{
    public enum AnnotationTypes { Note, Warning, Task }
}
