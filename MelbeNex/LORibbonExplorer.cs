/*
 * Drives the ribbon group on Outlook's mail explorer tab: a progress button that starts hidden, a
 * settings button and a web login button, the last two handing off to SettingWorker.Work.
 * StartStoryboard reveals the progress button, and StopStoryboard hides it and resets its image to
 * 0. SetProgressImage maps a percentage to a numbered PNG and loads it onto the button. The
 * isAnimation flag means only the first start after a stop changes visibility.
 */
using System;
using System.Windows.Forms;

using Microsoft.Office.Tools.Ribbon;
using System.Drawing;
using System.Security.Cryptography;



using MelbeNex.Properties;
using MelbeNex.Forms;
using CommonHelper;
using DBHelper;
using DBHelper.Model;

using ServerHelper;
using System.IO;



namespace MelbeNex
{
    public partial class LORibbonExplorer
    {

        /// <summary>
        /// True between a StartStoryboard call and the next StopStoryboard call.
        /// </summary>
        private bool isAnimation;
        /// <summary>
        /// 日志记录器
        /// </summary>
        ILogger logger_;
        /// <summary>
        /// The logger is created on first use.
        /// </summary>
        ILogger Logger
        {
            get
            {
                if (logger_ == null)
                    logger_ = LoggerManager.Instance.Create(TypeEnum.LOG4NET, this.GetType().ToString());
                return logger_;
            }
        }

        #region 委托

        /// <summary>
        /// 改变进度图片委托
        /// </summary>
        delegate void SetImageMapDelegate(string path);

        /// <summary>
        /// Each read builds a new delegate over SetImageMap; calling it runs SetImageMap
        /// synchronously on the caller's thread.
        /// </summary>
        private SetImageMapDelegate DelegateSetImageMap
        {
            get
            {
                return new SetImageMapDelegate(this.SetImageMap);
            }
        }
        #endregion

        #region Public Methods

        public void SetEnabled(bool enabled)
        {
            btnShowProgress.Enabled = enabled;
        }

        public void SetSettingButtonImage(Image image) 
        {
            btnSetting.Image = image;
        }

        public void SetProgressImage(int value)
        {
            // Clamps to 0..100 so the name stays within 0.png to 100.png. For example, -5 becomes
            // 0, and 150 becomes 100, which gives Assets\loading\100.png under the application
            // base directory.
            if (value < 0)
                value = 0;
            else if (value > 100)
                value = 100;

            string strPath = System.IO.Path.Combine(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets"), "loading");
            strPath = System.IO.Path.Combine(strPath, value.ToString() + ".png");

            // Delegate
            DelegateSetImageMap(strPath);
        }

        #endregion

        #region Event

        /// <summary>
        /// At load, the progress button is hidden and reset to 0.png, and the designer's group
        /// label is replaced by the configured software name.
        /// </summary>
        private void LORibbonExplorer_Load(object sender, RibbonUIEventArgs e)
        {
            btnShowProgress.Visible = false;
            SetProgressImage(0);
            groupExplorer.Label = Common.Cfg.SoftwareName;
        }

        private void btnShowProgess_Click(object sender, RibbonControlEventArgs e)
        {

        }

        private void btnSetting_Click(object sender, RibbonControlEventArgs e)
        {
            SettingWorker.Work.ShowSettingForm(true);
        }

        private void btnLoginWeb_Click(object sender, RibbonControlEventArgs e)
        {
            SettingWorker.Work.LoginWeb();
        }
        #endregion

        #region Storybord

        /// <summary>
        /// 改变Storybord状态
        /// </summary>
        /// <param name="bShow">true:显示,false:隐藏</param>
        private void ChangeStoryboard(bool bShow)
        {
            try
            {
                if (bShow)
                {
                    if (!isAnimation)
                    {
                        isAnimation = true;
                        btnShowProgress.Visible = true;
                    }

                }
                else
                {
                    // Hiding runs even when nothing was animating, and it always resets the image
                    // to 0.png.
                    btnShowProgress.Visible = false;
                    SetProgressImage(0);
                    isAnimation = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Debugs("ChangeStoryboard Ex...");
                Logger.Debugs(ex.ToString());
            }
        }

        #endregion

        #region Start/Stop Animation

        /// <summary>
        /// 启动Storyboard
        /// </summary>
        public void StartStoryboard()
        {
            ChangeStoryboard(true);
        }
        /// <summary>
        /// 停止Storyboard
        /// </summary>
        public void StopStoryboard()
        {
            ChangeStoryboard(false);
        }
        #endregion


        #region SetImageMap
        /// <summary>
        /// 设置进度图片
        /// </summary>
        /// <param name="path"></param>
        private void SetImageMap(string path)
        {
            try
            {
                // Each call makes a new Bitmap, and the previous image is disposed here: new
                // Bitmap keeps the file open for as long as the bitmap lives.
                Bitmap bmap = new Bitmap(path);
                Image old = btnShowProgress.Image;
                btnShowProgress.Image = bmap;
                if (old != null)
                    old.Dispose();
            }
            catch (Exception ex)
            {
                // If the file is missing or unreadable, the Bitmap constructor throws, the error
                // is logged and the button keeps its previous image.
                Logger.Debugs("SetImageMap Ex...");
                Logger.Debugs(ex.ToString());
            }
        }
        #endregion
        
    }
}
