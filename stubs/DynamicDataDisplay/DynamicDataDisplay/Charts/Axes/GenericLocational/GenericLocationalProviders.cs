// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): ticks and labels of an axis taken
// from a list of items, e.g. one tick per filter band at its coordinate, labelled with its name. Both providers are
// given the same list: the ticks provider gives every item's coordinate in list order, so tick i is item i and the
// label provider labels it from the same item; the axis shows those in the visible range.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Research.DynamicDataDisplay.Charts.Axes.GenericLocational
{
    public class GenericLocationalLabelProvider<TItem, TAxis> : LabelProviderBase<TAxis>
    {
        private readonly IList<TItem> _collection;
        private readonly Func<TItem, string> _displayMemberMapping;

        public GenericLocationalLabelProvider(IList<TItem> collection, Func<TItem, string> displayMemberMapping)
        {
            _collection = collection;
            _displayMemberMapping = displayMemberMapping;
        }

        internal override string GetText(TAxis[] ticks, int index)
        {
            return index < _collection.Count ? _displayMemberMapping(_collection[index]) : string.Empty;
        }
    }

    public class GenericLocationalTicksProvider<TItem, TAxis> : ITicksProvider<TAxis>
    {
        private readonly IList<TItem> _collection;
        private readonly Func<TItem, TAxis> _axisMapping;

        public GenericLocationalTicksProvider(IList<TItem> collection, Func<TItem, TAxis> axisMapping)
        {
            _collection = collection;
            _axisMapping = axisMapping;
        }

        /// <summary>Every item's coordinate, in list order, whatever the range.</summary>
        public TAxis[] GetTicks(TAxis min, TAxis max, int count)
        {
            return _collection.Select(_axisMapping).ToArray();
        }
    }
}
