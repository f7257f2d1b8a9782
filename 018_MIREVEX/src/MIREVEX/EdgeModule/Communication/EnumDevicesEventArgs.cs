namespace MIREVEX.EdgeModule.Communication
{
    /// <summary>
    /// Declaration of the enumeration delegate 
    /// </summary>
    public delegate void EnumDevicesEventHandler(object sender, EnumDevicesEventArgs e);
}
