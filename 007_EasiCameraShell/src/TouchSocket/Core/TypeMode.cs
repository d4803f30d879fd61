/*
 * Flags for member kinds; All sets every bit and Self sets none.
 */
using System;

namespace TouchSocket.Core;

[Flags]
internal enum TypeMode : int
{
    All = -1,
    Self = 0,
    Field = 1 << 0,
    Property = 1 << 1,
    MethodReturn = 1 << 2,
    MethodParameter = 1 << 3
}
