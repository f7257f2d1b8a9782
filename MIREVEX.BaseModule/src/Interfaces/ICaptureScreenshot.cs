/*
 * Contract for a view that can be captured as an image, saved to a file or resized, and that
 * exposes its header text, parent and current size.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace MIREVEX.BaseModule.Interfaces
{
	public interface ICaptureScreenshot
	{
		#region Properties
		string HeaderText { get; }
		DependencyObject Parent { get; }
		double Width { get; }
		double Height { get; }
		#endregion Properties

		#region Methods
		BitmapSource CreateJpegScreenshot();
		void SaveScreenShotToFile( string imgFile );
		void ResetSize( double width, double height );
		#endregion Methods
	}
}
