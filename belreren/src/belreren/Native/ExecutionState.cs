/*
 * Bit flags that callers combine with OR; EsContinuous occupies the highest uint bit.
 */
using System;

namespace belreren.Native
{
    [Flags]
    public enum ExecutionState : uint
    {
        EsSystemRequired = 0x00000001,
        EsDisplayRequired = 0x00000002,
        EsAwaymodeRequired = 0x00000040,
        EsContinuous = 0x80000000
    }
}
