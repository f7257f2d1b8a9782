/*
 * Shows USB-attached chargers and their bays as a two-level tree with a check box per bay, and
 * reports which bays are checked. A refresh click starts USB detection, and the static
 * EnumDevicesComplete event delivers the result. The handler moves onto the UI thread and calls
 * LoadQTreeView, which rebuilds both the tree and _currentEdgeDevices; each cloned entry in that
 * list carries its tree node in Handle. CheckedEdgeDevices reads the check boxes back by matching
 * charger serial number and bay index. The controls stay disabled from construction or a refresh
 * until an enumeration completes, and Dispose must run to detach the static event handler.
 */
namespace MIREVEX.EdgeModule
{
	#region Using directives

	using System;
	using System.Diagnostics;
	using System.Text;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media.Imaging;
	using System.Windows.Threading;

	using CommonClasses;

	using MIREVEX.BaseDAL.Enumerations;
	using MIREVEX.Localizer;

	using DELL = MIREVEX.EdgeModule.Communication;

	#endregion Using directives

	/// <summary>
	/// Interaction logic for EdgeTreeViewCtrl.xaml
	/// </summary>
	public partial class EdgeTreeViewCtrl : UserControl, IDisposable
	{
		#region enumerations

		/// <summary>
		/// Bay states chosen in LoadQTreeView; only IMG_READY versus the others changes the icon
		/// for an occupied bay.
		/// </summary>
		private enum ImageConstants
		{
			IMG_EMPTY = 0,
			IMG_READY = 1,
			IMG_NOT_READY = 2,
			IMG_ERROR = 3
		}
		#endregion enumerations

		#region attributes

		/// <summary>
		/// Name given to each bay's check box so GetDescendantByName can find it again inside the
		/// node header.
		/// </summary>
		private const string DeviceCheckBoxName = "DeviceCheckBox";

		/// <summary>
		/// Clones of the enumerated devices, one per occupied bay, each holding its TreeViewItem in
		/// Handle; rebuilt from scratch on every load.
		/// </summary>
		private DELL.EdgeDevices _currentEdgeDevices;
		/// <summary>
		/// Device family that bays must match to stay enabled; Unspecified lets the first occupied
		/// bay of the next load choose it.
		/// </summary>
		private DeviceModelTypes _modelFilter = DeviceModelTypes.Unspecified;

		#endregion attributes

		#region constructors

		public EdgeTreeViewCtrl( )
		{
			// Buttons stay disabled until the first enumeration result arrives; the finally block
			// of the event handler enables them.
			InitializeComponent( );

			SetControlState( false );
			_currentEdgeDevices = new DELL.EdgeDevices( );

            // The event is static, so it keeps a reference to this control until Dispose removes
            // the handler.
            WireEnumDevicesHandler( );
		}

		#endregion constructors

		#region destructor

		public void Dispose( )
		{
			RemoveEnumDevicesHandler( );
		}

		#endregion destructor

		#region properties

		[System.ComponentModel.ReadOnly(true)]
		public DELL.EdgeDevices EdgeDevices
		{
			get { return _currentEdgeDevices; }
		}

		[System.ComponentModel.ReadOnly(true)]
		public DELL.EdgeDevices CheckedEdgeDevices
		{
			get
			{
				DELL.EdgeDevices currentEdgeDevices = null;

				// Dispatcher.Invoke is synchronous, so a worker-thread caller blocks until the
				// check boxes have been read on the UI thread. Each call returns a new collection.
				if (!edgeDeviceTree.Dispatcher.CheckAccess( ))
				{
					edgeDeviceTree.Dispatcher.Invoke( DispatcherPriority.Normal,
													  (Action)delegate( )
														{
															currentEdgeDevices = CaptureCheckedEdgeDevices( );
														} );

					return currentEdgeDevices;
				}
				else
				{
					currentEdgeDevices = CaptureCheckedEdgeDevices( );

					return currentEdgeDevices;
				}
			}
		}

		#region xSetupScreen

		/// <summary>
		/// Set this before a load to fix the family. Once a load has chosen a family, later loads
		/// keep it, because LoadQTreeView only chooses while the filter is Unspecified.
		/// </summary>
		public DeviceModelTypes ModelFilter
		{
			get { return _modelFilter; }
			set { _modelFilter = value; }
		}

		#endregion xSetupScreen

		#endregion properties

		#region methods

		public void UpdateTreeNodeStatus( )
		{
			foreach (DELL.EdgeDevice currentDevice in CheckedEdgeDevices)
			{
			}
		}

		public void UpdateTreeNodeDeviceIdentifier( DELL.EdgeDevice currentDevice )
		{
			// Matches on Handle, the tree node stored on each clone, and stops at the first match.
			foreach (DELL.EdgeDevice device in CheckedEdgeDevices)
			{
				if (device.Handle == currentDevice.Handle)
				{
					device.Identifier = currentDevice.Identifier;

					break;
				}
			}
		}

		public void SetCursorBusy( )
		{
			// Reset to Arrow by the finally block of the enumeration handler.
			this.Cursor = Cursors.Wait;
		}
		#endregion methods

		#region private methods

		private DELL.EdgeDevices CaptureCheckedEdgeDevices( )
		{
			DELL.EdgeDevices edgeDevices = new DELL.EdgeDevices( );

			foreach (DELL.EdgeDevice currentDevice in _currentEdgeDevices)
			{
				foreach (TreeViewItem rootNode in edgeDeviceTree.Items)
				{
					// Root nodes are tagged with the charger serial number in LoadQTreeView.
					if ((string)rootNode.Tag == currentDevice.ChargerSerialNumber)
					{
						// BayId is used as the position of the bay's child node. LoadQTreeView
						// adds one child per bay in bay order, including empty bays, so the index
						// lines up with it.
						TreeViewItem childNode = (TreeViewItem)rootNode.Items[currentDevice.BayId];

						CheckBox checkBox = childNode.GetDescendantByName( "DeviceCheckBox" ) as CheckBox;

						if (checkBox != null)
						{
							if (checkBox.IsChecked == true)
							{
								edgeDevices.Add( currentDevice );
							}
						}
					}
				}
			}

			return edgeDevices;
		}

		private void SetCheckBoxOfAllEnabledDevices( )
		{
			// Nothing changes while no devices are loaded. The outer loop repeats the same pass
			// once per device.
			foreach (DELL.EdgeDevice device in _currentEdgeDevices)
			{
				foreach (TreeViewItem rootNode in edgeDeviceTree.Items)
				{
					foreach (TreeViewItem childNode in rootNode.Items)
					{
						if (childNode.IsEnabled)
						{
							CheckBox checkBox = childNode.GetDescendantByName( "DeviceCheckBox" ) as CheckBox;

							if (checkBox != null)
							{
								// Copies the select-all state, so the same pass can either set or
								// clear every enabled bay.
								checkBox.IsChecked = CHECKBOX_SelectAll.IsChecked;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Populates the TreeView control with the information
		/// obtained from the USB device enumeration
		/// </summary>
		/// <param name="edgeDevices">the enumerated USB devices</param>
		private void LoadQTreeView( DELL.USBDevices edgeDevices )
		{
			edgeDeviceTree.UpdateLayout( );

			_currentEdgeDevices.Clear( );

			edgeDeviceTree.Items.Clear( );

			// Only the first occupied bay of a load picks the family, and only when no filter was
			// set beforehand.
			bool firstDeviceFound = _modelFilter == DeviceModelTypes.Unspecified;

			foreach (DELL.USBDevice edgeDevice in edgeDevices)
			{
				StringBuilder rootNodeString = new StringBuilder( edgeDevice.Description );

				// Chargers without a serial number show only their description.
				if (edgeDevice.SerialNumber != string.Empty)
				{
					rootNodeString.Append( " (" + edgeDevice.SerialNumber + ")" );
				}

				TreeViewItem rootNode = new TreeViewItem( );

				rootNode.Header = rootNodeString.ToString( );

				edgeDeviceTree.Items.Add( rootNode );

				rootNode.IsExpanded = true;

				rootNode.Tag = edgeDevice.SerialNumber;

				int edgeDevicesIndex = 0;

				// OccupiedBays has one flag per bay, while EdgeDevices holds only the occupied
				// ones, counted by edgeDevicesIndex. Example: flags {true, false, true} map to
				// EdgeDevices[0], an empty bay, then EdgeDevices[1].
				foreach (bool bayOccupied in edgeDevice.OccupiedBays)
				{
					DELL.EdgeDevice currentDevice = null;
					ImageConstants imageConstant;
					bool deviceAdded = false;
					string deviceIdentifier = string.Empty;

					if (bayOccupied)
					{
						currentDevice = edgeDevice.EdgeDevices[edgeDevicesIndex];

						deviceIdentifier = currentDevice.AlternateIdentifier;

						DELL.EdgeDeviceStatus edgeDeviceStatus = currentDevice.DeviceStatus;

						switch (edgeDeviceStatus)
						{
							case DELL.EdgeDeviceStatus.Ready:

								imageConstant = ImageConstants.IMG_READY;

								// Only a Ready device leaves its node enabled; BatteryLow, Error
								// and any other status disable it.
								deviceAdded = true;

								break;

							case DELL.EdgeDeviceStatus.BatteryLow:

								imageConstant = ImageConstants.IMG_NOT_READY;

								break;

							case DELL.EdgeDeviceStatus.Error:
							default:

								imageConstant = ImageConstants.IMG_ERROR;

								break;
						}

						if (firstDeviceFound)
						{
							// Eg5 or Eg5a selects Edge_eg_5; any other model selects Edge. A first
							// device that is neither Eg3 nor Eg4 sets Edge and is then greyed out
							// by the check below.
							_modelFilter = currentDevice.ModelID == DELL.EdgeModelTypes.Eg5 || currentDevice.ModelID == DELL.EdgeModelTypes.Eg5a
								               ? DeviceModelTypes.Edge_eg_5
								               : DeviceModelTypes.Edge;
							firstDeviceFound = false;
						}

						edgeDevicesIndex += 1;
					}
					else
					{
						deviceIdentifier = "<" + MIREVEXLocalizer.TranslateString( "empty bay" ) + ">";

						imageConstant = ImageConstants.IMG_EMPTY;
					}

					TreeViewItem childNode = new TreeViewItem( );

					StackPanel childStackPanel = new StackPanel( );
					Image childImage = new Image( );
					CheckBox childCheckBox = new CheckBox( );
					TextBlock childText = new TextBlock( );

					// initialize the stackpanel
					childStackPanel.Orientation = Orientation.Horizontal;

					// initialize the bay occupancy indicator
					if (bayOccupied)
					{
						childImage.Source = new BitmapImage( new Uri( imageConstant == ImageConstants.IMG_READY
																		  ? @"..\Images\check.png"
																		  : @"..\Images\delete.png",
																	  UriKind.RelativeOrAbsolute ) );
					}
					else
					{
						childImage.Source = new BitmapImage( new Uri( @"..\Images\forbidden_ltgrey.png",
																	  UriKind.RelativeOrAbsolute ) );
					}

					childImage.Height = 20;
					childImage.VerticalAlignment = VerticalAlignment.Center;
					childImage.Margin = new Thickness( 0, 0, 1, 0 );

					// initialize the check box
					childCheckBox.Name = DeviceCheckBoxName;
					childCheckBox.VerticalAlignment = VerticalAlignment.Center;
					childCheckBox.Margin = new Thickness( 0, 0, 1, 0 );

					// initialize the device identifier
					childText.VerticalAlignment = VerticalAlignment.Center;
					childText.Text = deviceIdentifier;

					childStackPanel.Children.Add( childImage );
					childStackPanel.Children.Add( childCheckBox );
					childStackPanel.Children.Add( childText );

					childNode.Header = childStackPanel;

					// Empty bays and bays that are not ready stay disabled, so users cannot check
					// them and select-all skips them.
					childNode.IsEnabled = deviceAdded;

					rootNode.Items.Add( childNode );

					if (currentDevice != null)
					{
						childNode.Tag = currentDevice;

						// Edge admits only Eg3 and Eg4, and Edge_eg_5 admits only Eg5 and Eg5a.
						// Any other model is disabled and greyed out, even if it is ready.
						if (_modelFilter == DeviceModelTypes.Edge && (currentDevice.ModelID != DELL.EdgeModelTypes.Eg3
						    && currentDevice.ModelID != DELL.EdgeModelTypes.Eg4)
						    || _modelFilter == DeviceModelTypes.Edge_eg_5 && (
							    currentDevice.ModelID != DELL.EdgeModelTypes.Eg5
						    && currentDevice.ModelID != DELL.EdgeModelTypes.Eg5a))
						{
							childNode.IsEnabled = false;
							childNode.Foreground = SystemColors.GrayTextBrush;
						}

						// The clone gets the tree node as its Handle, which links the device list
						// back to its check box.
						DELL.EdgeDevice deviceToAdd = (DELL.EdgeDevice)currentDevice.Clone( );

						deviceToAdd.Handle = childNode;

						_currentEdgeDevices.Add( deviceToAdd );
					}

					// A single-bay charger gets exactly one child node, whatever its OccupiedBays
					// contains.
					if (edgeDevice.ChargerType == DELL.EdgeChargerTypes.EdgeChargerSingleBay)
					{
						break;
					}
				}
			}

			// The label is hidden once at least one charger is listed; otherwise it shows a
			// translated message.
			if (edgeDeviceTree.Items.Count > 0)
			{
				LABEL_Loading.Visibility = Visibility.Hidden;
			}
			else
			{
				LABEL_Loading.Content = MIREVEXLocalizer.TranslateString( "No Devices Detected" );
			}

			edgeDeviceTree.UpdateLayout( );
		}

		/// <summary>
		/// Listens to the EnumDevicesComplete event
		/// </summary>
		private void WireEnumDevicesHandler( )
		{
			DELL.USBComm.EnumDevicesComplete += containerControl_EnumDevicesComplete;
		}

		/// <summary>
		/// Stop listening to the EnumDevicesComplete event
		/// </summary>
		private void RemoveEnumDevicesHandler( )
		{
			DELL.USBComm.EnumDevicesComplete -= containerControl_EnumDevicesComplete;
		}

		private void SetControlState( bool enabled )
		{
			BUTTON_RefreshTreeView.IsEnabled = enabled;
			CHECKBOX_SelectAll.IsEnabled = enabled;
		}
		#endregion private methods

		#region UI events

		private void containerControl_EnumDevicesComplete( object sender, DELL.EnumDevicesEventArgs e )
		{
			// Invoke re-enters this handler on the UI thread and returns only after it has
			// finished there.
			if (!Dispatcher.CheckAccess( ))
			{
				Dispatcher.Invoke( new DELL.EnumDevicesEventHandler( containerControl_EnumDevicesComplete ),
								   sender,
								   e );

				return;
			}

			try
			{
				CHECKBOX_SelectAll.IsChecked = false;

				LoadQTreeView( e.enumDevices );
			}
			catch (Exception ex)
			{
				// Load errors are only traced, and the tree may be left partly built.
				Trace.Write( ex );
			}
			finally
			{
				// Undoes the wait cursor and disabled state set by a refresh click, whether or not
				// the load succeeded.
				Cursor = Cursors.Arrow;

				SetControlState( true );
			}
		}

		private void CHECKBOX_SelectAll_Checked( object sender, RoutedEventArgs e )
		{
			try
			{
				// Disables the controls while the boxes are being set, then enables them again
				// even if the pass throws.
				SetControlState( false );
				SetCheckBoxOfAllEnabledDevices( );
			}
			finally
			{
				SetControlState( true );
			}
		}

		#endregion UI events

		private void BUTTON_RefreshTreeView_Click( object sender, RoutedEventArgs e )
		{
			Cursor = Cursors.Wait;
			SetControlState( false );

			// Detection returns here at once; the controls stay disabled until the
			// EnumDevicesComplete handler runs.
			DELL.EDGComm dellComm = new DELL.EDGComm( );

			dellComm.DetectUSBDevices( );
		}
	}
}
