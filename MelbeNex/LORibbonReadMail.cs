namespace MelbeNex
{
    /// <summary>
    /// 读信窗口的ribbon. It has no controls of its own: ThisRibbonCollection names it and the host
    /// loads it for read windows.
    /// </summary>
    public partial class LORibbonReadMail : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        public LORibbonReadMail()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Name = "LORibbonReadMail";
            this.RibbonType = "Microsoft.Outlook.Mail.Read";
        }
    }
}
