/*
 * Draws a movable text label on a DynamicDataDisplay plot, placed in data coordinates, with a
 * FilledArrow whose start is kept on the label's nearest edge. A configurable instance gets a
 * context menu with these actions: delete, edit text, change font and colors, show or hide the
 * arrow, recolor it, and optionally lock to an axis through a callback the caller supplies.
 * Deletion and arrow toggles reach the owner through OnWindowCommand. The first child of the inner
 * stack panel is the message, a TextBlock or, while editing, a TextBox. Styling, swapping and
 * serialization all read and write that child. Dragging the label or the arrow head shares one set
 * of drag fields and re-anchors the arrow start after each move.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System;
using System.Xml;
using System.ComponentModel;
using System.Windows.Markup;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay;
using System.Collections.Generic;
using MIREVEX.CommonClasses;
using System.Reflection;
using MIREVEX.Controls;
using MIREVEX.Localizer;
using System.Windows.Threading;

namespace MIREVEX.BaseModule
{
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : PositionalViewportUIContainer
    {
        /// <summary>
        /// Called when a lock-to-axis menu item is clicked, with the entry from that item's Tag and
        /// the item's new checked state; if the call throws, the menu item's check is reverted.
        /// </summary>
        public delegate void LockToAxisDelegate(MessageWindow mw, MessageWindow.LockToAxisStorage ltas, bool isLocked); 

        /// <summary>
        /// One entry of the lock-to-axis menu: TextBrush, Text and Tooltip style and label the menu
        /// item, and the whole object travels as the item's Tag back to the lock callback.
        /// </summary>
        public class LockToAxisStorage
        {
            public string Name;
            public Brush TextBrush; 
            public string Text;
            public string Tooltip;
        }
        /// <summary>
        /// Arrow created in the constructor; the owner adds it to the plot, and its start and end
        /// points are in data coordinates like Position.
        /// </summary>
        private FilledArrow _arrow;
        private bool _canConfigure;
        /// <summary>
        /// Flag written by Serialize and flipped by the Show/Hide Arrow menu item; the setter and
        /// the toggle only store it and do not change the arrow's Visibility.
        /// </summary>
        private bool _arrowIsVisible;
        /// <summary>
        /// Stroke saved when an arrow drag begins, so the red drag highlight can be undone on mouse
        /// up.
        /// </summary>
        Brush _saveArrowStroke;
        
        /// <summary>
        /// Drag state shared by the label and the arrow handlers; _dragStart and _shift are in data
        /// coordinates, not pixels.
        /// </summary>
        bool _dragging;
        Point _dragStart;
        Vector _shift;
        private bool _autoShowAndHide = true;
        private bool _hasBeenInitialized;
        /// <summary>
        /// Handler delegates kept in fields so the same instances are attached to each new message
        /// element and detached again in SwapMessageValue.
        /// </summary>
        MouseButtonEventHandler _windowMouseDown;
        MouseEventHandler _windowMouseMove;
        MouseButtonEventHandler _windowMouseUp; 

        /// <summary>
        /// Attribute names used by Serialize and Deserialize; both sides read these constants, so a
        /// name changed here changes the stored format for both directions.
        /// </summary>
        public static readonly string ArrowLineColorAttributeName = "ArrowLineColor";
        public static readonly string ArrowThicknessAttributeName = "ArrowThickness";
        public static readonly string ArrowVisibleAttributeName = "ArrowVisible";
        public static readonly string ArrowStartXAttributeName = "ArrowStartX";
        public static readonly string ArrowStartYAttributeName = "ArrowStartY";
        public static readonly string ArrowEndXAttributeName = "ArrowEndtX";
        public static readonly string ArrowEndYAttributeName = "ArrowEndY";
        public static readonly string TextAttributeName = "Text";
        public static readonly string TopAttributeName = "Top";
        public static readonly string LeftAttributeName = "Left";
        public static readonly string FontFamilyAttributeName = "FontFamily";
        public static readonly string FontStyleAttributeName = "FontStyle";
        public static readonly string FontWeightAttributeName = "FontWeight";
        public static readonly string FontSizeAttributeName = "FontSize";
        public static readonly string BackgroundAttributeName = "Background";
        public static readonly string ForegroundAttributeName = "Foreground";

        /// <summary>
        /// Ctor to produce a moveable label on a plot, 
        /// with an arow so it can point to specific things in the plot
        /// </summary>
        public MessageWindow(bool canConfigure)
        {
            // Position starts at the data origin until MakeDefaultLabel or a caller sets X and Y.
            InitializeComponent();
            this.Position = new Point(0, 0);

            _canConfigure = canConfigure;

            _arrow = new FilledArrow();
            // One below the label's own Z index, so the arrow is drawn underneath the label where
            // they overlap.
            Panel.SetZIndex(_arrow, Panel.GetZIndex(this) - 1);

            _windowMouseDown = MessageWindow_LeftMouseDown;
            _windowMouseMove = MessageWindow_MouseMove;
            _windowMouseUp = MessageWindow_LeftMouseUp; 

            // Only configurable labels get the context menu and a draggable arrow; text drags are
            // wired later, per message element, in AddTextBlock.
            if (_canConfigure == true)
            {
                // Built with no lock-to-axis entries; a caller that wants them calls
                // AddContextMenu again, which replaces this menu.
                AddContextMenu(null, null);
                _arrow.MouseDown += Arrow_LeftMouseDown;
                _arrow.MouseMove += Arrow_MouseMove;
                _arrow.MouseUp += Arrow_LeftMouseUp;
            }

            // Only the stored flag; RefreshArrowSettings and the arrow's own Visibility are
            // untouched here.
            ArrowIsVisible = false; 
        }

        public delegate void WindowCommandDelegate(MessageWindow mw, ClientWindowCommand command);
        /// <summary>
        /// Raised by SendCommandToClient for delete and arrow show/hide; exceptions thrown by
        /// handlers are swallowed there.
        /// </summary>
        public event WindowCommandDelegate OnWindowCommand; 

        /// <summary>
        /// Builds a label holding one wrapping TextBlock. Top goes to Y and left goes to X, both in
        /// data coordinates. Adding the block also marks the label initialized and shows it when
        /// AutoShowAndHide is on.
        /// </summary>
        public static MessageWindow MakeDefaultLabel(bool canConfigure, string text, double top, double left)
        {
            var uiRepresentation = new MessageWindow(canConfigure);
            var content = new TextBlock
            {
                TextWrapping = TextWrapping.Wrap,
                Text = text
            };
            uiRepresentation.Y = top;
            uiRepresentation.X = left;
            uiRepresentation.AddTextBlock(content);
            return uiRepresentation;
        }

        /// <summary>
        /// When true, UpdateVisibility hides the label once its panel is empty and shows it again
        /// when content is added; when false, visibility is left to the caller.
        /// </summary>
        public bool AutoShowAndHide
        {
            get { return _autoShowAndHide; }
            set {  _autoShowAndHide = value; }
        }

        public FilledArrow DisplayArrrow { get { return _arrow; } }
        public Grid ContentGrid { get { return grid; } }
        public Panel ContentPanel { get { return stackPanel; } }
        
        /// <summary>
        /// Point is a struct, so a single coordinate is changed by building a new Position that
        /// keeps the other one.
        /// </summary>
        public double X
        {
            get { return Position.X;}
            set { Position = new Point(value, Position.Y);}
        }

        public double Y
        {
            get { return Position.Y; }
            set { Position = new Point(Position.X, value); }
        }

        public Point ArrowStart
        {
            get { return _arrow.StartPoint;}
            set { _arrow.StartPoint = value; }
        }

        public Point ArrowEnd
        {
            get { return _arrow.EndPoint; }
            set { _arrow.EndPoint = value; }
        }

        public double ArrowStrokeThickness 
        {
            get { return _arrow.StrokeThickness; }
            set { _arrow.StrokeThickness = value; }
        }

        /// <summary>
        /// Sets both stroke and fill so the arrow's head and shaft share one color; the getter
        /// reports only the stroke.
        /// </summary>
        public Brush ArrowLineColor
        {
            get { return _arrow.Stroke; }
            set { _arrow.Stroke = value; _arrow.Fill = value; }
        }

        public bool ArrowIsVisible
        {
            get { return _arrowIsVisible; }
            set {   _arrowIsVisible = value; }
        }

        /// <summary>
        /// Becomes true on the first AddTextBlock and is never reset, even by ClearItems.
        /// </summary>
        public bool HasBeenInitialized {  get { return _hasBeenInitialized; } }

        /// <summary>
        /// Do not save ourselves -- caller must iterate and save the Arrow and the Message separately
        /// </summary>
        /// <returns></returns>
        public override bool ShouldSerializeContent()
        {
            return false; 
        }

        /// <summary>
        /// Hides the label afterwards when AutoShowAndHide is on; the removed elements keep the
        /// drag handlers attached in AddTextBlock.
        /// </summary>
        public void ClearItems()
        {
            stackPanel.Children.Clear();
            UpdateVisibility();
        }

        /// <summary>
        /// Hooks the label's drag handlers onto the block itself, so pressing on the text starts a
        /// drag of the whole label.
        /// </summary>
        public void AddTextBlock(TextBlock textBlock)
        {
            _hasBeenInitialized = true; 
            stackPanel.Children.Add(textBlock);
            textBlock.MouseLeftButtonDown += _windowMouseDown;
            textBlock.MouseMove += _windowMouseMove;
            textBlock.MouseLeftButtonUp += _windowMouseUp; 
            UpdateVisibility();
        }

        public void RemoveTextBlock(TextBlock textBlock)
        {
            stackPanel.Children.Remove(textBlock);
            UpdateVisibility();
        }

        /// <summary>
        /// Builds a new context menu and replaces any earlier one. Delete, edit text, font and
        /// color actions come first, then arrow show/hide and arrow color, then one checkable item
        /// per lock entry when the list is non-empty. The lock callback is needed only when entries
        /// are given.
        /// </summary>
        public void AddContextMenu(List<LockToAxisStorage> lockToAxisEntries, LockToAxisDelegate lockCallback)
        {
            var lockMenu = new ContextMenu();
            
            var deleteCmd = new MenuItem
            {
                Header = MIREVEXLocalizer.TranslateString("Delete Label"),
                ToolTip = MIREVEXLocalizer.TranslateString("Delete Label"),
                Icon = LoadImage("Delete.png")
            };
            // The label does not remove itself; the owner is told through OnWindowCommand and must
            // do the removal.
            deleteCmd.Click += (d, e) => 
            {
                SendCommandToClient(ClientWindowCommand.WindowDeleted);           
            };
            lockMenu.Items.Add(deleteCmd);
            lockMenu.Items.Add(new Separator());
            
            var editTextCmd = new MenuItem
            { 
                Header = MIREVEXLocalizer.TranslateString("Edit Text"),
                ToolTip = MIREVEXLocalizer.TranslateString("Edit Text"),
                Icon = LoadImage("EditData.png")
            };
            // Swaps the TextBlock for a TextBox carrying the same text and style, then focuses it;
            // pressing Enter in that box swaps back.
            editTextCmd.Click += (d, e) =>
            {
                var singleMess = new TextBox();
                singleMess.AcceptsReturn = true;
                singleMess.PreviewKeyDown += (object sender, System.Windows.Input.KeyEventArgs t) =>
                {
                    // if we accept returns when others forget ctrl, 
                    // then everybody can still enter returns as well as us old timers
                    // who know a ctr/return is the right thing to do 
                    if (System.Windows.Input.Keyboard.IsKeyDown(Key.Enter))
                    {
                        // Ctrl+Enter inserts a newline at the caret and moves the caret past it;
                        // marking the event handled keeps the swap-back check below from running.
                        if ((Keyboard.IsKeyDown(Key.LeftCtrl)) || (Keyboard.IsKeyDown(Key.RightCtrl)))
                        {
                            t.Handled = true;
                            var tbox = (TextBox)sender;
                            int curpos = tbox.SelectionStart;
                            tbox.Text = tbox.Text.Insert(curpos, "\n");
                            tbox.SelectionStart = curpos + 1;
                        }
                    }

                    // This gives us our us* old school functionality of enter just dismissing without editing.
                    // There is no other way to exit this thing as a Window or ContentControl would be doing. 
                    if (System.Windows.Input.Keyboard.IsKeyDown(Key.Enter))
                    {
                        // A plain Enter leaves the event unhandled, so a fresh TextBlock replaces
                        // the TextBox; SwapMessageValue copies the edited text and style into it.
                        if (t.Handled == false)
                        {
                            this.SwapMessageValue(new TextBlock());
                        }
                    }
                };
                this.SwapMessageValue(singleMess);
                singleMess.Focus();
            };
            lockMenu.Items.Add(editTextCmd);

            var editFontCmd = new MenuItem
            { 
                Header = MIREVEXLocalizer.TranslateString("Change Text Font"),
                ToolTip = MIREVEXLocalizer.TranslateString("Change Text Font"),
                Icon = LoadImage("AxisTitleFont.png")
            };
            editFontCmd.Click += (d, e) =>
            {
                // Needs at least one message element; the element itself is passed so the font
                // chooser can read and write its font properties, and its text is used as the
                // preview.
                DependencyObject displayText = this.stackPanel.Children[0];
                ShowChooseFontDialog(displayText, (displayText is TextBox) ? ((TextBox)displayText).Text : ((TextBlock)displayText).Text);
            }; 
            lockMenu.Items.Add(editFontCmd);

            var editTFColorCmd = new MenuItem
            {
                Header = MIREVEXLocalizer.TranslateString("Change Text Foreground Color"),
                ToolTip = MIREVEXLocalizer.TranslateString("Change Text Foreground Color"),
                Icon = LoadImage("Colorize.png")
            };
           editTFColorCmd.Click += (d, e) =>
            {
                ChangeMessageColor(true);
            };
            lockMenu.Items.Add(editTFColorCmd);

            var editTBGColorCmd = new MenuItem
            {
                Header = MIREVEXLocalizer.TranslateString("Change Text Background Color"),
                ToolTip = MIREVEXLocalizer.TranslateString("Change Text Background Color"),
                Icon = LoadImage("Colorize.png")
            };
            editTBGColorCmd.Click += (d, e) =>
            {
                ChangeMessageColor(false);
            };
            lockMenu.Items.Add(editTBGColorCmd);
            lockMenu.Items.Add(new Separator());

            var showOrHideArrow = new MenuItem
            {
                Header = MIREVEXLocalizer.TranslateString("Show/Hide Arrow"),
                ToolTip = MIREVEXLocalizer.TranslateString("Show/Hide Arrow"),
                Icon = LoadImage("NormalCursor.png")
            };
            showOrHideArrow.Click += (d, e) =>
            {
                // RefreshArrowSettings runs on both toggles, so showing or hiding resets the arrow
                // to the default layout, color and thickness.
                _arrowIsVisible = !_arrowIsVisible;
                RefreshArrowSettings();

                // notify that we are to store this differently than the message itself 
                    SendCommandToClient(_arrowIsVisible == true ?
                        ClientWindowCommand.ArrowShown :
                        ClientWindowCommand.ArrowHidden); 
            };
            lockMenu.Items.Add(showOrHideArrow);

            var editAColorCmd = new MenuItem
            {
                Header = MIREVEXLocalizer.TranslateString("Change Arrow Color"),
                ToolTip = MIREVEXLocalizer.TranslateString("Change Arrow Color"),
                Icon = LoadImage("Colorize.png")
            };
            editAColorCmd.Click += (d, e) =>
            {

                // The picker is seeded from the arrow color only when it is a solid brush; other
                // brushes leave the picker's own default.
                MIREVEX.Controls.ColorPickerWindow picker = new MIREVEX.Controls.ColorPickerWindow();
                var critArrowBrush = ArrowLineColor as System.Windows.Media.SolidColorBrush;
                if (critArrowBrush != null)
                {
                    picker.Color = critArrowBrush.Color;
                }
                bool? retval = picker.ShowDialog();
                // ShowDialog returns a nullable bool, so only an explicit true applies the chosen
                // color.
                if (retval != null && retval.Value == true)
                {
                    ArrowLineColor = new SolidColorBrush(picker.Color);
                }
            };
            lockMenu.Items.Add(editAColorCmd);

            if (lockToAxisEntries != null && lockToAxisEntries.Count > 0)
            {
                lockMenu.Items.Add(new Separator());
                
                foreach (var lock_t in lockToAxisEntries)
                {
                    var lockItem = new MenuItem
                    {
                        Foreground = lock_t.TextBrush,
                        Header = lock_t.Text,
                        ToolTip = lock_t.Tooltip,
                        IsCheckable = true,
                        IsChecked = false,
                        Tag = lock_t
                    };

                    lockItem.Click += (d, e) =>
                    {
                        // Unchecks every other lock item in the menu, so at most one lock entry
                        // stays checked at a time; items without a LockToAxisStorage tag are
                        // skipped.
                        foreach (object item in this.ContextMenu.Items)
                        {
                            if ((item is MenuItem) && (((MenuItem)item).Tag is LockToAxisStorage))
                            {
                                if (item != lockItem)
                                {
                                    ((MenuItem)item).IsChecked = false;
                                }
                            }
                        }

                        var itemData = (LockToAxisStorage)lockItem.Tag;
                        // The callback receives the state the click just set; if it throws, the
                        // check is flipped back so the menu matches the state before the click.
                        try
                        {
                            lockCallback(this, itemData, lockItem.IsChecked);
                        }
                        catch 
                        {
                            lockItem.IsChecked = !lockItem.IsChecked;
                        }
                    };
                    lockMenu.Items.Add(lockItem);
                }
            }

            this.ContextMenu = lockMenu;
        }

        /// <summary>
        /// Writes attributes only, into an element the caller has already started. Style and text
        /// come from the first panel child, read as a TextBox if it is one and otherwise as a
        /// TextBlock. Numbers go through ToString in the current culture, which matches the
        /// double.TryParse calls in Deserialize.
        /// </summary>
        public void Serialize(XmlWriter writer)
        {
            DependencyObject critter = this.stackPanel.Children[0];

            Brush critBGBrush, critFGBrush;
            FontFamily critFontFamily;
            FontStyle critFontStyle;
            FontWeight critFontWeight;
            double critFontSize;
            string critText;

            if (critter is TextBox)
            {
                var tb = (TextBox)critter;
                critBGBrush = tb.Background;
                critFGBrush = tb.Foreground;
                critFontFamily = tb.FontFamily;
                critFontStyle = tb.FontStyle;
                critFontWeight = tb.FontWeight;
                critFontSize = tb.FontSize;
                critText = tb.Text;
            }
            else // (critter is TextBlock)
            {
                var tb = (TextBlock)critter;
                critBGBrush = tb.Background;
                critFGBrush = tb.Foreground;
                critFontFamily = tb.FontFamily;
                critFontStyle = tb.FontStyle;
                critFontWeight = tb.FontWeight;
                critFontSize = tb.FontSize;
                critText = tb.Text;
            }

            // Brushes go through their TypeDescriptor converter, and null brushes are left out, so
            // Deserialize falls back to its defaults for them.
            if (ArrowLineColor != null)
            {
                var converter = System.ComponentModel.TypeDescriptor.GetConverter(ArrowLineColor);
                writer.WriteAttributeString(ArrowLineColorAttributeName, converter.ConvertToString(ArrowLineColor));
            }
            
            writer.WriteAttributeString(ArrowThicknessAttributeName, ArrowStrokeThickness.ToString());
            writer.WriteAttributeString(ArrowVisibleAttributeName, _arrowIsVisible.ToString());

            writer.WriteAttributeString(ArrowStartXAttributeName, ArrowStart.X.ToString());
            writer.WriteAttributeString(ArrowStartYAttributeName, ArrowStart.Y.ToString());
            writer.WriteAttributeString(ArrowEndXAttributeName, ArrowEnd.X.ToString());
            writer.WriteAttributeString(ArrowEndYAttributeName, ArrowEnd.Y.ToString());
            
            writer.WriteAttributeString(TopAttributeName, Y.ToString());        // double
            writer.WriteAttributeString(LeftAttributeName, X.ToString());       // double
            writer.WriteAttributeString(TextAttributeName, critText);
            writer.WriteAttributeString(FontFamilyAttributeName, critFontFamily.ToString());
            writer.WriteAttributeString(FontStyleAttributeName, critFontStyle.ToString());
            writer.WriteAttributeString(FontWeightAttributeName, critFontWeight.ToString());
            writer.WriteAttributeString(FontSizeAttributeName, critFontSize.ToString());       // double
            if (critBGBrush != null)
            {
                var converter = System.ComponentModel.TypeDescriptor.GetConverter(critBGBrush);
                writer.WriteAttributeString(BackgroundAttributeName, converter.ConvertToString(critBGBrush));
            }
            if (critFGBrush != null)
            {
                var converter = System.ComponentModel.TypeDescriptor.GetConverter(critFGBrush);
                writer.WriteAttributeString(ForegroundAttributeName, converter.ConvertToString(critFGBrush));
            }
        }

        /// <summary>
        /// Rebuilds a configurable label from attributes written by Serialize; returns null for a
        /// null node. Missing attributes keep the defaults set here. A number that fails to parse
        /// becomes 0, except font size (15) and arrow thickness (2), and a bad visibility flag
        /// becomes true. Errors from the brush and font converters are not caught here.
        /// </summary>
        public static MessageWindow Deserialize(XmlElement node)
        {
            if (node == null)
            {
                return null;
            }

            string critText = string.Empty;
            double critTop = 0;
            double critLeft = 0;
            XmlAttribute theAttr;

            theAttr = node.Attributes[TextAttributeName];
            if (theAttr != null)
            {
                critText = theAttr.Value;
            }
            theAttr = node.Attributes[TopAttributeName];
            if (theAttr != null)
            {
                double.TryParse(theAttr.Value, out critTop);
            }
            theAttr = node.Attributes[LeftAttributeName];
            if (theAttr != null)
            {
                double.TryParse(theAttr.Value, out critLeft);
            }
            
            // Created configurable so the restored label has its context menu and draggable arrow.
            var mw = MakeDefaultLabel(true, critText, critTop, critLeft);         // so we can configure after reading

            TextBlock critical = mw.stackPanel.Children[0] as TextBlock;         // we know it's a textblock because we just created it with one
            theAttr = node.Attributes[FontFamilyAttributeName];
            if (theAttr != null)
            {
                critical.FontFamily = new FontFamily(theAttr.Value);
            }
            theAttr = node.Attributes[FontStyleAttributeName];
            if (theAttr != null)
            {
                critical.FontStyle = (FontStyle)new FontStyleConverter().ConvertFromString(theAttr.Value);
            }
            theAttr = node.Attributes[FontWeightAttributeName];
            if (theAttr != null)
            {
                critical.FontWeight = (FontWeight)new FontWeightConverter().ConvertFromString(theAttr.Value);
            }
            theAttr = node.Attributes[FontSizeAttributeName];
            if (theAttr != null)
            {
                double critFontSize = 15;
                if (!double.TryParse(theAttr.Value, out critFontSize))
                {
                    critFontSize = 15;
                }
                critical.FontSize = critFontSize;
            }
            theAttr = node.Attributes[BackgroundAttributeName];
            if (theAttr != null)
            {
                var converter = new BrushConverter();
                critical.Background = (Brush)converter.ConvertFromString(theAttr.Value);
            }
            theAttr = node.Attributes[ForegroundAttributeName];
            if (theAttr != null)
            {
                var converter = new BrushConverter();
                critical.Foreground = (Brush)converter.ConvertFromString(theAttr.Value);
            }

            // With no stored arrow color the arrow is black.
            Brush arrBrush = Brushes.Black;
            theAttr = node.Attributes[ArrowLineColorAttributeName];
            if (theAttr != null)
            {
                var converter = new BrushConverter();
                arrBrush = (Brush)converter.ConvertFromString(theAttr.Value);
            }
            mw.ArrowLineColor = arrBrush;

            theAttr = node.Attributes[ArrowThicknessAttributeName];
            if (theAttr != null)
            {
                double critThickness = 2;
                if (!double.TryParse(theAttr.Value, out critThickness))
                {
                    critThickness = 2;
                }
                mw.ArrowStrokeThickness = critThickness;
            }

            theAttr = node.Attributes[ArrowVisibleAttributeName];
            if (theAttr != null)
            {
                bool critVisible = true;
                if (!bool.TryParse(theAttr.Value, out critVisible))
                {
                    critVisible = true;
                }
                mw.ArrowIsVisible = critVisible;
            }

            // Each arrow coordinate missing from the element stays at 0.
            Point arrowStart = new Point();
            Point arrowEnd = new Point(); 
            theAttr = node.Attributes[ArrowStartXAttributeName];
            if (theAttr != null)
            {
                double critDouble = 0;
                double.TryParse(theAttr.Value, out critDouble);
                arrowStart.X = critDouble;
            }
            theAttr = node.Attributes[ArrowStartYAttributeName];
            if (theAttr != null)
            {
                double critDouble = 0;
                double.TryParse(theAttr.Value, out critDouble);
                arrowStart.Y = critDouble;
            }
            theAttr = node.Attributes[ArrowEndXAttributeName];
            if (theAttr != null)
            {
                double critDouble = 0;
                double.TryParse(theAttr.Value, out critDouble);
                arrowEnd.X = critDouble;
            }
            theAttr = node.Attributes[ArrowEndYAttributeName];
            if (theAttr != null)
            {
                double critDouble = 0;
                double.TryParse(theAttr.Value, out critDouble);
                arrowEnd.Y = critDouble;
            }
            mw.ArrowStart = arrowStart;
            mw.ArrowEnd = arrowEnd;
            return mw;
        }

        // we're doing this at the moment to determine where the arrow needs to go
        public bool IsPointInWindow(Point pt)
        {
            // Without a plotter there is no screen transform, so no point counts as inside.
            if (this.Plotter == null)
            {
                return false; 
            }
            Size critSize = new Size(this.ActualWidth, this.ActualHeight);
            // The box is centered on the screen position of Position, so its top-left corner is
            // half the actual size up and left of it.
            Point mtop = Plotter.Transform.DataToScreen(Position);
            mtop.X = mtop.X - (critSize.Width / 2);
            mtop.Y = mtop.Y - (critSize.Height / 2);
            Rect critRect = new Rect(mtop, critSize);
            bool isIn = critRect.Contains(pt);
            return isIn; 
        }

        /// <summary>
        /// Finds the side of the label box that the arrow end lies furthest beyond, in screen
        /// pixels, and moves the arrow start to the middle of that side. Example: a 80x40 box
        /// centered at (100,100) spans x 60 to 140 and y 80 to 120; an end at (300,110) gives top
        /// -30, bottom -10, left -240 and right 160. Right wins, so the start becomes (140,100).
        /// </summary>
        public void LockArrowStartToMessageBox()
        {
            Point centerPos = this.Plotter.Viewport.Transform.DataToScreen(this.Position);
            Point endPos = this.Plotter.Viewport.Transform.DataToScreen(_arrow.EndPoint);

            double critYdiv2 = this.ActualHeight / 2;
            double critXdiv2 = this.ActualWidth / 2;

            double leftX = centerPos.X - critXdiv2;
            double topY = centerPos.Y - critYdiv2;
            double rightX = centerPos.X + critXdiv2;
            double bottomY = centerPos.Y + critYdiv2;

            // Each difference is positive when the end lies outside that side; ties are resolved
            // bottom, then top, then left, then right.
            double topDif = topY - endPos.Y;
            double botDif = endPos.Y - bottomY;
            double leftDif = leftX - endPos.X;
            double rightDif = endPos.X - rightX;
            double resDif = Math.Max(botDif, Math.Max(topDif, Math.Max(leftDif, rightDif)));
            if (resDif == botDif)
            {
                centerPos.Y += this.ActualHeight / 2;
            }
            else if (resDif == topDif)
            {
                centerPos.Y -= this.ActualHeight / 2;
            }
            else if (resDif == leftDif)
            {
                centerPos.X -= this.ActualWidth / 2;
            }
            else // rightDif
            {
                centerPos.X += this.ActualWidth / 2;
            }

            // Converted back to data coordinates because the arrow's points are stored in data
            // space.
            _arrow.StartPoint = this.Plotter.Transform.ScreenToData(centerPos);
        }

        private void UpdateVisibility()
        {
            // A label that is not Hidden (for example Collapsed) is not changed when content is
            // added; emptying the panel always hides it when auto mode is on.
            if (stackPanel.Children.Count > 0 )
            {
                if (Visibility == Visibility.Hidden)
                {
                    if (_autoShowAndHide == true)
                    {
                        Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
            else 
            {
                if (_autoShowAndHide == true)
                {
                    Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        private void UpdateUIRepresentation()
        {
            LockArrowStartToMessageBox();
        }

        /// <summary>
        /// Resets the arrow to a default layout: it starts at the bottom-center of the label and
        /// points 150 screen pixels straight down. It is DodgerBlue and 2 thick, replacing any
        /// earlier position and color.
        /// </summary>
        private void RefreshArrowSettings()
        {
            if (this.Plotter == null)
            {
                // detached message window -- nothing to position against.
                return;
            }
            Point centerPos = this.Plotter.Viewport.Transform.DataToScreen(this.Position);
            centerPos.Y += this.ActualHeight / 2;
            Point endPos = new Point(centerPos.X, centerPos.Y + 150);

            DisplayArrrow.StartPoint = this.Plotter.Transform.ScreenToData(centerPos);
            DisplayArrrow.EndPoint = this.Plotter.Transform.ScreenToData(endPos);

            ArrowLineColor = Brushes.DodgerBlue;
            ArrowStrokeThickness = 2;
        }

        /// <summary>
        /// Seeds the color picker from the message's current foreground or background, or
        /// Transparent when that brush is null. It applies a new solid brush only when the dialog
        /// returns true. The current brush is expected to be a SolidColorBrush.
        /// </summary>
        private void ChangeMessageColor(bool isForeground)
        {
            var critOrig = stackPanel.Children[0];
            Brush critCurBrush;
            if (isForeground)
            {
                critCurBrush = (critOrig is TextBox) ? ((TextBox)critOrig).Foreground : ((TextBlock)critOrig).Foreground;
            }
            else
            {
                critCurBrush = (critOrig is TextBox) ? ((TextBox)critOrig).Background : ((TextBlock)critOrig).Background;
            }
            Color origColor = Colors.Transparent;
            if (critCurBrush != null)
            {
                origColor = ((System.Windows.Media.SolidColorBrush)critCurBrush).Color;
            }

            MIREVEX.Controls.ColorPickerWindow picker = new MIREVEX.Controls.ColorPickerWindow();
            picker.Color = origColor;
            
            bool? retval = picker.ShowDialog();
            if (retval != null && retval.Value == true)
            {
                origColor = picker.Color;
                var critOrigBrush = new SolidColorBrush(origColor);
                if (critOrig is TextBox)
                {
                    var tb = (TextBox)critOrig;
                    if (isForeground)
                    {
                        tb.Foreground = critOrigBrush;
                    }
                    else
                    {
                        tb.Background = critOrigBrush; 
                    }
                }
                else // (critter is TextBlock)
                {
                    var tb = (TextBlock)critOrig;
                    if (isForeground)
                    {
                        tb.Foreground = critOrigBrush;
                    }
                    else
                    {
                        tb.Background = critOrigBrush;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the first panel child with newContent and copies over text, font, colors and
        /// size. The drag handlers move to the new element so the label stays draggable. The new
        /// element must be a TextBox or a TextBlock.
        /// </summary>
        private void SwapMessageValue(FrameworkElement newContent)
        {
            var critOrig = stackPanel.Children[0] as FrameworkElement;
            critOrig.MouseLeftButtonDown -= _windowMouseDown;
            critOrig.MouseMove -= _windowMouseMove;
            critOrig.MouseLeftButtonUp -= _windowMouseUp;

            Brush critBGBrush, critFGBrush;
            FontFamily critFontFamily;
            FontStyle critFontStyle;
            FontWeight critFontWeight;
            double critFontSize;
            string critText;

            if (critOrig is TextBox)
            {
                var tb = (TextBox)critOrig;
                critBGBrush = tb.Background;
                critFGBrush = tb.Foreground;
                critFontFamily = tb.FontFamily;
                critFontStyle = tb.FontStyle;
                critFontWeight = tb.FontWeight;
                critFontSize = tb.FontSize;
                critText = tb.Text;
            }
            else // (critter is TextBlock)
            {
                var tb = (TextBlock)critOrig;
                critBGBrush = tb.Background;
                critFGBrush = tb.Foreground;
                critFontFamily = tb.FontFamily;
                critFontStyle = tb.FontStyle;
                critFontWeight = tb.FontWeight;
                critFontSize = tb.FontSize;
                critText = tb.Text;
            }

            // Removing and then adding places the new element last, which is the first position
            // only while the panel holds just this one message.
            stackPanel.Children.Remove(critOrig);
            stackPanel.Children.Add(newContent);
            if (newContent is TextBox)
            {
                var tb = (TextBox)newContent;
                tb.Background = critBGBrush;
                tb.Foreground = critFGBrush;
                tb.FontFamily = critFontFamily;
                tb.FontStyle = critFontStyle;
                tb.FontWeight = critFontWeight;
                tb.FontSize = critFontSize;
                tb.Text = critText;
            }
            else
            {
                var tb = (TextBlock)newContent;
                tb.Background = critBGBrush;
                tb.Foreground = critFGBrush;
                tb.FontFamily = critFontFamily;
                tb.FontStyle = critFontStyle;
                tb.FontWeight = critFontWeight;
                tb.FontSize = critFontSize;
                tb.Text = critText;
            }
            newContent.MouseLeftButtonDown += _windowMouseDown;
            newContent.MouseMove += _windowMouseMove;
            newContent.MouseLeftButtonUp += _windowMouseUp; 
        }

        /// <summary>
        /// Handler exceptions are swallowed, so a failing owner cannot stop the menu action that
        /// raised the command.
        /// </summary>
        private void SendCommandToClient(ClientWindowCommand windowCommand)
        {
            if (OnWindowCommand != null)
            {
                    try
                    {
                        OnWindowCommand(this, windowCommand);
                    }
                    catch
                    { }
            }
        }

        private void ShowChooseFontDialog(DependencyObject critter, string sampleText)
        {

            FontChooser fc = new FontChooser();
            fc.SetPropertiesFromObject(critter);
            fc.PreviewSampleText = sampleText;
            // Properties go back to the element only when the dialog is accepted.
            bool? ok = fc.ShowDialog().Value;
            if (ok.Value)
            {
               fc.ApplyPropertiesToObject(critter);
            }
        }

        private static Image LoadImage(string imageName)
        {
            string critAssemblyName = Assembly.GetCallingAssembly().GetName().Name;
            string dir = String.Format("pack://application:,,,/{0};component/{1}{2}", critAssemblyName, "Images/Toolbar/", imageName);
            return ImageUtils.LoadImage(dir); 
        }

        // since we have to do this twice for our two pieces, we'll go ahead and make it a method
        private void MessageWindow_LeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.Plotter == null)
            {
                // detached message window -- do not allow to move. 
                return; 
            }
            // The press point in data coordinates, and the offset from it to Position, are kept so
            // the label moves with the grab point instead of jumping its center to the cursor.
            _dragStart = CoordinateTransformExtensions.ScreenToData(e.GetPosition(this.Plotter.ViewportPanel), this.Plotter.Viewport.Transform);

            // Example: Position (5,5) pressed at (4,3) gives a shift of (1,2); moving the mouse to
            // (10,10) later puts the label at (11,12).
            _shift = this.Position - _dragStart;
            _dragging = true; 

            e.Handled = true;
        }

        private void MessageWindow_LeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            var receiver = (UIElement)sender;
            receiver.ReleaseMouseCapture();

            _dragging = false; 
            
            e.Handled = true; 
        }

        /// <summary>
        /// The mouse is captured on the first move of a drag, not on press, so the drag keeps
        /// tracking when the cursor leaves the text element; capture is released once dragging has
        /// stopped.
        /// </summary>
        private void MessageWindow_MouseMove(object sender, MouseEventArgs e)
        {
            var holder = (UIElement)sender; 
            if (_dragging == false)
            {
                if (holder.IsMouseCaptured == true)
                {
                    holder.ReleaseMouseCapture();
                }
            }
            else
            {
                if (holder.IsMouseCaptured == false)
                {
                    holder.CaptureMouse();
                }

                // Needs a plotter; a drag only starts when LeftMouseDown found one.
                Point curPoint = CoordinateTransformExtensions.ScreenToData(e.GetPosition(this.Plotter.ViewportPanel), this.Plotter.Viewport.Transform);
                if (curPoint != _dragStart)
                {
                    this.Position = curPoint + _shift;
                    // Keeps the arrow start on the label's nearest edge as the label moves.
                    LockArrowStartToMessageBox();
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Leaving the label ends any drag and drops capture from the element that raised the
        /// event.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            UIElement source = (UIElement)e.Source;
            if (source.IsMouseCaptured == true)
            {
                source.ReleaseMouseCapture();
            }
            _dragging = false;
        }

        private void Arrow_LeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.Plotter == null)
            {
                // detached message window -- do not allow to move. 
                return;
            }

            // The arrow turns red while dragged; the old stroke is saved so mouse up can restore
            // it, although the fill is set from it too.
            _saveArrowStroke = _arrow.Stroke;
            ArrowLineColor = Brushes.Red; 
            _dragStart = CoordinateTransformExtensions.ScreenToData(e.GetPosition(this.Plotter.ViewportPanel), this.Plotter.Viewport.Transform);

            // Same offset scheme as the label drag, but measured from the arrow's end point, so
            // only the head moves.
            _shift = _arrow.EndPoint - _dragStart;
            _dragging = true;

            e.Handled = true;
        }

        private void Arrow_MouseMove(object sender, MouseEventArgs e)
        {
            var holder = (UIElement)sender;
            if (_dragging == false)
            {
                if (holder.IsMouseCaptured)
                {
                    holder.ReleaseMouseCapture();
                }
            }
            else
            {
                if (holder.IsMouseCaptured == false)
                {
                    holder.CaptureMouse();
                }

                Point curPoint = CoordinateTransformExtensions.ScreenToData(e.GetPosition(this.Plotter.ViewportPanel), this.Plotter.Viewport.Transform);
                if (curPoint != _dragStart)
                {
                    // Moving the head can change which side of the label is closest, so the start
                    // is re-anchored after each move.
                    _arrow.EndPoint = curPoint + _shift;
                    LockArrowStartToMessageBox();
                }
            }

            e.Handled = true;
        }

        private void Arrow_LeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            var receiver = (UIElement)sender;
            receiver.ReleaseMouseCapture();
            _dragging = false;

            // Restores the saved stroke through ArrowLineColor, which also sets the fill to it.
            ArrowLineColor = _saveArrowStroke; 

            e.Handled = true;
        }

        public DataTransform DataTransform { get; set; }

        /// <summary>
        /// Commands sent to the owner through OnWindowCommand: WindowDeleted from the Delete Label
        /// item, and ArrowShown or ArrowHidden from the Show/Hide Arrow toggle.
        /// </summary>
        public enum ClientWindowCommand
        {
            WindowDeleted,
            ArrowShown,
            ArrowHidden
        }
    }
}
