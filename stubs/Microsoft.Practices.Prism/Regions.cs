// Stand-in for Prism 4's regions (Microsoft.Practices.Prism.Regions; not served here): a region manager holding named regions of views.
using System.Collections.Generic;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegion
    {
        IEnumerable<object> Views { get; }

        IEnumerable<object> ActiveViews { get; }

        void Add(object view);

        void Activate(object view);
    }

    public interface IRegionCollection
    {
        IRegion this[string regionName] { get; }
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }
    }

    public class Region : IRegion
    {
        private readonly List<object> views = new List<object>();
        private readonly List<object> activeViews = new List<object>();

        public IEnumerable<object> Views => views;

        public IEnumerable<object> ActiveViews => activeViews;

        public void Add(object view) => views.Add(view);

        /// <summary>Makes the view the region's only active view.</summary>
        public void Activate(object view)
        {
            activeViews.Clear();
            activeViews.Add(view);
        }
    }

    public class RegionManager : IRegionManager, IRegionCollection
    {
        private readonly Dictionary<string, IRegion> regions = new Dictionary<string, IRegion>();

        public IRegionCollection Regions => this;

        /// <summary>
        /// An unknown name makes a new empty region in this stub; Prism's region manager throws
        /// KeyNotFoundException instead.
        /// </summary>
        public IRegion this[string regionName] => regions.TryGetValue(regionName, out var region) ? region : regions[regionName] = new Region();
    }
}
