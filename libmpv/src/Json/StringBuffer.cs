/*
 * A forward-only reader over one string that tracks a read position, so Peek, Read, ReadToEnd and
 * ReadLine consume the text the way a text reader does. Once the position reaches the length, Peek
 * and Read return -1; after disposal the string is dropped and reads return -1 or an empty string.
 */
using System;
using libmpv.Extensions;

namespace libmpv.Json
{
    public class StringBuffer : IDisposable
    {
        private string _buffer;
        private int _pos;
        private int _length;

        public int Length { get { return _length; } }

        /// <summary>
        /// The setter clamps values at or past the length to the last index: with a length of 5,
        /// setting 9 gives 4.
        /// </summary>
        public int Position { get { return _pos; } set { _pos = value < _length ? value : _length - 1;} }

        public StringBuffer(string input)
        {
            _buffer = input;
            _length = input == null ? 0 : input.Length;
        }

        /// <summary>
        /// Closes the StringBuffer and releases any system resources associated with the StringBuffer. 
        /// </summary>
        public void Close()
        {
            Dispose(true);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected void Dispose(bool disposing)
        {
            // Clearing the buffer makes every later read take its null branch.
            _buffer = null;
            _pos = 0;
            _length = 0;
        }

        public int Peek()
        {
            if (_buffer == null || _pos == _length)
            {
                return -1;
            }
            return _buffer[_pos];
        }

        public int Read()
        {
            if (_buffer == null || _pos == _length)
            {
                return -1;
            }
            return _buffer[_pos++];
        }

        /// <summary>
        /// Takes an explicit range that is independent of the position, which it leaves unchanged;
        /// end is exclusive, so start 2 and end 5 yield three characters.
        /// </summary>
        public string Read(int start, int end)
        {
            if (_buffer == null || start < 0 || end < 0)
            {
                return StringExtensions.Empty;
            }
            return _buffer.UnsafeSubstring(start, end - start);
        }

        public string ReadToEnd()
        {
            if (_buffer == null)
            {
                return StringExtensions.Empty;
            }

            string chars;
            // At position zero the whole string is returned without building a substring.
            if (_pos == 0)
            {
                chars = _buffer;
            }
            else
            {
                chars = _buffer.UnsafeSubstring(_pos, _length - _pos);
            }

            _pos = _length;
            return chars;
        }

        public string ReadLine()
        {
            if (_buffer == null)
            {
                return StringExtensions.Empty;
            }

            int i = _pos;
            while (i < _length)
            {
                char ch = _buffer[i];
                if (ch == '\r' || ch == '\n')
                {
                    string result = _buffer.UnsafeSubstring(_pos, i - _pos);
                    // Moves the position past the terminator, and a "\r\n" pair counts as a single
                    // line break.
                    _pos = i + 1;
                    if (ch == '\r' && _pos < _length && _buffer[_pos] == '\n')
                    {
                        _pos++;
                    }
                    return result;
                }
                i++;
            }

            // Trailing text without a line break is still returned as the last line; null means
            // nothing was left to read.
            if (i > _pos)
            {
                string result = _buffer.UnsafeSubstring(_pos, i - _pos);
                _pos = i;
                return result;
            }

            return null;
        }
    }
}
