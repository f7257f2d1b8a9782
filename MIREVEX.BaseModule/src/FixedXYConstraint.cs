using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.ViewportConstraints;

namespace MIREVEX.BaseModule
{
    /// <summary>
    /// This is a simple class for creating a constraint
    /// on the x/Y values for a chart.  It will explicitly
    /// fix the x and Y axis at the specified values, regardless
    /// of what is happening in the data.
    /// </summary>
    public sealed class FixedXYConstraint : ViewportConstraint
    {
        #region Public Members

        /// <summary>
        /// The constraint to apply
        /// </summary>
        public DataRect ConstraintsRect = DataRect.Create(0, 0, 100, 0);

        #endregion

        #region Base Class Overrides

        /// <summary>
        /// This method enforces the constraint referenced in the property above by
        /// returning the constraint rectangle.  
        /// </summary>
        /// <param name="previousDataRect">The current rectangle of data</param>
        /// <param name="proposedDataRect">The proposed rectangle of data</param>
        /// <param name="viewport">The current viewport</param>
        /// <returns>The ConstraintsRect which will fix the x/Y axis in place</returns>
        public override DataRect Apply(DataRect previousDataRect, DataRect proposedDataRect, Viewport2D viewport)
        {
            return this.ConstraintsRect;
        }

        #endregion
    }
}
