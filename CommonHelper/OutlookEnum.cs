namespace CommonHelper
{
    /// <summary>
    /// Outlook versions in release order; each value is the major number of Application.Version.
    /// </summary>
    public enum OutlookEnum
    {
        VERSION_2003 = 11,
        VERSION_2007 = 12,
        VERSION_2010 = 14,
        VERSION_2013 = 15,
        VERSION_2016 = 16
    }
}
