namespace libmpv.Collections
{
    public interface ISafeCollection
    {
        /// <summary>The item count as it is at the moment of the call.</summary>
        int TryGetLatestCountFaster();
    }
}
