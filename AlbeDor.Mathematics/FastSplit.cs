/*
 * Splits a string on one separator character without allocating, so each piece is a span slice of
 * the original text. SplitLines wraps the string in a LineSplitEnumerator, which foreach can use
 * directly because GetEnumerator returns the struct itself. Each MoveNext cuts the next piece off
 * the remaining span and stores it in Current as a LineSplitEntry, pairing the piece with the
 * separator character that ended it.
 */
using System;

namespace AlbeDor.Mathematics
{
    public static class FastSplit
    {
        public static LineSplitEnumerator SplitLines(this string str, char separator)
        {
            return new LineSplitEnumerator(str.AsSpan(), separator);
        }

        public ref struct LineSplitEnumerator
        {
            private ReadOnlySpan<char> _str;
            private readonly char _separator;

            public LineSplitEnumerator(ReadOnlySpan<char> str, char separator)
            {
                _str = str;
                _separator = separator;
                Current = default;
            }

            public LineSplitEnumerator GetEnumerator() => this;

            public bool MoveNext()
            {
                var span = _str;
                // Stopping on an empty remainder means empty input yields nothing, and a trailing
                // separator adds no empty last piece: "a,b," gives "a" and "b", while "a,,b" gives
                // "a", "", "b".
                if (span.Length == 0) return false;
                var index = span.IndexOf(_separator);
                if (index == -1)
                {
                    // The last piece has no separator after it, so its Separator is empty;
                    // clearing the remainder makes the next MoveNext return false.
                    _str = ReadOnlySpan<char>.Empty;
                    Current = new LineSplitEntry(span, ReadOnlySpan<char>.Empty);
                    return true;
                }
                var line = span.Slice(0, index);
                var separator = span.Slice(index, 1);
                Current = new LineSplitEntry(line, separator);
                _str = span.Slice(index + 1);
                return true;
            }

            public LineSplitEntry Current { get; private set; }
        }

        public readonly ref struct LineSplitEntry
        {
            public LineSplitEntry(ReadOnlySpan<char> line, ReadOnlySpan<char> separator)
            {
                Line = line;
                Separator = separator;
            }

            //源代码中的一行不包含换行符
            public ReadOnlySpan<char> Line { get; }
            public ReadOnlySpan<char> Separator { get; }

            //解构
            public void Deconstruct(out ReadOnlySpan<char> line, out ReadOnlySpan<char> separator)
            {
                line = Line;
                separator = Separator;
            }

            //方便赋值
            public static implicit operator ReadOnlySpan<char>(LineSplitEntry entry)
            {
                return entry.Line;
            }
        }
    }
}
