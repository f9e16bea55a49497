using System.Collections;
using System.Collections.Generic;

namespace libmpv.Collections
{
    /// <summary>A list whose items can be queried with LINQ while other threads change it.</summary>
    public interface ISafeList : IList, IEnumerable<object>
    {
    }
}
