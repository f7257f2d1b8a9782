// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): what gives an axis its ticks and
// the labels under them. A label provider makes one text label per tick; SetCustomView lets the caller change each
// label (e.g. turn it) as it is made.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    public interface ITicksProvider<T>
    {
        /// <summary>The ticks for the range min..max, about count of them.</summary>
        T[] GetTicks(T min, T max, int count);
    }

    public abstract class LabelProviderBase<T>
    {
        private Action<LabelTickInfo<T>, UIElement> _customView;

        internal LabelProviderBase()
        {
        }

        /// <summary>Has handler called with each label made from now on.</summary>
        public void SetCustomView(Action<LabelTickInfo<T>, UIElement> handler)
        {
            _customView = handler;
        }

        internal UIElement[] CreateLabels(T[] ticks)
        {
            UIElement[] labels = new UIElement[ticks.Length];
            for (int i = 0; i < ticks.Length; i++)
            {
                labels[i] = CreateLabel(ticks, i);
            }
            return labels;
        }

        internal UIElement CreateLabel(T[] ticks, int index)
        {
            TextBlock label = new TextBlock { Text = GetText(ticks, index) };
            if (_customView != null)
            {
                _customView(new LabelTickInfo<T>(ticks[index], index), label);
            }
            return label;
        }

        /// <summary>The text of the label of ticks[index].</summary>
        internal abstract string GetText(T[] ticks, int index);
    }

    /// <summary>The tick a label is made for, and its index among the ticks.</summary>
    public class LabelTickInfo<T>
    {
        internal LabelTickInfo(T tick, int index)
        {
            Tick = tick;
            Index = index;
        }

        public T Tick { get; private set; }
        public int Index { get; private set; }
    }

    /// <summary>Ticks at round numbers (1, 2 or 5 times a power of ten apart) over the range.</summary>
    internal sealed class NumericTicksProvider : ITicksProvider<double>
    {
        public double[] GetTicks(double min, double max, int count)
        {
            if (double.IsNaN(min) || double.IsNaN(max) || double.IsInfinity(min) || double.IsInfinity(max) || !(max > min))
            {
                return new[] { min };
            }
            double rawStep = (max - min) / count;
            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(rawStep)));
            double normalized = rawStep / magnitude;
            double step = (normalized <= 1 ? 1 : normalized <= 2 ? 2 : normalized <= 5 ? 5 : 10) * magnitude;
            long first = (long)Math.Ceiling(min / step);
            long last = (long)Math.Floor(max / step);
            double[] ticks = new double[Math.Max(0, last - first + 1)];
            for (long i = first; i <= last; i++)
            {
                ticks[i - first] = i * step;
            }
            return ticks;
        }
    }

    /// <summary>Numbers as text, to six significant digits.</summary>
    internal sealed class NumericLabelProvider : LabelProviderBase<double>
    {
        internal override string GetText(double[] ticks, int index)
        {
            return ticks[index].ToString("G6");
        }
    }
}
