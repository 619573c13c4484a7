namespace AutoUpdate2
{
    /// <summary>
    /// Index of each tab page in SelectOptions.
    /// </summary>
    public enum TabType
    {
        DatabaseUpdate = 0,
        SoftwareUpdate = 1,
        ThirdPartyUpdate = 2,
        ApplyCustomPatch = 3,
        ToolsAndSnapshot = 4
    }
}
