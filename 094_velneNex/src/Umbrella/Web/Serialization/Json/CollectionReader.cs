/*
 * Enumerates the elements of a JSON array from a JsonReader, parsing one element per MoveNext
 * until a ']' is met. Subclasses parse each element in Read and report the character they stopped
 * on. That character is kept in _c and tells the next MoveNext whether a separator or the closing
 * bracket has already been consumed. The object is its own enumerator, so it can be walked only
 * once.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Umbrella.Web.Serialization.Json
{
    abstract class CollectionReader<T> : IEnumerator<T>, IEnumerable<T>
    {
        private readonly JsonReader _reader;
        /// <summary>
        /// Last character seen after an element or separator; null before the first read.
        /// </summary>
        private char? _c;
        private bool _isFirst = true;

        protected CollectionReader(JsonReader reader)
        {
            _reader = reader;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this;
        }

        /// <summary>
        /// Once a ']' has been consumed, this and every later call return false at once.
        /// </summary>
        public bool MoveNext()
        {
            var isFirst = _isFirst;
            _isFirst = false;

            if (_c == ']')
            {
                Current = default(T);
                return false;
            }

            if (isFirst)
            {
                return ReadFirst();
            }
            return ReadNext();
        }

        private bool ReadFirst()
        {
            _c = _reader.ReadNonWhiteSpaceChar();
            if (_c == ']')
            {
                Current = default(T);
                return false;
            }
            // A comma straight away, as in "[,1]", yields a default element rather than an error.
            if (_c == ',')
            {
                Current = default(T);
                return true;
            }
            Current = Read(_reader, _c.Value, out _c);
            return true;
        }

        private bool ReadNext()
        {
            // When Read did not stop on a comma, SkipToCharOrClosingChar is asked for one, and
            // false from it ends enumeration.
            if (_c != ',' && !_reader.SkipToCharOrClosingChar(',', out _c))
            {
                Current = default(T);
                return false;
            }

            _c = _reader.ReadNonWhiteSpaceChar();
            // An empty slot, such as the middle of "[1,,2]", yields default. A ']' after a
            // trailing comma also yields one default element, and the following call then ends.
            if (_c == ']' || _c == ',')
            {
                Current = default(T);
                return true;
            }

            Current = Read(_reader, _c.Value, out _c);
            return true;
        }

        public abstract T Read(JsonReader reader, char firstChar, out char? overChar);

        public void Reset()
        {
            throw new NotSupportedException();
        }

        public T Current { get; set; }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public void Dispose()
        {
            
        }
    }
}
