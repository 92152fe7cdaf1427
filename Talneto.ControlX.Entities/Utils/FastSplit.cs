/*
 * Splits a string on one character without allocating substrings, for use in foreach. Each entry
 * exposes the piece and the separator that ended it, both as spans over the original text.
 */
namespace Talneto.ControlX.Entities.Utils
{
    using System;

    public static class FastSplit
    {
        public static LineSplitEnumerator SplitLines(this string str, char separator) => new(str.AsSpan(), separator);

        public ref struct LineSplitEnumerator
        {
            private ReadOnlySpan<char> _str;
            private char _separator;

            public LineSplitEnumerator(ReadOnlySpan<char> str, char separator)
            {
                _str = str;
                _separator = separator;
                Current = default;
            }

            /// <summary>
            /// Returning a copy of itself lets foreach run over this ref struct directly.
            /// </summary>
            public LineSplitEnumerator GetEnumerator() => this;

            public bool MoveNext()
            {
                var span = _str;
                // Empty input yields no entries, and a trailing separator yields no final empty
                // entry: "a,b," gives "a" and "b".
                if (span.Length == 0) // Reach the end of span
                {
                    return false;
                }

                var index = span.IndexOf(_separator);
                if (index == -1) 
                {
                    // The last piece gets an empty separator span.
                    _str = ReadOnlySpan<char>.Empty;
                    Current = new(span, ReadOnlySpan<char>.Empty);
                    return true;
                }

                // Adjacent separators produce an empty line; the separator span is the one matched
                // character.
                Current = new(span.Slice(0, index), span.Slice(index, 1));
                _str = span[(index + 1)..];
                return true;
            }

            public LineSplitEntry Current { get; private set; }
        }

        public readonly ref struct LineSplitEntry(ReadOnlySpan<char> line, ReadOnlySpan<char> separator)
        {
            public ReadOnlySpan<char> Line { get; } = line;

            public ReadOnlySpan<char> Separator { get; } = separator;

            public void Deconstruct(out ReadOnlySpan<char> line, out ReadOnlySpan<char> separator)
            {
                line = Line;
                separator = Separator;
            }

            /// <summary>
            /// Lets an entry be used where a span is expected, giving only the line.
            /// </summary>
            public static implicit operator ReadOnlySpan<char>(LineSplitEntry entry) => entry.Line;
        }

    }
}
