using System.Runtime.InteropServices;

namespace System.Buffers
{
    public sealed class UnmanagedMemoryManager<T> : MemoryManager<T> where T : unmanaged
    {
        private readonly unsafe T* _pointer;
        private readonly int _length;

        public unsafe UnmanagedMemoryManager(Span<T> span)
        {
            fixed (T* ptr = &(MemoryMarshal.GetReference(span)))
            {
                _pointer = ptr;
                _length = span.Length;
            }
        }
        public unsafe UnmanagedMemoryManager(T* pointer, int length)
        {
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(length));
            }

            _pointer = pointer;
            _length = length;
        }
        public override unsafe Span<T> GetSpan()
        {
            return new Span<T>(_pointer, _length);
        }
        public override unsafe MemoryHandle Pin(int elementIndex = 0)
        {
            if (elementIndex < 0 || elementIndex >= _length)
            {
                throw new ArgumentOutOfRangeException(nameof(elementIndex));
            }

            return new MemoryHandle(_pointer + elementIndex);
        }
        public override void Unpin()
        {
        }
        protected override void Dispose(bool disposing)
        {
        }
    }
}
