/*
 * Holds the link's text, address and tooltip in dependency properties that the panel's three text
 * boxes bind to by element name, so each keystroke is written straight back to these properties. A
 * caller reads HyperlinkText, Uri and ToolTipText after the user has edited them, or sets them
 * beforehand to prefill the boxes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MIREVEX.Controls
{
   /// <summary>
   /// Interaction logic for AddHyperlinkDialog.xaml
   /// </summary>
   public partial class AddHyperlinkDialog : UserControl
   {
      #region Constructors

      public AddHyperlinkDialog()
      {
         this.InitializeComponent();

         this.Uri = "http://";
      }

      #endregion Constructors

      #region DependencyProperties

      /// <summary>
      /// Registered without default metadata, so HyperlinkText and ToolTipText stay null until the
      /// user types or a caller sets them.
      /// </summary>
      public static readonly DependencyProperty HyperlinkTextProperty = DependencyProperty.Register("HyperlinkText", typeof(string), typeof(AddHyperlinkDialog));
      public static readonly DependencyProperty UriProperty = DependencyProperty.Register("Uri", typeof(string), typeof(AddHyperlinkDialog));
      public static readonly DependencyProperty ToolTipTextProperty = DependencyProperty.Register("ToolTipText", typeof(string), typeof(AddHyperlinkDialog));

      #endregion DependencyProperties

      #region Properties

      public string HyperlinkText
      {
         get { return (string)GetValue(HyperlinkTextProperty); }
         set { SetValue(HyperlinkTextProperty, value); }
      }

      /// <summary>
      /// Returned exactly as typed, with no validation or trimming.
      /// </summary>
      public string Uri
      {
         get { return (string)GetValue(UriProperty); }
         set { SetValue(UriProperty, value); }
      }

      public string ToolTipText
      {
         get { return (string)GetValue(ToolTipTextProperty); }
         set { SetValue(ToolTipTextProperty, value); }
      }

      #endregion Properties
   }
}
