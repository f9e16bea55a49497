using System.ComponentModel;

namespace libmpv.Extensions
{
    public static class CollectionViewExtensions
    {
        /// <summary>Rebuilds the view from its source collection.</summary>
        public static void RaiseRefresh(this ICollectionView view) => view.Refresh();
    }
}
