// Stand-in for Microsoft.Office.Core (office.dll), which can't be had here: the one enum the
// ribbon designers use.
namespace Microsoft.Office.Core
{
    public enum RibbonControlSize
    {
        RibbonControlSizeRegular = 0,
        RibbonControlSizeLarge = 1
    }
}
