// Stand-in for Outlook itself, which can't be had here: it creates the Outlook application
// stand-in, creates and starts the add-in as VSTO would, shows an explorer window and compose
// windows with the add-in's ribbon buttons, and sends mail (raising ItemSend). A sent mail is
// shown in the explorer window and written to stdout.
// Usage: mono OutlookHost.exe   (run from the folder that holds MelbeNex.dll and Config.xml)
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MelbeNex;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Tools.Ribbon;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookHost
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            Outlook.Application application = new Outlook.Application("16.0.0.0");
            ThisAddIn addIn = new ThisAddIn(new Factory(application));
            ExplorerForm explorer = new ExplorerForm(application, addIn);
            addIn.OnStartup();
            explorer.LoadRibbons();
            System.Windows.Forms.Application.Run(explorer);
            addIn.OnShutdown();
            Environment.Exit(0);
        }
    }

    /// <summary>
    /// A window's ribbons: each RibbonButton becomes a Button raising Click; a timer keeps the
    /// buttons in step with what the add-in sets (label, image, enabled, visible).
    /// </summary>
    class RibbonPanel : FlowLayoutPanel
    {
        private Dictionary<Button, RibbonButton> buttons_ = new Dictionary<Button, RibbonButton>();
        private Timer timer_ = new Timer();

        public RibbonPanel(IList<RibbonBase> ribbons)
        {
            Dock = DockStyle.Top;
            Height = 90;
            BackColor = Color.WhiteSmoke;
            foreach (RibbonBase ribbon in ribbons)
                foreach (RibbonTab tab in ribbon.Tabs)
                    foreach (RibbonGroup group in tab.Groups)
                    {
                        GroupBox box = new GroupBox();
                        box.Text = group.Label;
                        box.Size = new Size(110 * group.Items.Count + 10, 82);
                        FlowLayoutPanel flow = new FlowLayoutPanel();
                        flow.Dock = DockStyle.Fill;
                        box.Controls.Add(flow);
                        foreach (RibbonControl control in group.Items)
                        {
                            RibbonButton ribbonButton = control as RibbonButton;
                            // Only RibbonButton controls are shown here, so toggle buttons, menus,
                            // galleries and other ribbon controls do not appear, whereas Outlook
                            // shows every kind of ribbon control.
                            if (ribbonButton == null)
                                continue;
                            Button button = new Button();
                            button.Size = new Size(104, 56);
                            button.TextImageRelation = TextImageRelation.ImageAboveText;
                            button.Click += delegate
                            {
                                ribbonButton.PerformClick();
                                // mono leaves the other windows disabled when a modal dialog ends by Hide()
                                foreach (Form form in System.Windows.Forms.Application.OpenForms)
                                    form.Enabled = true;
                            };
                            buttons_.Add(button, ribbonButton);
                            flow.Controls.Add(button);
                        }
                        Controls.Add(box);
                    }
            timer_.Interval = 300;
            // The buttons are polled every 300 ms. In Outlook, property changes on VSTO ribbon
            // designer controls show without such polling.
            timer_.Tick += delegate { Refresh(); };
            timer_.Start();
            Refresh();
        }

        public new void Refresh()
        {
            foreach (KeyValuePair<Button, RibbonButton> pair in buttons_)
            {
                pair.Key.Text = pair.Value.Label;
                pair.Key.Enabled = pair.Value.Enabled;
                pair.Key.Visible = pair.Value.Visible;
                Image image = pair.Value.ShowImage ? pair.Value.Image : null;
                if (pair.Key.Tag != image)
                {
                    pair.Key.Tag = image;
                    // Every image is scaled to 24 by 24 whatever the control's size, unlike
                    // Outlook, which draws large buttons at 32 and small ones at 16 pixels.
                    pair.Key.Image = image == null ? null : new Bitmap(image, new Size(24, 24));
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            timer_.Dispose();
            base.Dispose(disposing);
        }
    }

    class ExplorerForm : Form
    {
        private Outlook.Application application_;
        private ThisAddIn addIn_;
        private TextBox sentBox_ = new TextBox();

        public ExplorerForm(Outlook.Application application, ThisAddIn addIn)
        {
            application_ = application;
            addIn_ = addIn;
            Text = "Outlook (stand-in)";
            Size = new Size(820, 520);

            sentBox_.Multiline = true;
            sentBox_.ReadOnly = true;
            sentBox_.ScrollBars = ScrollBars.Both;
            sentBox_.Dock = DockStyle.Fill;
            Controls.Add(sentBox_);

            Button newMail = new Button();
            newMail.Text = "新邮件";
            newMail.Dock = DockStyle.Top;
            newMail.Click += delegate { new ComposeForm(application_, addIn_).Show(); };
            Controls.Add(newMail);

            application_.ItemSent += delegate(Outlook.MailItem mail)
            {
                string text = "=== 已发送: " + mail.Subject + " (" + mail.Attachments.Count + " 个附件)" + Environment.NewLine + mail.HTMLBody + Environment.NewLine;
                Console.WriteLine(text);
                BeginInvoke(new MethodInvoker(delegate { sentBox_.AppendText(text.Replace("\n", Environment.NewLine)); }));
            };
        }

        public void LoadRibbons()
        {
            Controls.Add(new RibbonPanel(addIn_.Ribbons.LoadRibbons(application_.ActiveExplorer(), "Microsoft.Outlook.Explorer")));
        }
    }

    class ComposeForm : Form
    {
        private Outlook.Application application_;
        private ThisAddIn addIn_;
        private Outlook.MailItem mail_;
        private Outlook.Inspector inspector_;
        private TextBox subjectBox_ = new TextBox();
        private TextBox bodyBox_ = new TextBox();
        private ListBox attachmentList_ = new ListBox();
        private Timer timer_ = new Timer();

        public ComposeForm(Outlook.Application application, ThisAddIn addIn)
        {
            application_ = application;
            addIn_ = addIn;
            Text = "邮件 (stand-in)";
            Size = new Size(760, 520);

            mail_ = new Outlook.MailItem(application);
            mail_.HTMLBody = "<html><body><p></p></body></html>";
            inspector_ = application.Inspectors.Add(mail_);

            bodyBox_.Multiline = true;
            bodyBox_.ScrollBars = ScrollBars.Both;
            bodyBox_.Dock = DockStyle.Fill;
            // The body is shown and edited as raw HTML text in a plain text box, unlike Outlook's
            // compose editor, which shows the formatted mail.
            bodyBox_.Text = mail_.HTMLBody;
            // only the user's edits go back to the mail: writing back the view's own refresh could
            // undo a link that the add-in wrote meanwhile from its upload thread
            bodyBox_.TextChanged += delegate { if (bodyBox_.Focused) mail_.HTMLBody = bodyBox_.Text; };
            Controls.Add(bodyBox_);

            attachmentList_.Dock = DockStyle.Bottom;
            attachmentList_.Height = 80;
            Controls.Add(attachmentList_);

            FlowLayoutPanel bar = new FlowLayoutPanel();
            bar.Dock = DockStyle.Top;
            bar.Height = 32;
            Button send = new Button();
            send.Text = "发送";
            send.Click += delegate { mail_.Send(); };
            Button attach = new Button();
            attach.Text = "添加附件...";
            attach.Width = 100;
            attach.Click += delegate { AddAttachments(); };
            Label subject = new Label();
            subject.Text = "主题:";
            subject.AutoSize = true;
            subjectBox_.Width = 400;
            subjectBox_.TextChanged += delegate { mail_.Subject = subjectBox_.Text; };
            bar.Controls.AddRange(new Control[] { send, attach, subject, subjectBox_ });
            Controls.Add(bar);

            Controls.Add(new RibbonPanel(addIn.Ribbons.LoadRibbons(inspector_, "Microsoft.Outlook.Mail.Compose")));

            Activated += delegate { inspector_.Activate(); };
            application.ItemSent += Application_ItemSent;
            FormClosed += delegate
            {
                application_.ItemSent -= Application_ItemSent;
                timer_.Dispose();
                inspector_.Close();
                addIn_.Ribbons.UnloadRibbons(inspector_);
            };

            // The add-in may change the body and the attachments (from any thread): keep the view in step.
            timer_.Interval = 300;
            timer_.Tick += delegate { RefreshView(); };
            timer_.Start();
        }

        private void AddAttachments()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = true;
            if (dialog.ShowDialog(this) != DialogResult.OK)
                return;
            foreach (string file in dialog.FileNames)
                mail_.Attachments.Add(file);
            RefreshView();
        }

        private void RefreshView()
        {
            if (!bodyBox_.Focused && bodyBox_.Text != mail_.HTMLBody)
                bodyBox_.Text = mail_.HTMLBody;
            List<string> names = new List<string>();
            foreach (Outlook.Attachment attachment in mail_.Attachments)
                names.Add(attachment.DisplayName + "  (" + attachment.Size + " B)");
            if (string.Join("|", names) != string.Join("|", ToList(attachmentList_.Items)))
            {
                attachmentList_.Items.Clear();
                attachmentList_.Items.AddRange(names.ToArray());
            }
        }

        private static List<string> ToList(ListBox.ObjectCollection items)
        {
            List<string> list = new List<string>();
            foreach (object item in items)
                list.Add((string)item);
            return list;
        }

        private void Application_ItemSent(Outlook.MailItem mail)
        {
            if (mail == mail_)
                BeginInvoke(new MethodInvoker(Close));
        }
    }
}
