// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): the points a graph draws. An
// EnumerableDataSource maps each item of a collection to a point through the X and Y mappings it is given; the
// collection is read again each time the points are asked for, so changed items show at the next redraw.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    public interface IPointDataSource
    {
        IEnumerable<Point> GetPoints();
    }

    public class EnumerableDataSource<T> : IPointDataSource
    {
        private readonly IEnumerable<T> _data;
        private Func<T, double> _xMapping;
        private Func<T, double> _yMapping;

        public EnumerableDataSource(IEnumerable<T> data)
        {
            _data = data;
        }

        public void SetXMapping(Func<T, double> mapping)
        {
            _xMapping = mapping;
        }

        public void SetYMapping(Func<T, double> mapping)
        {
            _yMapping = mapping;
        }

        public IEnumerable<Point> GetPoints()
        {
            return _data.Select(item => new Point(_xMapping(item), _yMapping(item)));
        }
    }
}
